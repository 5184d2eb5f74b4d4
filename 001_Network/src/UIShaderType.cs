/// <summary>
/// UI shader types; Transparent is an alias sharing Blend's value 0.
/// </summary>
public enum UIShaderType
{
	Blend,
	Opaque,
	Font,
	Transparent = Blend
}
