// Stand-in for the TouchKit gesture plug-in's screen rectangle, in pixels.
public struct TKRect
{
	public float x;
	public float y;
	public float width;
	public float height;

	public TKRect(float x, float y, float width, float height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
}
