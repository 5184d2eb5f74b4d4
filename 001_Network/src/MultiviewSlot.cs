/// <summary>
/// Multiview slot names: All, four corner slots, Bottom and PROMO, numbered 0 to 6.
/// </summary>
public enum MultiviewSlot
{
	All,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight,
	Bottom,
	PROMO,
}
