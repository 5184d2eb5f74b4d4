/// <summary>
/// Hover ordering choices: BELOW_LABEL, BETWEEN_CONTENT and ABOVE_LABEL, numbered 0 to 2.
/// </summary>
public enum UIHoverOrder
{
	BELOW_LABEL,
	BETWEEN_CONTENT,
	ABOVE_LABEL
}
