/// <summary>
/// None is 0, meaning no effect.
/// </summary>
public enum UITextEffect
{
	None,
	Shadow,
	ShadowUp
}
