/// <summary>
/// What a web image load is for: the style whose default image stands in until it arrives.
/// </summary>
public class Image
{
	public UIStyle Style { get; private set; }

	public Image(UIStyle _Style)
	{
		Style = _Style;
	}
}
