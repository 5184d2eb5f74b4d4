/*
 * Abstract top menu bar: subclasses supply the message pivot and side, and buttons are kept in
 * m_Buttons keyed by MenuKind. Each frame Update copies unread and incomplete counts into the
 * counter badges and shows the multiview button only while multiview is on. While enabled, the bar
 * forwards received messages to UIMessage. Page delegates toggle their page: if it is the current
 * view they return to the main menu, if it is open as a dialog they close it, and otherwise they
 * open it. OpenURLDelegate asks for confirmation through a native alert before opening the site.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIMenuBar : UINode
{
	public enum MenuKind
	{
		Main,
		Store,
		Friends,
		Signals,
		Help,
		Settings,
		Profile,
		Quests,
		Other,
	}

	protected Dictionary<MenuKind, UINode> m_Buttons = new Dictionary<MenuKind, UINode>();

	protected UILabelInCircle m_SignalsQty;
	protected UILabelInCircle m_StoreQty;
	protected UILabelInCircle m_QuestsQty;

	protected UIButton m_GameTitle;

	public static string ID { get { return "menu_bar"; } }

	public Dictionary<MenuKind, UINode> Buttons { get { return m_Buttons; } }

	public UIMultiviewButton MultiviewButton { get; protected set; }

	/// <summary>
	/// Returns null when there is no Settings entry or when that entry is not a UIButton.
	/// </summary>
	public UIButton SettingsButton { get { return m_Buttons != null && m_Buttons.ContainsKey(MenuKind.Settings) ? m_Buttons[MenuKind.Settings] as UIButton : null; } }

	protected abstract Vector2 MessagePivot { get; }
	protected abstract UIMessage.Side MessageSide { get; }

	/// <summary>
	/// Subscribed here and removed in DoDisable, so only an enabled bar reacts to messages.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();

		EventSink.MessageReceive += EventSink_MessageReceive;
	}

	protected override void DoDisable()
	{
		base.DoDisable();

		EventSink.MessageReceive -= EventSink_MessageReceive;
	}

	protected virtual void Update()
	{
		if (m_SignalsQty.IsNotNULL())
		{
			m_SignalsQty.Value = UISignals.UnreadCount;
		}

		if (m_StoreQty.IsNotNULL())
		{
			m_StoreQty.Value = UIStore.UnreadCount;
		}
		
		if (m_QuestsQty.IsNotNULL())
		{
			m_QuestsQty.Value = DailyQuestManager.IncompleteQuests;
		}
		
		// The multiview button shows only while multiview is on.
		bool multiview = Account.instance.EnableMultiview;
		if (MultiviewButton.IsNotNULL() && MultiviewButton.gameObject.activeSelf != multiview)
			MultiviewButton.gameObject.SetActive(multiview);
	}

	// The unread counter at the top right of the button of a page that keeps one (store, signals, quests).
	protected void CreateCounter(UIButton _Button, MenuKind _Kind)
	{
		// The pivot sits 12 units inside the button's top-right corner, so a button 100 wide gives
		// (88, 12); kinds other than Store, Signals and Quests get no counter.
		Vector2 pivot = new Vector2(_Button.RectInLCS.width - 12f, 12f);
		UIStyle style = UIRender.GetStyle("menu_bar_counter");
		if (_Kind == MenuKind.Store)
			m_StoreQty = UILabelInCircle.Create(_Button, "counter", pivot, 0, style);
		else if (_Kind == MenuKind.Signals)
			m_SignalsQty = UILabelInCircle.Create(_Button, "counter", pivot, 0, style);
		else if (_Kind == MenuKind.Quests)
			m_QuestsQty = UILabelInCircle.Create(_Button, "counter", pivot, 0, style);
	}

	private void EventSink_MessageReceive(MessageReceiveEventArgs _Args)
	{
		// Messages open in the account's dialog holder, at the position and side the subclass
		// provides.
		UIMessage.ReceiveMessage(Account.instance.DialogHolder, "message", MessagePivot, MessageSide, _Args);
	}

	private void UnsubscribeAlertEvents()
	{
		// Both alert handlers call this first, so the handlers fire once per alert.
		NativeDialogController.alertCancelledEvent -= OnAlertCancelled;
		NativeDialogController.alertButtonClickedEvent -= OnAlertButtonClicked;
	}

	private void OnAlertCancelled()
	{
		UnsubscribeAlertEvents();
		// Cancel is treated as a press of an empty-named button, which restores the title button
		// and opens nothing.
		OnAlertButtonClicked(string.Empty);
	}

	private void OnAlertButtonClicked(string _Button)
	{
		UnsubscribeAlertEvents();
		// Re-enables the title button that OpenURLDelegate switched off; only the confirm caption
		// opens the site.
		m_GameTitle.Condition = true;
		if (_Button.Equals(Language.Get("MENU_BASE_OPENURL_CONFIRM")))
		{
			Application.OpenURL(AppConfig.SITE_URL);
		}
	}

	/// <summary>
	/// The same three-way toggle as the other page delegates: the current view returns to main, an
	/// open dialog closes, and otherwise the page opens.
	/// </summary>
	protected void ProfileButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_profile");

		if (MultiviewManager.instance.CurrentView is MenuProfile){
			MenuMain.Instantiate();
		}
		else if (MenuProfile.HasDialog()){
			MenuProfile.DestroyDialog();
		}
		else{
			MenuProfile.Instantiate();
		}
	}

	protected void StoreButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_store");

		if (MultiviewManager.instance.CurrentView is MenuStore){
			MenuMain.Instantiate();
		}
		else if (MenuStore.HasDialog()){
			MenuStore.DestroyDialog();
		}
		else{
			MenuStore.Instantiate(UIStore.PageType.Chips);
		}
	}

	protected void FriendsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_friends");

		if (MultiviewManager.instance.CurrentView is MenuFriends){
			MenuMain.Instantiate();
		}
		else if (MenuFriends.HasDialog()){
			MenuFriends.DestroyDialog();
		}
		else{
			MenuFriends.Instantiate(UIFriends.PageType.Friends);
		}
	}

	protected void SignalsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_messages");

		if (MultiviewManager.instance.CurrentView is MenuSignals){
			MenuMain.Instantiate();
		}
		else if (MenuSignals.HasDialog()){
			MenuSignals.DestroyDialog();
		}
		else{
			MenuSignals.Instantiate(UISignals.PageType.Messages);
		}
	}

	protected void HelpButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_help");

		if (MultiviewManager.instance.CurrentView is MenuHelp){
			MenuMain.Instantiate();
		}
		else if (MenuHelp.HasDialog()){
			MenuHelp.DestroyDialog();
		}
		else{
			MenuHelp.Instantiate();
		}
	}
	
	protected void SettingsButtonDelegate()
	{
		StatisticManager.LogUIButtonClick("menu_bar_button_settings");

		if (MultiviewManager.instance.CurrentView is MenuSettings){
			MenuMain.Instantiate();
		}
		else if (MenuSettings.HasDialog()){
			MenuSettings.DestroyDialog();
		}
		else{
			MenuSettings.Instantiate();
		}
	}	
	
	/// <summary>
	/// Unlike the other page delegates, this one logs no click statistic.
	/// </summary>
	protected void QuestsButtonDelegate()
	{
		if (MultiviewManager.instance.CurrentView is MenuQuests){
			MenuMain.Instantiate();
		}
		else if (MenuQuests.HasDialog()){
			MenuQuests.DestroyDialog();
		}
		else{
			MenuQuests.Instantiate();
		}
	}

	protected void SignButtonDelegate()
	{
		MenuUtils.TryExitFromGame();
	}

	protected void OpenURLDelegate()
	{
		// Outside the editor, the native alert asks first and m_GameTitle is held off until it is
		// answered; in the editor the site opens directly.
		if (!Application.isEditor)
		{
			m_GameTitle.Condition = false;
			NativeDialogController.alertButtonClickedEvent += OnAlertButtonClicked;
			NativeDialogController.alertCancelledEvent += OnAlertCancelled;
			NativeDialogController.ShowAlert(RemoteConfig.DomainName, Utility.StringFormat(Language.Get("MENU_BASE_OPENURL_MSG"), AppConfig.CLUB_NAME), Language.Get("MENU_BASE_OPENURL_CONFIRM"), Language.Get("MENU_BASE_OPENURL_CANCEL"));
		}
		else
		{
			Application.OpenURL(AppConfig.SITE_URL);
		}
	}
}
