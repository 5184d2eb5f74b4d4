/*
 * Pooled avatar widget whose factory builds a UIPlayerAvatarBase with the default ScaleToFit mode.
 */
using UnityEngine;

[UIPool.PoolType]
public class UIPlayerAvatar: UIPlayerAvatarBase {
	public UIPlayerAvatar(): base() {}

	public static new UIPlayerAvatar Create(
		UINode _Group, 
		string _ID, 
		Rect _Rect, 
		PlayerInfo _Profile, 
		bool _CheckOnline = false, 
		RectOffset _Overflow = null) {

		UIPlayerAvatar inst = UITools.CreateObject<UIPlayerAvatar>(_Group, _ID);
		// _CheckOnline and _Overflow are passed through unchanged.
		inst.Create(_Rect, _Profile, _CheckOnline, _Overflow);
        return inst;
    }
}
