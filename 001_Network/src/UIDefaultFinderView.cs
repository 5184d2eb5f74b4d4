using UnityEngine;

// Search panel over a list: a query field that re-searches the list. It is hidden until its toggle
// is pressed; hiding it drops the query.
public class UIDefaultFinderView : UIFinderView
{
	private UITextField m_QueryField;
	private UIToggle m_FinderToggle;

	public static UIDefaultFinderView Create(UINode _Group, string _ID, Rect _Rect, UIObjectsList _List)
	{
		UIDefaultFinderView view = UITools.CreateObject<UIDefaultFinderView>(_Group, _ID);
		view.Create(_Rect, _List);
		return view;
	}

	// The toggle that shows and hides the panel; it follows the panel's state.
	public UIToggle FinderToggle
	{
		get { return m_FinderToggle; }
		set
		{
			m_FinderToggle = value;
			if (m_FinderToggle.IsNotNULL())
			{
				m_FinderToggle.Toggled = IsActiveSelf;
				m_FinderToggle.Changed = ToggleSearchPanel;
			}
		}
	}

	protected override void Create(Rect _Rect, UIObjectsList _List)
	{
		base.Create(_Rect, _List);

		UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("menu_search_background"));
		m_QueryField = UITextField.Create(this, "searchfield", new Rect(10f, (RectInLCS.height - 50f) * 0.5f, RectInLCS.width - 20f, 50f),
			string.Empty, Language.Get("GENERAL_SEARCH_HELP"), UIRender.GetStyle("menu_search"), 100);
		m_QueryField.OnCommitChanges += (string _Query) =>
		{
			if (m_List.IsNotNULL())
				m_List.SearchManual(_Query, true);
		};

		gameObject.SetActive(false);
	}

	public void ToggleSearchPanel(bool _Show)
	{
		if (!_Show)
			ResetQuery();
		gameObject.SetActive(_Show);
		if (m_FinderToggle.IsNotNULL() && m_FinderToggle.Toggled != _Show)
			m_FinderToggle.Toggled = _Show;
	}

	// An entered query is cleared and the list shows everything again.
	public void ResetQuery()
	{
		if (m_QueryField.IsNULL() || string.IsNullOrEmpty(m_QueryField.Text))
			return;
		m_QueryField.Text = string.Empty;
		if (m_List.IsNotNULL())
			m_List.SearchManual(string.Empty, true);
	}
}
