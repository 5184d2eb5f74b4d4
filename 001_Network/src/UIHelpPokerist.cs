using UnityEngine;

/// <summary>
/// Poker help: the rules and the help centre (pages from the support host) and the hand rankings.
/// </summary>
public class UIHelpPokerist : UIHelp
{
	public enum PageType
	{
		Rules,
		Combinations,
		HelpCenter,
	}

	/// <summary>
	/// Format slots are domain and language, like the help centre's "{domain}/unity/{tab}/?lang=".
	/// </summary>
	private const string RULES_URL = "{0}/unity/rules/?lang={1}";

	public static new UIHelpPokerist Create(UINode _Parent, string _ID, Rect _Rect, System.Enum _Start, System.Action _CloseAction, bool _Preload)
	{
		UIHelpPokerist obj = UITools.CreateObject<UIHelpPokerist>(_Parent, _ID);
		obj.Create(_Rect, _Start, _CloseAction, _Preload);
		return obj;
	}

	protected override UITabbedWindow.DialogPage[] TabList
	{
		get
		{
			return new UITabbedWindow.DialogPage[]
			{
				new UITabbedWindow.DialogPage { Type = PageType.Rules, Title = Language.Get("HELP_TAB_RULES") },
				new UITabbedWindow.DialogPage { Type = PageType.Combinations, Title = Language.Get("HELP_TAB_COMBINATIONS") },
				new UITabbedWindow.DialogPage { Type = PageType.HelpCenter, Title = Language.Get("HELP_CENTER_PAGE") },
			};
		}
	}

	protected override System.Enum Default
	{
		get { return PageType.Rules; }
	}

	/// <summary>
	/// The rules are an html page from the support host, scrolled in place.
	/// </summary>
	protected override void GetContent(UINode _Group, Rect _Rect, System.Enum _Page)
	{
		if (_Page.Equals(PageType.Combinations))
		{
			UICardCombinations.Create(_Group, _Rect, null);
		}
		else if (_Page.Equals(PageType.HelpCenter))
		{
			UIHelpCenterPage.Create(_Group, "help_center", _Rect);
		}
		else
		{
			UIHtmlPage.Create(_Group, "rules", _Rect, string.Format(RULES_URL, RemoteConfig.DomainName, Language.Current), true);
		}
	}
}
