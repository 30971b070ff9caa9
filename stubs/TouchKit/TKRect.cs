// Stand-in for the TouchKit gesture plug-in's screen rectangle, in pixels; no touch arrives to be tested against it, so it keeps nothing.
public struct TKRect
{
	public TKRect(float x, float y, float width, float height)
	{
	}
}
