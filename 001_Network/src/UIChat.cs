/*
 * Shows a table's chat: a backdrop, an optional close button, a message input and a clipped
 * draggable list of UIChatNode messages. New entries arrive through the table's ChatHistoryUpdated
 * event and are appended below the existing content. Nodes parked on m_History are popped back on
 * top while the topmost shown node is visible. m_Entities keeps the shown nodes top to bottom, and
 * m_NumLines counts them so the list stays near MAXIMUM_VISIBLE_LINES. Focus and keyboard changes
 * shrink the input's allowed area and the message viewport. Sending trims the text and posts a
 * ChatAdd packet for the session's table.
 */
using P31.ThemeDirector;
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIChat : UINode
{
	public UIChat()
	{
	}

	public static UIChat Create(UINode _Group, string _ID, Rect _Rect, Table _Table, float _Margin, Action _BeginEditing,
	                            Action<bool> _EndEditing, Action _CloseAction, bool _DarkStyle)
	{
		var obj = UITools.CreateObject<UIChat>(_Group, _ID);
		obj.Create(_Rect, _Table, _Margin, _BeginEditing, _EndEditing, _CloseAction, _DarkStyle);
		
		return obj;
	}
	
	public string Text
	{
		get { return m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty; }
	}

    public UIMessageTextField TextField
    {
        get { return m_TextField; }
    }

	public void Create(Rect _Rect, Table _Table, float _Margin, Action _BeginEditing, Action<bool> _EndEditing, Action _CloseAction, bool _DarkStyle)
	{
		base.Create(_Rect);

		BecomeFocusController();
		
		m_Table = _Table;
		m_Margin = _Margin;
		m_BeginEditing = _BeginEditing;
		m_EndEditing = _EndEditing;
		m_CloseAction = _CloseAction;
		
		// Unsubscribed in DoDestroy.
		m_Table.ChatHistoryUpdated += AddChatEntity;
		
        m_BlackScreen = _DarkStyle ? UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("game_char_background_hd")) : UIBlackScreen.Create(this, "screen", RectInLCS);
		
		if (m_CloseAction.IsNotNULL())
		{
			UIButton.Create(this, "button_close", RectInLCS, string.Empty, UIStyle.none, m_CloseAction);
		}
		
        m_TextField = UIMessageTextField.Create(this, "text_field", RectInLCS, string.Empty, AppConfig.IS_HD && AppConfig.IS_BLACKJACK ? 100 : 118, AppConfig.IS_HD && AppConfig.IS_BLACKJACK ? "messages_send_button_bj" : "messages_send_button", SendChatMessage, m_BeginEditing, m_EndEditing, _DarkStyle);

        m_TextField.OnChangeSize += UpdateInputFieldView;
        m_TextField.KeyboardRectChanged += UpdateChatArea;
        m_TextField.OnRevertChangesEvent += OnRevertChanges;
        // Input stays disabled without a session table, because SendChatMessage reads
        // m_Table.Session.Table.ID.
        m_TextField.IgnoreEvents = m_Table.Session.Table == null;
		
		// The viewport starts one margin below the top and leaves room for the input and two
		// margins. With height 400, a 50-tall field and margin 10, it gets y + 10 and height 330.
		m_Messages = UIDraggable.Create(this, "messages", new Rect(RectInLCS.x, RectInLCS.y + m_Margin,
            RectInLCS.width, RectInLCS.height - m_TextField.RectInLCS.height - m_Margin * 2), new Vector2(0f, 1f), false);
		
		m_Messages.OnUpdate += DisplayChatEntity;
		m_Messages.EnableAttribute(UIAttributeClipping.ID, true);
		// Content starts as a zero-height rect at the viewport's yMax. DisplayChatEntity grows it
		// by lowering yMin, and AddChatEntity grows it by raising yMax.
		m_Messages.Movable.Rect = new Rect(0f, m_Messages.RectInLCS.yMax, RectInLCS.width, 0f);
		
		DisplayChatEntity(true);
		
		// If the content doesn't fill the viewport, it is shifted so its yMin meets the
		// viewport's. For example, content yMin 250 and viewport yMin 10 reduce offset.y by 240.
		if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
		{
			var pos = m_Messages.Movable.Offset;
			pos.y -= m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin;
			m_Messages.Movable.Offset = pos;
		}
	}

    public void RebuildAllMessages()
    {
        if (m_Messages.IsNULL())
        {
            return;
        }

        // Nodes are pushed top to bottom, so the bottom node is popped first and the list is
        // rebuilt from the bottom edge upward.
        foreach (var entity in m_Entities)
        {
            m_History.Push(entity);
            entity.gameObject.SetActive(false);
        }

        m_Entities.Clear();
        m_NumLines = 0;
        m_ChatEntity = null;

        // DisplayChatEntity is detached while the moves and rect are reset, then called once
        // explicitly.
        m_Messages.OnUpdate -= DisplayChatEntity;
        m_Messages.ResetMoves();
        m_Messages.Movable.Rect = new Rect(0f, m_Messages.RectInLCS.yMax, RectInLCS.width, 0f);
        m_Messages.OnUpdate += DisplayChatEntity;

        DisplayChatEntity(true);

        if (m_Messages.Movable.Rect.yMin > m_Messages.RectInLCS.yMin)
        {
            var pos = m_Messages.Movable.Offset;
            pos.y -= m_Messages.Movable.Rect.yMin - m_Messages.RectInLCS.yMin;
            m_Messages.Movable.Offset = pos;
        }
    }

    public void ChangeCheckFocus(bool _Check)
    {
        m_TextField.ChangeCheckFocus(_Check);
    }

    private void Update()
    {
        // Polled every frame because focus changes arrive without an event here.
        CheckKbState();
    }
	
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		
		if (m_TextField.IsNotNULL())
		{
			m_TextField.MaxArea = RectInLCS;
		}
		
		if (m_BlackScreen.IsNotNULL())
		{
			m_BlackScreen.Rect = RectInLCS;
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		if (m_Messages.IsNotNULL())
		{
			m_Messages.MoveToEnd(true);
		}
	}

	protected override void DoDestroy()
	{
		if (m_Table.IsNotNULL())
		{
			m_Table.ChatHistoryUpdated -= AddChatEntity;
		}

		if (m_TextField.IsNotNULL())
		{
            m_TextField.OnChangeSize -= UpdateInputFieldView;
            m_TextField.KeyboardRectChanged -= UpdateChatArea;
            m_TextField.OnRevertChangesEvent -= OnRevertChanges;
		}

		base.DoDestroy();
	}
	
    protected override void DoDisable()
    {
        base.DoDisable();

        if (m_TextField.HasFocus)
        {
            m_TextField.StopEditing();
        }

        // Hides the keyboard only when this node owns it or it has no owner.
        if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
        {
            UIKeyboard.Instance.Hide();
        }

        CheckKbState();
    }

    private void CheckKbState()
    {
        // Acts only when the focus state changes. m_PrevOutOfFocus starts true, so nothing happens
        // until focus has first been gained.
        if (m_PrevOutOfFocus != OutOfFocusAndIsTopFocusController())
        {
            m_PrevOutOfFocus = !m_PrevOutOfFocus;
            if (m_PrevOutOfFocus)
            {
                if (m_TextField.IsNotNULL())
                {
                    // A zero-height rect at the screen bottom means no keyboard overlap, which
                    // restores the full input area.
                    UpdateChatArea(new Rect(0,UICamera.height,UICamera.width,0));
                }

                if (UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
                {
                    UIKeyboard.Instance.Hide();
                }
            }
        }
    }

    public void BeginChating()
    {
        if (m_TextField.IsNotNULL())
        {
            m_TextField.BeginEditing();
        }
    }

	private void DisplayChatEntity(bool _Instant)
	{
		// Keeps back-filling while there is no top node yet or the current top node is visible,
		// and history is not empty. Null entries are skipped.
		while ((m_ChatEntity.IsNULL() || m_Messages.IsVisible(m_ChatEntity)) && m_History.Count > 0)
		{
			var wasEntity = m_History.Pop();
			if (wasEntity.IsNULL())
			{
				continue;
			}

			m_ChatEntity = wasEntity;
			m_ChatEntity.gameObject.SetActive(true);

			m_Entities.AddFirst(m_ChatEntity);

			var movableRect = m_Messages.Movable.RectInLCS;

			var lastestRect = m_ChatEntity.Rebuild(movableRect.width);
			// Each node is placed just above the content. With content yMin 200 and a 30-tall
			// node, the node goes at y 170 and the content's yMin becomes 170.
			m_ChatEntity.Rect = new Rect(0f, movableRect.yMin - lastestRect.height, lastestRect.width,
			                                            lastestRect.height);

			m_Messages.Movable.RectInLCS = Rect.MinMaxRect(movableRect.xMin, movableRect.yMin - lastestRect.height,
			                                               movableRect.xMax, movableRect.yMax);

			// The post-increment compares the old count: at 41 it clears the history, which stops
			// further back-fill.
			if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
			{
				m_History.Clear();
			}
		}
	}

    private void OnRevertChanges(string _Text)
    {
        if (m_CloseAction != null)
        {
            m_CloseAction();
        }

    }

	private void UpdateChatArea(Rect _KeyboardRect)
	{
		if (m_TextField.IsNotNULL() && IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
		{
			var result = RectInWCS.yMax - _KeyboardRect.yMin;
			// overlap = chat bottom minus keyboard top, floored at 0. A chat bottom of 700 and a
			// keyboard top of 500 reduce the height by 200.
			m_TextField.MaxArea = new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, RectInLCS.height - Mathf.Max(0f, result));
            UpdateInputFieldView();
		}
	}

    private void UpdateInputFieldView()
    {
        if (m_Messages.IsNotNULL())
        {
            // The viewport runs from 0 to the input's top, less two margins, or to the full height
            // when there is no input.
            m_Messages.RectInLCS = new Rect(0f, 0f, RectInLCS.width, (m_TextField.IsNotNULL() ? m_TextField.Rect.yMin : RectInLCS.height) - m_Margin * 2f);
        }
    }

	private void AddChatEntity(ChatEntity _Entity)
	{
		if (m_Messages.IsNULL())
		{
			return;
		}

		var rect = m_Messages.Movable.RectInLCS;
        // The new node starts at the content's current yMax, and the content then extends down to
        // the node's bottom.
        var message = UIChatNode.Create(m_Messages.Movable, "message", new Rect(0f, rect.yMax, RectInLCS.width, 0f), m_Table, _Entity);

		if (message.IsNotNULL())
		{
			m_Entities.AddLast(message);
			rect = Rect.MinMaxRect(rect.xMin, rect.yMin, rect.xMax, message.Rect.yMax);
			
			// With 41 nodes counted, 41 > 40 holds, so the count goes to 42 and the topmost node
			// is removed, bringing it back to 41.
			if (m_NumLines++ > MAXIMUM_VISIBLE_LINES)
			{
				m_History.Clear();

				var entity = m_Entities.First;
				if (entity != null)
				{
					m_Entities.RemoveFirst();

					m_NumLines--;
					
					var rectEntity = entity.Value.Rect;
					entity.Value.Remove();
					// The content's new top is the removed node's bottom edge.
					rect = Rect.MinMaxRect(rect.xMin, rectEntity.yMax, rect.xMax, rect.yMax);
				}
			}

			m_Messages.Movable.RectInLCS = rect;
			m_Messages.MoveToEnd(false);
		}
	}

	private void SendChatMessage(string _Text)
	{
		// Empty and whitespace-only input is ignored, and only the trimmed text is sent.
		if (!string.IsNullOrEmpty(_Text) && !string.IsNullOrEmpty(_Text.Trim()))
		{
			GameClient.instance.Send(
							new global::Network.Packets.ChatAdd(m_Table.Session.Table.ID, _Text.Trim(), null, Print.LogError));
			m_TextField.Text = string.Empty;

            // Closes after sending only when this chat is the top focus controller and a close
            // action was given.
            if (IsTopFocusController() && m_CloseAction != null)
			{
				m_CloseAction();
			}
		}
	}

	private const int MAXIMUM_VISIBLE_LINES = 40;

	private Table m_Table;
	private UIDraggable m_Messages;
	private UIMessageTextField m_TextField;
	private UIChatNode m_ChatEntity;
	private UIChatNode m_FirstEntity;

	private UINode m_BlackScreen;

	private float m_Margin;

	private System.Action m_CloseAction;
	private System.Action m_BeginEditing;
	private System.Action<bool> m_EndEditing;

	private int m_NumLines;

    private bool m_PrevOutOfFocus = true;

	/// <summary>
	/// Nodes taken off the shown list, popped last-in first-out to refill the list from its top.
	/// </summary>
	private Stack<UIChatNode> m_History = new Stack<UIChatNode>();

	/// <summary>
	/// Shown nodes in top-to-bottom order: back-filled nodes are added first, new messages last.
	/// </summary>
	private LinkedList<UIChatNode> m_Entities = new LinkedList<UIChatNode>();
}
