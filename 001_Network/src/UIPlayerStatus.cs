/*
 * Shows a player's status text as a bar with a pointer arrow below it. For the player's own
 * account, when editing is allowed, the bar is an editable text field. Update rebuilds the bar
 * only when the status string changes. A committed edit updates PlayerInfo at once and sends
 * SetStatus, and the old text is restored if the server reports an error.
 */
using System;
using UnityEngine;

public class UIPlayerStatus : UINode
{
	public static UIPlayerStatus Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, float _ArrowOffset, bool _CanEdit = true)
	{
		UIPlayerStatus Object = UITools.CreateObject<UIPlayerStatus>(_Group, _ID);
		Object.Create(_Rect, _Profile, _ArrowOffset, _CanEdit);
		return Object;
	}

	private void Update()
	{
		if (m_Player != null)
			UpdateStatus();
	}

	public void Create(Rect _Rect, PlayerInfo _Player, float _ArrowOffset, bool _CanEdit)
	{
		Create(_Rect);
		m_Player = _Player;
		m_ArrowOffset = _ArrowOffset;
		m_CanEdit = _CanEdit;
		UpdateStatus(true);
	}

	private void UpdateStatus(bool _Force = false)
	{
		// The && binds tighter, so this returns when there is no player, or when the status is
		// unchanged and no rebuild is forced.
		if (m_Player == null || m_Player.Status == m_Status && !_Force)
			return;

		m_Status = m_Player.Status;
	
		RemoveAllNodes();
		// The player's own account gets the bar even with an empty status, so a status can be
		// typed in.
		if (!string.IsNullOrEmpty(m_Status) || m_Player.IsAccount)
		{
			UIStyle TextStyle = UIRender.GetStyle("profile_status_bar");
			UIStyle Arrow = UIRender.GetStyle("profile_status_arrow");
			// The text area is 44 pixels minus the arrow's height. The arrow is centred on
			// m_ArrowOffset just below it, and the finished widget is 49 high.
			Rect TextRect = new Rect(0, 0, RectInLCS.width, 44 - Arrow.SpriteSize.height);
			UIImage.Create(this, "status_arrow", new Rect(m_ArrowOffset - Arrow.SpriteSize.width * 0.5f, TextRect.height, Arrow.SpriteSize.width, Arrow.SpriteSize.height), Arrow);
			if (m_Player.IsAccount && m_CanEdit)
			{
				UITextField StatusArea = UITextField.Create(this, "status", TextRect, m_Player.Status, Language.Get("PROFILE_TELL_TEXT"), TextStyle, Network.Packets.SetStatus.MaxLength, false, UIKeyboardType.Text);
				StatusArea.OnCommitChanges = (string _Text) =>
				{
					m_Status = _Text;
					if (_Text != m_Player.Status)
					{
						// The previous status is kept so the error callback can restore it. The
						// new text is shown immediately, with trailing whitespace trimmed.
						string baseStatus = m_Player.Status;
						m_Player.Status = _Text.TrimEnd();
						UIProcessing.Instantiate(Language.Get("GENERAL_UPDATE_STATUS"));
						GameClient.instance.Send(new Network.Packets.SetStatus(_Text, (string _Status) =>
						{
							UIProcessing.DestroyInstance();
						}, (string _Message) =>
						{
							// All three callbacks close the processing overlay, but only the error
							// path reverts the status.
							UIProcessing.DestroyInstance();
							m_Player.Status = baseStatus;
						}, () =>
						{
							UIProcessing.DestroyInstance();
						}));
					}
				};
			}
			else
				UILabel.Create(this, "status", TextRect, m_Player.Status, TextStyle);
			RectInLCS = new Rect(0, 0, RectInLCS.width, 49);
		}
		else
			RectInLCS = new Rect(0, 0, RectInLCS.width, 0);
	}

	private PlayerInfo m_Player;
	private string m_Status;
	private float m_ArrowOffset;
	private bool m_CanEdit;
}
