using UnityEngine;

/// <summary>
/// Cards settings page (poker): the hint switch that marks the cards of the best hand at the
/// table, with the hand rankings below it as the hints show them.
/// </summary>
public class UISettingsCards : UINode
{
	private const float ROW_HEIGHT = 64f;
	private const float LEFT = 20f;

	public static UISettingsCards Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UISettingsCards obj = UITools.CreateObject<UISettingsCards>(_Parent, _ID);
		obj.Create(_Rect);
		return obj;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		UINode row = UINode.Create(this, "card_hints", new Rect(0, 0, RectInLCS.width, ROW_HEIGHT), false);
		UIText.Create(row, "label", new Rect(LEFT, 0, RectInLCS.width * 0.5f - LEFT, ROW_HEIGHT), Language.Get("SETTINGS_CARDS_HINTS"), UIRender.GetStyle("profile_param_key"), false);
		UIUtils.CreateToggle(row, new Rect(RectInLCS.width - UIToggle.DEFAULT_TOGGLE_WIDTH - LEFT, (ROW_HEIGHT - UIToggle.DEFAULT_TOGGLE_HEIGHT) * 0.5f,
			UIToggle.DEFAULT_TOGGLE_WIDTH, UIToggle.DEFAULT_TOGGLE_HEIGHT), Account.instance.EnableCardHints, _Value =>
		{
			Account.instance.EnableCardHints = _Value;
			return true;
		});

		// Without a table the rankings stay in their normal state.
		UICardCombinations.Create(this, new Rect(LEFT, ROW_HEIGHT, RectInLCS.width - LEFT * 2, RectInLCS.height - ROW_HEIGHT), null);
	}
}
