/*
 * A help-panel tab button that stacks an active background, an inactive background and a text
 * button over one rect. Selection is shown by toggling which background is visible and the
 * button's opacity, and a click passes this button's tab to the supplied callback.
 */
using UnityEngine;

public class UIHelpCenterButton : UINode {
	public enum HelpTab
	{
		HANDS,
		BETS,
		ACTIONS,
		ROUNDS
	}
	
	private UIImage m_BgActive;
	private UIImage m_BgInactive;
	
	private UIButton m_Button;
	
	public UIHelpCenterButton() {
	}
	
	public static UIHelpCenterButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, HelpTab _Tab, System.Action<HelpTab> _Action) {
        UIHelpCenterButton obj = UITools.CreateObject<UIHelpCenterButton>(_Group, _ID);
		obj.Create(_Rect, _Text, _Tab, _Action);
		return obj;
    }
	
	public HelpTab Tab
	{
		get;
		private set;
	}
	
	private UIStyle ActiveBGStyle
	{
		get {
			return UIRender.GetStyle("menu_help_center_tab_button_bg_active");
		}
	}
	
	private UIStyle InactiveBGStyle
	{
		get {
			return UIRender.GetStyle("menu_help_center_tab_button_bg_inactive");
		}
	}
	
	/// <summary>
	/// Selected look: full opacity and the active background, with the inactive one hidden.
	/// </summary>
	public void Activate()
	{
		m_Button.SetAlpha(1f);
		m_BgActive.gameObject.SetActive(true);
		m_BgInactive.gameObject.SetActive(false);
	}
	
	public void Deactivate()
	{
		// Unselected look: half opacity and the inactive background instead of the active one.
		m_Button.SetAlpha(0.5f);
		m_BgActive.gameObject.SetActive(false);
		m_BgInactive.gameObject.SetActive(true);
	}
	
	private void Create(Rect _Rect, string _Text, HelpTab _Tab, System.Action<HelpTab> _Action)
	{
		Tab = _Tab;
		
		base.Create(_Rect);
		
		m_BgActive = UIImage.Create(this, "bg", RectInLCS, ActiveBGStyle);
		m_BgInactive = UIImage.Create(this, "bg", RectInLCS, InactiveBGStyle);
		
		// The click reads the Tab property, which equals _Tab because Tab is only set at the top
		// of this method.
		m_Button = UIButton.Create(this, "button", RectInLCS,
			null,
			_Text,
			null,
			true, UIRender.GetStyle("menu_help_center_button"), () => _Action(Tab),
			UIButtonHoverModificator.AppearingEffect);
	}
}
