/*
 * Profile section that lists the player's achieved achievements as a grid of clickable icons. Each
 * enable clears the player's cached list, collapses the toggle and refreshes. NeedLoad then
 * reports true, and LoadContent asks the server for the list; the reply fills the cache and
 * refreshes again. A failed request stores an empty list, so NeedLoad turns false and no items
 * show until the next enable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIPlayerAchievement : UIPlayerSectionTiled {
	public UIPlayerAchievement() : base() {}

	public static UIPlayerAchievement Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, float _Size = 62) {
		UIPlayerAchievement inst = UITools.CreateObject<UIPlayerAchievement>(_Group, _ID);
		inst.Create(_Rect, _Profile, _Size);
        return inst;
    }

	protected override string SectionName {
		get {
			return Language.Get("PROFILE_ACHIEVEMENTS");
		}
	}

	protected override bool NeedLoad {
		get {
			return Player.Achievements == null;
		}
	}

	protected override int NumItems {
		get {
			return Achievements.Count;
		}
	}

	protected override Vector2 ItemAreaSize {
		get {
			// Each tile is the item size plus 3 on both axes. With an ItemSize of 62 the area is
			// 65×65, and CreateItem centers the icon 1.5 units in.
			return new Vector2(ItemSize, ItemSize) + new Vector2(3f, 3f);
		}
	}

	/// <summary>
	/// Builds a new filtered list on every read, keeping only entries marked Achieved. NumItems and
	/// CreateItem index into the same filter, so their indexes match while the cache is unchanged.
	/// </summary>
	private List<Achievement> Achievements {
		get {
			if (Player != null && Player.Achievements != null) {
				return Player.Achievements.Where(x => x.Achieved).ToList();
			} else {
				return new List<Achievement>();
			}
		}
	}

	protected override void DoEnable() {
		base.DoEnable();

		if (Player != null) {
			Player.Achievements = null;
		}
		if (Toggle.IsNotNULL()) {
			Toggle.Toggled = false;
		}

		UpdateSection(true);
	}

	public new void Create(Rect _Rect, PlayerInfo _Player, float _Size) {
		base.Create(_Rect, _Player, _Size);

		if (Player != null) {
			Player.Achievements = null;
		}
	}

	protected override void LoadContent() {
		GameClient.instance.Send(
			new Network.Packets.GetAchievements(
				_playerId: Player.ID,
				_onSuccess: (_Achives) => {
					if (this.IsNULL()) {return;}

					// Copies the received items into a new list stored on the player.
					Player.Achievements = new List<Achievement>(_Achives);
					Loading = false;
					UpdateSection(false);
				}, 
				_onError: (_Message) => {
					if (this.IsNULL()) {return;}

					Player.Achievements = new List<Achievement>();
					Loading = false;
					UpdateSection(false);
				}
			)
		);
	}

	protected override void CreateItem(int _Index, float _xOffset, float _yOffset) {
		Achievement achievement = Achievements[_Index];

		UINode itemGroup = UINode.Create(
			_Parent: Group,
			_ID: "achievement_" + _Index.ToString(),
			_Rect: new Rect(
				x: _xOffset + (ItemAreaSize.x - ItemSize) * 0.5f,
				y: _yOffset,
				width: ItemSize,
				height: ItemSize
			)
		);

		UIWebImage.Create(
			_Parent: itemGroup, 
			_ID: "icon", 
			_Rect: itemGroup.RectInLCS, 
			_Request: AtlasManager.Instance.PrefetchAchievementIcon(achievement.Icon.ToString())
		);

		UIButton.Create(
			_Group: itemGroup, 
			_ID: "button", 
			_Rect: itemGroup.RectInLCS, 
			_Text: string.Empty, 
			_Style: UIRender.GetStyle("button_shadow_hover"), 
			_Action: () => {
				// Captured per item, so each button opens the dialog for its own achievement.
				UIDialogAchievement.Instantiate(achievement);
			},
			_HoverModificator: UIButtonHoverModificator.AppearingEffect
		);
	}

	protected override void CreateLoadMore(ref float _yOffset) {
		// no load more for achievements
		return;
	}
}
