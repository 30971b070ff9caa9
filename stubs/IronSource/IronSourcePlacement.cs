// Stand-in for the ironSource ads SDK's reward placement; no video is watched here, so none is ever given.
public class IronSourcePlacement
{
}
