using UnityEngine;

/// <summary>
/// Avatar variant drawn as an outlined circle and scaled to fill its rect.
/// </summary>
public class UIPlayerAvatar2 : UIPlayerAvatarBase {
	public UIPlayerAvatar2(): base() {}

	public static new UIPlayerAvatar2 Create(
            UINode _Group, 
            string _ID, 
            Rect _Rect, 
            PlayerInfo _Profile, 
            bool _CheckOnline = false,
            RectOffset _Overflow = null
        ) {
		UIPlayerAvatar2 inst = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
		inst.Create(_Rect, _Profile, _CheckOnline, _Overflow, UIScaleMode.ScaleToFill);
        return inst;
    }

    public Color OutlineColor {
		// The cast relies on CreateImage below producing a UICircleImage for RealImage.
		get { return (RealImage as UICircleImage).OutlineColor; }
		set {(RealImage as UICircleImage).OutlineColor = value;}
	}

    protected override UIImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style) {
        UICircleImage circle = UICircleImage.Create(_Group, _ID, _Rect, _Style);
        // Every circle starts with this fixed outline color, which OutlineColor can change
        // afterwards.
        circle.OutlineColor = new Color(1, 0.5019608f, 0.019607844f, 1);
        return circle;
    }
}
