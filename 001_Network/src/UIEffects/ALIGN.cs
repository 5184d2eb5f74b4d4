namespace UIEffects
{
	/// <summary>
	/// Horizontal alignment of content inside its box.
	/// </summary>
	public enum ALIGN
	{
		LEFT,
		CENTER,
		RIGHT
	}
}
