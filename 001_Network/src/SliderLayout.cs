/// <summary>
/// Slider layouts: Horizontal has value 0 and Vertical has value 1.
/// </summary>
public enum SliderLayout
{
	Horizontal,
	Vertical
}
