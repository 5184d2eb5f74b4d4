// Width and height in UI points.
public struct UISize
{
	public float width;
	public float height;

	public UISize(float _Width, float _Height)
	{
		width = _Width;
		height = _Height;
	}
}
