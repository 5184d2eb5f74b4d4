/// <summary>
/// StretchToFill is the default value of this enum.
/// </summary>
public enum UIScaleMode
{
	StretchToFill,
	ScaleToFit,					// Just to fit in the boundaries. Letterboxing style.
	PixelPerfect,
	RepeatedTile,
	MirroredTile,
	ScaleToFill,
}
