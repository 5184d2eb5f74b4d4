using UnityEngine;

/// <summary>
/// One textured rectangle of a text mesh: its place in node space, its UV rect, whether the glyph
/// is stored rotated in the texture, and free meta text (a character index, when it is a number).
/// PPOffset turns pixel snapping off per axis: 1 leaves that axis where it is, 0 snaps it.
/// </summary>
public class UIQuad
{
	public Rect Position { get; set; }
	public Rect UV { get; private set; }
	public Vector2 PPOffset { get; private set; }
	public bool Flipped { get; private set; }
	public string Meta { get; private set; }

	public UIQuad(Rect _Position, Rect _UV, Vector2 _PPOffset, bool _Flipped, string _Meta)
	{
		Position = _Position;
		UV = _UV;
		PPOffset = _PPOffset;
		Flipped = _Flipped;
		Meta = _Meta;
	}

	public int? CharacterPosition()
	{
		int position;
		if (!string.IsNullOrEmpty(Meta) && int.TryParse(Meta, out position))
			return position;
		return null;
	}
}
