using UnityEngine;

/// <summary>
/// The main page on small screens: the same hub under the SD menu bar (MenuBase builds the bar
/// for every page that is not HD).
/// </summary>
[AddComponentMenu("Scripts/Menu/MainSD")]
public class MenuMainSD : MenuMain
{
	protected override Rect ContentRect
	{
		get { return MenuUtils.STANDART_PAGES_VIEW; }
	}
}
