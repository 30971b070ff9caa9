// Stand-in for the TouchKit gesture plug-in's recognizer base: what TouchKit.addGestureRecognizer takes.
public abstract class TKAbstractGestureRecognizer
{
}
