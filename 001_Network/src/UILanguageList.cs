using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// List of supported languages.
/// </summary>
public class UILanguageList : UINode
{
	/*ListOfThings*/
	private string m_Selected = null;
	private System.Action m_Close = null;
	private Dictionary<string, UIImage> m_Checkboxes = new Dictionary<string, UIImage>();

	public static string ID { get { return "UILanguageList"; } }

	/*Constructors*/
	public static UILanguageList Create(UINode _Group, string _ID, Rect _Rect, System.Action _Close)
	{
		UILanguageList Instance = UITools.CreateObject<UILanguageList>(_Group, _ID);
		Instance.Create(_Rect, _Close);
		return Instance;
	}

	private void Create(Rect _Rect, System.Action _Close)
	{
		base.Create(_Rect);
		m_Selected = Language.Current;
		m_Close = _Close;

		//Title
		string TitleText = Language.Get("SETTINGS_GENERAL_LANGUAGE");
		UIStyle TextStyle = UIRender.GetStyle("dialog_title");
		float TitleHeight = TextStyle.CalcHeight(TitleText, RectInLCS.width - TextStyle.Padding.horizontal) + TextStyle.Padding.vertical;
		UIText.Create(this, "title", new Rect(0, 0, RectInLCS.width, TitleHeight), TitleText, TextStyle);

		//"Inner frame" (Grey frame containing everything)
		UIUtils.CreateInnerFrame(this, new Rect(10, TitleHeight, RectInLCS.width - 20, RectInLCS.height - 72 - 40 - 20), CreateLanguagesList);

		//Default and OK button
		float ButtonWidth = 144 + 100;
		float ButtonHeight = 72;
		float x = (RectInLCS.width - ButtonWidth * 2)*0.5f;
		float y = RectInLCS.yMax - ButtonHeight;
		UIButton.Create(this, "button_default", new Rect(x + 15, y - 5 + 13, ButtonWidth - 30, ButtonHeight + 10 -31)
		                , true, false, false, Language.Get("LANGUAGE_BY_DEFAULT"), UIContentButton.ButtonType.Neutral.ToStyle(), SelectDefault);
		UIButton.Create(this, "button_ok", new Rect(x + 15 + ButtonWidth, y - 5 + 13, ButtonWidth - 30, ButtonHeight + 10 -31)
		                , true, false, false, Language.Get("LANGUAGE_SELECT"), UIContentButton.ButtonType.Positive.ToStyle(), SwitchLanguage);
	}

	private void CreateLanguagesList(Rect _Rect)
	{
		//Create group
		UINode List = UINode.Create(null, "group", new Rect(0, 0, _Rect.width-60, 0));

		//Each line contains as many items as fit and a horizontal line under it
		int LineItems = Mathf.FloorToInt((_Rect.width-60) / 195);
		// Splits leftover width evenly; 560 wide gives (560-60)/195 = 2 items and margin
		// (500-390)/2 = 55.
		float Margin = (_Rect.width - 60 - LineItems * 195) * 0.5f;
		// Starts at -1 so the first item lands in column 0 without opening a new row.
		int XPositioning = -1;
		int YPosition = 0;

		//Get languages sorted by name
		// Only the languages that ship their tables can be switched to (Language.SwitchLanguage refuses the others).
		LanguageCodes.Code[] Languages = LanguageCodes.GetAll(Application.platform).Where(_Code => Language.All.Contains(_Code.Name)).ToArray();
		Array.Sort<LanguageCodes.Code>(Languages, CompareLanguages);

		//Create items
		foreach(LanguageCodes.Code item in Languages)
		{
			// Only languages present in both the platform's code list and Language.All are
			// offered.
			if (!Language.All.Contains(item.Name))
				continue;			

			//Verify the current item y position and if it should add a line
			if (XPositioning < LineItems-1)
			{
				XPositioning += 1;
			}
			else
			{
				XPositioning = 0;
				// A full row starts a new one, and a separator line is centred on the boundary
				// between rows.
				YPosition += 1;

				//Add line
				UIStyle lineStyle = UIRender.GetStyle("horizontal_line");
				UISize lineSize = lineStyle.GetSpriteSize(UIStyleStateType.Normal);
				UIImage.Create(List, "line", new Rect(0, YPosition * 70 - lineSize.height *0.5f, _Rect.width - 60, lineSize.height), lineStyle);
			}

			//Create checkbox
			string LanguageCode = item.Name; //This must be done because "item" is a reference, while LanguageCode is not
			m_Checkboxes[item.Name] = UIImage.Create(List, "toggle", new Rect(Margin + XPositioning * 195, YPosition * 70, 40, 70)
			                                         , (m_Selected == LanguageCode) ? UIStyleStateType.Active : UIStyleStateType.Normal, UIRender.GetStyle("settings_language_toggle"));

			//Create name of language
			UIText.Create(List, "name", new Rect(Margin + XPositioning * 195+40, YPosition * 70, 195-50, 70)
			              , Language.GetLocalizedName(item.Name), UIRender.GetStyle("settings_language_name"));

			//Create button for selecting the language
			UIButton.Create(List, "button", new Rect(Margin + XPositioning * 195, YPosition * 70, 195, 70), string.Empty, UIStyle.none, () => { SelectLanguage(LanguageCode); });
		}

		//Set list size
		List.RectInLCS = new Rect(0, 0, _Rect.width - 60, (YPosition + 1) * 70);

		//Attach list
		if (List.RectInLCS.height > _Rect.height)
		{
			//Add draggable
			UIDraggable Draggable = UIDraggable.Create(this, "draggable", new Rect(_Rect.x + 30, _Rect.y, _Rect.width - 60, _Rect.height), new Vector2(0, 1));
			// A list taller than the frame goes into a vertically draggable, clipped area instead
			// of being linked directly.
			Draggable.LinkChild(List);
			Draggable.EnableAttribute(UIAttributeClipping.ID);
			Draggable.Movable = List;
		}
		else
		{
			LinkChild(List);
			// The 30 offset matches the 60 removed from the width, centring the list in the frame.
			List.Offset = new Vector2(_Rect.x + 30, _Rect.y);
		}
	}

	private void SelectDefault()
	{
		SelectLanguage(Language.Default);
	}

	private void SelectLanguage(string _Language)
	{
		//Select the specified language
		m_Selected = _Language;

		//Display new selection
		foreach (var obj in m_Checkboxes)
		{
			// Every checkbox is refreshed so exactly the chosen language shows as active.
			obj.Value.State = (_Language == obj.Key) ? UIStyleStateType.Active : UIStyleStateType.Normal;
		}
	}

	private void SwitchLanguage()
	{
		// Switching while a table is in play is refused and logged; the selection is kept.
		if (TableManager.instance.HasPlayingTables())
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY")
		                         , true, UIDialog.BehaviourType.HideIfHidden);

			StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
		}
		else
		{
			// The switch is applied before the restart; the close callback runs afterwards and is
			// optional.
			Language.SwitchLanguage(m_Selected, false);
			GameManager.instance.RestartApp();
			
			//Close this window
			if (m_Close != null) m_Close();

		}
	}

	//ComparisonArithmetic for get sorted languages by name
	private int CompareLanguages(LanguageCodes.Code _Item0, LanguageCodes.Code _Item1)
	{	
		// Orders by language code name, not by the displayed localized name.
		return _Item0.Name.CompareTo(_Item1.Name);
	}
}
