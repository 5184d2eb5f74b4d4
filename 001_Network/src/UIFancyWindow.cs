using UnityEngine;

public abstract class UIFancyWindow : UINode 
{
	protected UIFancyWindow() {}

	// Standard dimensions to use for scaling calculations.
	public static Vector2 StandardSize { get { return new Vector2(940f, 612f); }}
	
	// Scale of this window relative to the standard sizes.
	protected Vector2 		Scale { get { return new Vector2 (Rect.width / StandardSize.x, Rect.height / StandardSize.y); } }
	/// <summary>
	/// 27 units of padding at standard size, shrunk or grown with the window.
	/// </summary>
	protected Vector2 		WindowPadding { get { return new Vector2 (27f * Scale.x, 27f * Scale.y); } }
	/// <summary>
	/// Per axis, half of StandardSize*(1-Scale)*Scale. Example: at scale 0.5 on width,
	/// 940*0.5*0.5/2 = 117.5.
	/// </summary>
	protected Vector2 		ScaleOffset { get { return new Vector2 (StandardSize.x * (1f - Scale.x) * Scale.x / 2f, StandardSize.y* (1f - Scale.y) * Scale.y / 2f); } }
}
