/*
 * Loads the numbered avatar textures and lays them out in a vertically draggable, clipped grid
 * inside an inner frame below a title. A tap logs the click, sends the chosen texture to
 * GameManager.UpdateAvatar as PNG bytes, then runs the close callback. The grid node is created
 * with zero height, and its real height is set only after every cell is placed, so the draggable
 * can scroll exactly over the rows that exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid of the built-in avatars (textures "Avatars/default_1", "Avatars/default_2", ... shipped
/// with the game); a tap uploads that picture as the player's avatar and closes the dialog.
/// </summary>
public class UIDefaultAvatar : UINode
{
	private const string AVATAR_PATH = "Avatars/default_{0}";
	private const float CELL_SIZE = 150f;
	private const float CELL_PAD = 20f;

	public static string ID
	{
		get { return "UIDefaultAvatar"; }
	}

	private Action m_Close;

	public static UIDefaultAvatar Create(UINode _Parent, string _ID, Rect _Rect, Action _Close)
	{
		UIDefaultAvatar obj = UITools.CreateObject<UIDefaultAvatar>(_Parent, _ID);
		obj.Create(_Rect, _Close);
		return obj;
	}

	/// <summary>
	/// The avatars are numbered from 1 on; the first missing number ends the list.
	/// </summary>
	private static List<Texture2D> LoadAvatars()
	{
		List<Texture2D> avatars = new List<Texture2D>();
		for (int i = 1; ; i++)
		{
			// A missing path or an asset that is not a Texture2D both give null here, and either
			// one ends the loop.
			Texture2D texture = Resources.Load(string.Format(AVATAR_PATH, i), typeof(Texture2D)) as Texture2D;
			if (texture == null)
				break;
			avatars.Add(texture);
		}
		return avatars;
	}

	private void Create(Rect _Rect, Action _Close)
	{
		base.Create(_Rect);
		m_Close = _Close;

		UIStyle titleStyle = UIRender.GetStyle("dialog_title");
		string title = Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_DEFAULT");
		// The title height is measured at the usable width, so a long translated title wraps and
		// pushes the grid down instead of overlapping it.
		float titleHeight = titleStyle.CalcHeight(title, RectInLCS.width - titleStyle.Padding.horizontal) + titleStyle.Padding.vertical;
		UIText.Create(this, "title", new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, titleHeight), title, titleStyle, false);

		// The frame starts under the title and is inset by CELL_PAD on the left, right and bottom.
		Rect area = new Rect(RectInLCS.x + CELL_PAD, RectInLCS.y + titleHeight, RectInLCS.width - CELL_PAD * 2, RectInLCS.height - titleHeight - CELL_PAD);
		UIUtils.CreateInnerFrame(this, area, CreateGrid);
	}

	private void CreateGrid(Rect _Rect)
	{
		UIDraggable draggable = UIDraggable.Create(this, "drag", _Rect, new Vector2(0, 1), false);
		draggable.EnableAttribute(UIAttributeClipping.ID, true);
		UINode grid = UINode.Create(draggable, "grid", new Rect(0, 0, _Rect.width, 0), false);
		draggable.Movable = grid;

		List<Texture2D> avatars = LoadAvatars();
		// As many columns as fit, centred in the frame.
		int columns = Mathf.Max(1, Mathf.FloorToInt((_Rect.width - CELL_PAD) / (CELL_SIZE + CELL_PAD)));
		// With 4 columns in 700: (700 - 680 + 20) / 2 = 20 on each side; a frame narrower than one
		// cell gets a negative margin, so the cell overhangs both sides equally.
		float margin = (_Rect.width - columns * (CELL_SIZE + CELL_PAD) + CELL_PAD) * 0.5f;
		for (int i = 0; i < avatars.Count; i++)
		{
			Texture2D avatar = avatars[i];
			// Cells fill row by row: with 4 columns the sixth avatar (i = 5) sits in column 1 of
			// row 1.
			Rect cell = new Rect(margin + (i % columns) * (CELL_SIZE + CELL_PAD), CELL_PAD + (i / columns) * (CELL_SIZE + CELL_PAD), CELL_SIZE, CELL_SIZE);
			// The image ignores events, so a tap reaches the empty-styled button on the same cell.
			UITextureImage.Create(grid, "avatar_" + (i + 1), cell, avatar, UIScaleMode.ScaleToFit).IgnoreEvents = true;
			// avatar is a fresh local on each pass, so each button selects its own texture.
			UIButton.Create(grid, "button_avatar_" + (i + 1), cell, string.Empty, UIStyle.none, () => Select(avatar));
		}
		// Rounds up: 9 avatars in 4 columns give 3 rows and a height of 20 + 3 * 170 = 530; no
		// avatars give a height of 20.
		int rows = (avatars.Count + columns - 1) / columns;
		grid.Rect = new Rect(0, 0, _Rect.width, CELL_PAD + rows * (CELL_SIZE + CELL_PAD));
	}

	private void Select(Texture2D _Avatar)
	{
		StatisticManager.LogUIButtonClick("button_default_avatar");
		GameManager.instance.UpdateAvatar(_Avatar.EncodeToPNG());
		if (m_Close != null)
			m_Close();
	}
}
