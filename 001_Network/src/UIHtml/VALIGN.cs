namespace UIHtml
{
	/// <summary>
	/// Vertical alignment of content inside its box (y grows downward, so TOP is the smallest y).
	/// </summary>
	public enum VALIGN
	{
		TOP,
		CENTER,
		BOTTOM
	}
}
