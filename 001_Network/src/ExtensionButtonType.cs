/// <summary>
/// Style of a dialog button by its kind.
/// </summary>
public static class ExtensionButtonType
{
	public static UIStyle ToStyle(this UIContentButton.ButtonType _Type)
	{
		// Negative buttons share the neutral look; only the positive one stands out.
		return UIRender.GetStyle(_Type == UIContentButton.ButtonType.Positive ? "dialog_button_positive" : "dialog_button_neutral");
	}
}
