/*
 * Shows one popup bubble for an incoming chat message and, when the account has the speech kit
 * enabled, lets the user dictate and send a reply from it. ReceiveMessage filters incoming events,
 * and Instantiate replaces any existing bubble, so the static instance holds at most one.
 * Behaviour is a state machine: button presses, recognizer callbacks and the expiry of m_Timeout
 * become Event values that ProcessEvent looks up in a state-by-event action table. Update counts
 * both timers down and runs a per-state update action each frame. Layout comes from chained rect
 * properties, and a reply row is added or removed by growing or shrinking the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network.Packets;

[AddComponentMenu("GUI/Scripts/Message")]
public class UIMessage : UINode
{
	/// <summary>
	/// The one live bubble. Instantiate removes the previous one before assigning the next, and the
	/// Enabled setter fades it out.
	/// </summary>
	public static UIMessage instance;

    /// <summary>
    /// The columns of m_StateEventProcessor follow this order, so adding or reordering a value
    /// means changing every row of that table.
    /// </summary>
    private enum Event
	{
		Timeout,
		SpeechButton,
		CancelButton,
		RecognitionSuccess,
		RecognitionFailure,
		BubbleButton,
    }

    public enum Side
	{
		Left,
		Top,
    }

	/// <summary>
	/// The rows of m_StateEventProcessor and the entries of m_StateUpdate follow this order, and
	/// both are indexed by casting the state to int.
	/// </summary>
	private enum State
	{
		NoSpeech,
		Idle,
		PreRecording,
		Recording,
		Processing,
		Ready,
		Closing,
	}

    public static float WIDTH = 362.0f;
    private static float MARGIN = 10.0f;
    private static float AVATAR_SIZE = 61.0f;
    private static float CLOSE_TIME = 1.0f;
    /// <summary>
    /// Seconds the bubble stays before the Timeout event closes it, as long as no reply is started.
    /// </summary>
    private static float SHOW_TIME = 5.0f;
    private static float SENDING_TIME = 5.0f;
    /// <summary>
    /// Length of the Ready countdown, after which the recognized reply is sent automatically.
    /// </summary>
    private static float READY_TIME = 2.0f;

    /// <summary>
    /// Ignores the event while bubbles are disabled, when the event is marked offline, or when the
    /// sender is the local account; otherwise it shows the bubble.
    /// </summary>
    public static void ReceiveMessage(UINodeObserver _Holder, string _ID, Vector2 _Pivot, Side _Side, MessageReceiveEventArgs _Args)
	{
		if (!Enabled)
		{
			return;
		}

		if (_Args.Offline)
		{
			return;
		}

		if (_Args.Message.PlayerID == Account.instance.ID)
		{
			// Sent Message, don't pop it up
			return;
		}

		UIMessage.Instantiate(_Holder, _ID, _Pivot, _Side, _Args.Message);
    }

	/// <summary>
	/// Returns null without showing anything when there is no holder or the text contains the
	/// support question marker. A sender missing from the friend list gets a PlayerInfo carrying
	/// only the ID, so the avatar and nick nodes still receive a player.
	/// </summary>
	public static UIMessage Instantiate(UINodeObserver _Holder, string _ID, Vector2 _Pivot, Side _Side, Message _Message)
	{
		if (_Holder == null)
		{
			Print.LogError("Message should have a parent UINode.");
			return null;
		}
		if (_Message.Text.Contains(Message.SUPPORT_PROBLEM_SOLVED_QUESTION))
		{
			return null;
		}

		PlayerInfo Player = FriendManager.instance.GetFriend(_Message.PlayerID);
		if (Player == null)
		{
			Player = new PlayerInfo { ID = _Message.PlayerID };
		}

		// Only one bubble exists at a time: the previous one is removed before the new one takes
		// the static slot.
		if (instance.IsNotNULL())
		{
			instance.Remove();
		}

		instance = UINodeObserver.Create<UIMessage>(_Holder, _ID);
		instance.Create(_Pivot, _Side, _Message, Player);
		SoundManager.instance.PlayCommonSfx("MsgIn");
		return instance;
    }

	private static bool m_Enabled = true;
	/// <summary>
	/// Disabling does not remove the bubble at once. It starts the same fade timer that Update
	/// runs, so the bubble disappears after CLOSE_TIME seconds. Enabling only affects later
	/// messages.
	/// </summary>
	public static bool Enabled
	{
		get
		{
			return m_Enabled;
		}
		set
		{
			if (m_Enabled != value)
			{
				// In case it has become false - start closing sequence
				if (!value && instance.IsNotNULL())
				{
					instance.m_TimeoutClose = CLOSE_TIME;
				}

				// Set actual value
				m_Enabled = value;
			}
		}
	}

	private UIMessage.Side m_Side;
	private string m_Response = string.Empty;
	private PlayerInfo m_Player;
	private Message m_Message;

	private Recognizer m_Recognizer;
	/// <summary>
	/// True while the window is enlarged for the reply row. It keeps the grow and shrink steps from
	/// being applied twice.
	/// </summary>
	private bool m_Increased;

	/// <summary>
	/// Counts down to the next Timeout event; null means no timeout is pending.
	/// </summary>
	private float? m_Timeout;
	/// <summary>
	/// Remaining fade time before removal, null while the bubble is not closing. Update derives the
	/// alpha from it.
	/// </summary>
	private float? m_TimeoutClose;
	private float m_SendingTime;

	// Nodes
	private UIButton m_SpeechButton;
	private UIButton m_SendButton;
	private UIButton m_CancelButton;
	private UIImage m_ResponseGroupBack;
	private UIText m_ResponseLabel;
	private UIMessageProgress m_ProgressImage;

	// Background button
	private UIImage m_Background;
	private UIButton m_BubbleButton;
	
	private UIStyle BubbleStyle
	{
		get
		{
			switch (m_Side)
			{
				case Side.Left:
					return UIRender.GetStyle("message_bubble_left");
				case Side.Top:
					return UIRender.GetStyle("message_bubble_top");
			    default:
			        Print.LogError("Unknown side: " + m_Side);
			        return UIStyle.none;
			}
		}
	}

	private UIStyle NickStyle
	{
		get
		{
			return UIRender.GetStyle("message_bubble_nick");
		}
	}

	private UIStyle TimeStyle
	{
		get
		{
			return UIRender.GetStyle("message_bubble_time");
		}
	}

	private UIStyle MessageStyle
	{
		get
		{
			return UIRender.GetStyle("message_bubble_text");
		}
	}

	private State m_State;

	/// <summary>
	/// Action for each [state, event] pair. A null cell marks an event the state does not expect,
	/// and ProcessEvent logs it as an error.
	/// </summary>
	private Action[,] m_StateEventProcessor;
	/// <summary>
	/// Per-frame action for each state, null where the state has nothing to update.
	/// </summary>
	private Action[] m_StateUpdate;

	private float StandardHeight
	{
		get
		{
            return m_Side == Side.Left ? 96 : 102;
        }
	}

	private Rect StandardRect
	{
		get
		{
			return new Rect(0.0f, 0.0f, WIDTH, StandardHeight);
		}
	}

    private float ButtonSize
    {
        get
        {
            return(46.0f);
        }
    }

	private Rect AvatarRect
	{
		get
		{
			return new Rect(BubbleStyle.Padding.left, BubbleStyle.Padding.top, AVATAR_SIZE, AVATAR_SIZE);
		}
	}

	private float AfterAvatarX
	{
		get
		{
			return AvatarRect.xMax + MARGIN;
		}
	}

	/// <summary>
	/// Text width between the avatar column and the right-hand speech button. For example, with
	/// paddings of 10 on each side the avatar ends at 71 and the text starts at 81, so 362 - 81 -
	/// (10 + 46) leaves 225.
	/// </summary>
	private float AvailableWidth
	{
		get
		{
            return StandardRect.xMax - AfterAvatarX - (BubbleStyle.Padding.right + ButtonSize);
        }
	}

	private Vector2 MessageSize
	{
		get
		{
			return MessageStyle.CalcSize(m_Message.Text, AvailableWidth);
		}
	}

	private Vector2 NickSize
	{
		get
		{
			// The nick may take at most 70% of the text width; the time label gets the rest of the
			// row.
			return NickStyle.CalcSize(m_Player.Nick, AvailableWidth * 0.7f);
		}
	}

	private Rect NickRect
	{
		get
		{
            return new Rect(AfterAvatarX, AvatarRect.y, NickSize.x, NickSize.y);
        }
	}

	private Rect TimeRect
	{
		get
		{
            // Fills the row from the end of the nick to the end of the available width, so its
            // right edge is where the speech button starts.
            return new Rect(NickRect.xMax, NickRect.y, AvailableWidth - NickRect.width, NickRect.height);
        }
	}


	/// <summary>
	/// Long texts are capped at half the camera height, so the bubble cannot grow past that.
	/// </summary>
	private float MessageHeight
	{
		get
		{
			return Mathf.Min(MessageSize.y, UICamera.halfHeight);
        }
	}

	private Rect MessageRect
	{
		get
		{
            return new Rect(NickRect.x, NickRect.yMax, MessageSize.x, MessageHeight);
        }
	}

	/// <summary>
	/// The reply row goes below whichever is lower, the text or the avatar, so a short message
	/// still clears the avatar.
	/// </summary>
	private float ResponseY
	{
		get
		{
			return Mathf.Max(MessageRect.yMax, AvatarRect.yMax);
		}
	}

	private float FinalHeight
	{
		get
		{
			return ResponseY + BubbleStyle.Padding.bottom;
		}
	}

	/// <summary>
	/// Takes only x, y and width from StandardRect; the height comes from the measured content.
	/// </summary>
	private Rect FinalRect
	{
		get
		{
			return new Rect(StandardRect.x, StandardRect.y, StandardRect.width, FinalHeight);
		}
	}

	/// <summary>
	/// A row from the avatar's left edge to the speech button's right edge, one button tall, placed
	/// below the content.
	/// </summary>
	private Rect ResponseRect
	{
		get
		{
			return new Rect(AvatarRect.x, ResponseY, SpeechButtonRect.xMax - AvatarRect.x, ButtonSize);
		}
	}

	/// <summary>
	/// Places the speech button in the top-right corner, right after the time label.
	/// </summary>
	private Rect SpeechButtonRect
	{
		get
		{
            return new Rect(TimeRect.xMax, TimeRect.y, ButtonSize, ButtonSize);
        }
	}

	/// <summary>
	/// The square at the right end of the reply row. The speech button, the progress ring and the
	/// send button sit here while a reply is in progress.
	/// </summary>
	private Rect SpeechButtonDownRect
	{
		get
		{
			return new Rect(ResponseRect.xMax - ResponseRect.height, ResponseRect.y, ResponseRect.height, ResponseRect.height);
        }
	}

	/// <summary>
	/// Order matters here. The event timer fires first, then the fade runs and may remove the node,
	/// and the null check then keeps the state update from running on a removed node. Each handler
	/// reached through Timeout clears or resets m_Timeout, which stops it firing again on the next
	/// frame.
	/// </summary>
	private void Update()
	{
		if (m_Timeout != null)
		{
			m_Timeout -= Time.deltaTime;
			if (m_Timeout <= 0.0f)
			{
				ProcessEvent(Event.Timeout);
			}
		}

		if (m_TimeoutClose != null)
		{
			m_TimeoutClose -= Time.deltaTime; // Reminder: time is stopped on pause
			// Alpha equals remaining time over CLOSE_TIME. With CLOSE_TIME 1 and 0.25 s left, it
			// is 1 - 0.75 = 0.25; any value above CLOSE_TIME clamps to 1.
			float Alpha = Mathf.Clamp01(1.0f - (CLOSE_TIME - m_TimeoutClose.Value) / CLOSE_TIME);

			Color = new Color(1.0f, 1.0f, 1.0f, Alpha);

			// Remove self if timeout has reached
			if (m_TimeoutClose <= 0.0f)
			{
				Remove();
			}
		}

		if (this.IsNULL())
		{
			return;
		}

		if (m_StateUpdate[(int)m_State] != null)
		{
			m_StateUpdate[(int)m_State]();
		}
    }

	/// <summary>
	/// The tables are built before anything can raise an event, because ProcessEvent and Update
	/// index into them. base.Create runs before the children because they are laid out from
	/// RectInLCS.
	/// </summary>
	private void Create(Vector2 _Pivot, Side _Side, Message _Message, PlayerInfo _Player)
	{
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Notifications);

		// Rows follow State order and columns follow Event order. Pass marks events that are
		// deliberately ignored, such as bubble taps during a reply, so they do not log an error.
		m_StateEventProcessor = new Action[,]
		{
			// NoSpeech
			{ StartClosing,			null,				null,			null,			null,			OpenMessages },
			// Idle
			{ StartClosing,			StartRecoding,		null,			null,			null,			OpenMessages },
			// PreRecording
			{ null,					null,				null,			null,			RevertToIdle,	null },
			// Recording
			{ StartProcessing,		StartProcessing,	RevertToIdle,	StartReady,		RevertToIdle,	Pass },
			// Processing
			{ null,					null,				RevertToIdle,	StartReady,		RevertToIdle,	Pass },
			// Ready
			{ StartSending,			StartSending,		RevertToIdle,	null,			null,			Pass },
			// Closing
			{ null,					null,				null,			null,			null,			Pass },
		};

		m_StateUpdate = new Action[]
		{
			null, // NoSpeech
			null, // Idle
			UpdatePreRecording,
			UpdateRecording,
			null, // Processing
			UpdateReady,
			null, // Closing
		};

		m_Side = _Side;
		m_Player = _Player;
		m_Message = _Message;
		// Without the speech kit the bubble stays in NoSpeech. There only the timeout and bubble
		// taps are handled, and no speech button is made.
		m_State = Account.instance.EnableSpeechKit ? State.Idle : State.NoSpeech;

		// The pivot becomes the node's position, and the size comes from the measured text layout.
		base.Create(new Rect(_Pivot.x, _Pivot.y, FinalRect.width, FinalRect.height));

		// Create background
		m_Background = UIImage.Create(this, "window_background", RectInLCS, BubbleStyle);

		// Create background click button
		m_BubbleButton = UIButton.Create(this, "button", RectInLCS, string.Empty, UIStyle.none, () =>
		{
			ProcessEvent(Event.BubbleButton);
        });

		m_Timeout = SHOW_TIME;

		// Create child nodes
		UIPlayerAvatar.Create(this, "avatar", AvatarRect, m_Player);
		UIPlayerNick.Create(this, "nick", NickRect, m_Player, NickStyle);
		UIText.Create(this, "time", TimeRect, m_Message.Date.ToString("H:mm"), TimeStyle);
		string MessageText = m_Message.Text;
		UIText.Create(this, "text", MessageRect, MessageText, MessageStyle);

		if (m_State == State.Idle)
		{
			CreateSpeechButton();
		}
	}

	private void CreateSpeechButton()
	{
		m_SpeechButton = UIButton.Create(this, "button_speech", SpeechButtonRect, string.Empty, true, UIRender.GetStyle("message_bubble_mic"), () =>
		{
			ProcessEvent(Event.SpeechButton);
        });
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
    }

	private void ProcessEvent(Event _Event)
	{
        if (m_StateEventProcessor[(int)m_State, (int)_Event] != null)
		{
			m_StateEventProcessor[(int)m_State, (int)_Event]();
		}
		else
		{
			Print.LogError("Invalid event: " + _Event.ToString() + " for state: " + m_State);
		}
	}

	/// <summary>
	/// Starts the fade, stops the event timer so Timeout cannot fire again, and disables the speech
	/// button. In Closing, bubble taps are accepted and ignored.
	/// </summary>
	private void StartClosing()
	{
		m_TimeoutClose = CLOSE_TIME;
		m_Timeout = null;

		if (m_SpeechButton.IsNotNULL())
		{
			m_SpeechButton.Condition = false;
		}

		m_State = State.Closing;
	}

	/// <summary>
	/// Moves to PreRecording and starts the recognizer; UpdatePreRecording then waits for it to
	/// report Recording. Both callbacks turn the outcome into an event for whatever state is
	/// current when they arrive.
	/// </summary>
	private void StartRecoding()
	{
		m_TimeoutClose = null; // Stop timeout
		m_State = State.PreRecording;

		m_Recognizer = SpeechManager.instance.Begin((string _Result) =>
		{
			// Scene might have changed while recognizing, check for null
			if (this.IsNULL())
			{
				return;
			}

			if (!string.IsNullOrEmpty(_Result))
			{
				// A non-empty result is trimmed and stored for StartReady to show and PostMessage
				// to send.
				m_Response = _Result.Trim();
				m_SendingTime = Time.time + SENDING_TIME;
				ProcessEvent(Event.RecognitionSuccess);
			}
			else
			{
				ProcessEvent(Event.RecognitionFailure);
			}

			// Cleared only after the event has been handled, so a handler running from this
			// callback still sees the recognizer.
			m_Recognizer = null;
		},
		(string _Error) =>
		{
			// Scene might have changed while recognizing, check for null
			if (this.IsNULL())
			{
				return;
			}

			ProcessEvent(Event.RecognitionFailure);
		});
	}

	private void ChangeNodeHeight(UINode _Node, float _Delta)
	{
		Rect MainRect = _Node.RectInLCS;
		MainRect.height += _Delta;
		_Node.RectInLCS = MainRect;
	}

	/// <summary>
	/// Grows this node, the background and the tap button by one reply row plus margin: 46 + 10 =
	/// 56 with the fixed button size.
	/// </summary>
	private void IncreaseWindowHeight()
	{
		if (m_Increased)
		{
			return;
		}

		float Delta = ResponseRect.height + MARGIN;
		ChangeNodeHeight(this, Delta);
		ChangeNodeHeight(m_Background, Delta);
		ChangeNodeHeight(m_BubbleButton, Delta);

		m_Increased = true;
	}

	private void DecreaseWindowHeight()
	{
		if (!m_Increased)
		{
			return;
		}

		float Delta = -ResponseRect.height - MARGIN;
		ChangeNodeHeight(this, Delta);
		ChangeNodeHeight(m_Background, Delta);
		ChangeNodeHeight(m_BubbleButton, Delta);

		m_Increased = false;
    }

	/// <summary>
	/// Returns from any reply state to Idle. It restarts the show timer and removes every reply
	/// node that exists. It also puts the speech button back at the top, or recreates it if
	/// StartReady removed it, and shrinks the window.
	/// </summary>
	private void RevertToIdle()
	{
		m_State = State.Idle;
		m_TimeoutClose = null;
		m_Timeout = SHOW_TIME;

        if (m_ResponseGroupBack.IsNotNULL())
		{
			m_ResponseGroupBack.Remove();
		}

		if (m_CancelButton.IsNotNULL())
		{
			m_CancelButton.Remove();
		}

		if (m_ResponseLabel.IsNotNULL())
		{
			m_ResponseLabel.Remove();
		}

		if (m_ProgressImage.IsNotNULL())
		{
			m_ProgressImage.Remove();
		}

		// A live recognizer is cancelled; the stored response is cleared only in the branch
		// without one.
		if (m_Recognizer != null)
		{
			m_Recognizer.Cancel();
			m_Recognizer = null;
		}
		else
		{
			m_Response = string.Empty;
		}

		if (m_SendButton.IsNotNULL())
		{
			m_SendButton.Remove();
		}

		if (m_SpeechButton.IsNotNULL())
		{
			m_SpeechButton.Rect = SpeechButtonRect;
		}
		else
		{
			CreateSpeechButton();
		}

		DecreaseWindowHeight();
	}

	/// <summary>
	/// Polls each frame until the recognizer reports Recording, then builds the reply row once and
	/// switches to Recording, so this body runs a single time.
	/// </summary>
	private void UpdatePreRecording()
	{
		if (m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording)
		{
			Print.Log("UIMessage starting recording");
			m_State = State.Recording;
			// RecTime is compared with Time.time, so it is the moment recording ends. The
			// difference becomes the Timeout that stops the recording.
			m_Timeout = m_Recognizer.RecTime - Time.time;

			UIStyle StyleResponseBack = UIRender.GetStyle("message_bubble_response");
			UIStyle StyleCancelButton = UIRender.GetStyle("message_bubble_cancel");
			UIStyle StyleResponse = new UIStyle(UIRender.GetStyle("message_bubble_text"));
			StyleResponse.Alignment = TextAnchor.MiddleLeft;

			// The reply background leaves out the square at the right, which is
			// SpeechButtonDownRect.
			Rect ResponseGroupRect = new Rect(ResponseRect.x, ResponseRect.y, ResponseRect.width - ResponseRect.height, ResponseRect.height);

			m_ResponseGroupBack = UIImage.Create(this, "response_group_back", ResponseGroupRect, StyleResponseBack);
			Rect ButtonRect = new Rect(ResponseGroupRect.x, ResponseGroupRect.y, ResponseGroupRect.height, ResponseGroupRect.height);
			// Inset by 4 on each side, so a 46-pixel square becomes 38 by 38.
			ButtonRect = new RectOffset(4, 4, 4, 4).Remove(ButtonRect);
			m_CancelButton = UIButton.Create(this, "button_cancel", ButtonRect, string.Empty, true, StyleCancelButton, () =>
			{
				ProcessEvent(Event.CancelButton);
			});

			Rect ResponseLabelRect = Rect.MinMaxRect(ButtonRect.xMax + 10.0f, ButtonRect.y, ResponseGroupRect.xMax - 10.0f, ButtonRect.yMax);
			// Seconds are rounded to two digits behind a fixed 00 minute field; for example, 7.6
			// seconds left shows 00:08.
			m_ResponseLabel = UIText.Create(this, "response_text", ResponseLabelRect, String.Format("{0}\n00:{1}", Language.Get("MESSAGES_TALKING_PROCESSING"), Math.Max(0.0f, m_Timeout.Value).ToString("00")), StyleResponse);
			m_SpeechButton.Rect = SpeechButtonDownRect;
			m_SpeechButton.Condition = true;

			CreateProgressImage();

			IncreaseWindowHeight();
		}
	}

	private void CreateProgressImage()
	{
		if (m_ProgressImage.IsNotNULL())
		{
			m_ProgressImage.Remove();
		}

		m_ProgressImage = UIMessageProgress.Create(this, "progress", SpeechButtonDownRect, UIStyleStateType.Normal, false, UIRender.GetStyle("message_bubble_progress"));
	}

	/// <summary>
	/// Progress is the used share of MaxTime. With MaxTime 10 and 4 seconds left, it is 1 - 4/10 =
	/// 0.6.
	/// </summary>
	private void UpdateRecording()
	{
		if (m_Recognizer != null)
		{
			float TimeLeft = Math.Max(0.0f, m_Recognizer.RecTime - Time.time);
			m_ProgressImage.Progress = Mathf.Clamp01(1.0f - TimeLeft / m_Recognizer.MaxTime);
			m_ProgressImage.Color = Utility.CreateColor(21, 120, 251);

			m_ResponseLabel.Text = String.Format("{0}\n00:{1}", Language.Get("MESSAGES_TALKING_PROCESSING"), Math.Max(0.0f, m_Recognizer.RecTime - Time.time).ToString("00"));
		}
	}

	/// <summary>
	/// Both timers are cleared, so the bubble waits for the recognizer callback with no limit. That
	/// callback then raises RecognitionSuccess or RecognitionFailure.
	/// </summary>
	private void StartProcessing()
	{
		m_TimeoutClose = null;
		m_Timeout = null;

		m_Recognizer.Stop();
		m_ResponseLabel.Text = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
		m_SpeechButton.Condition = false;
		m_ProgressImage.Remove();
		m_State = State.Processing;
	}

	/// <summary>
	/// Shows the recognized text and swaps the speech button for a send button in the same spot.
	/// Pressing it raises SpeechButton and letting READY_TIME run out raises Timeout; in Ready,
	/// both of these send.
	/// </summary>
	private void StartReady()
	{
		m_TimeoutClose = null;
		m_Timeout = READY_TIME; // Start short timeout

		m_ResponseLabel.Text = m_Response;
		m_SpeechButton.Remove();
		CreateProgressImage();
		m_SendButton = UIButton.Create(this, "button_send", SpeechButtonDownRect, string.Empty, true, UIRender.GetStyle("message_bubble_send_fill"), () =>
		{
			ProcessEvent(Event.SpeechButton);
        });

		m_State = State.Ready;
	}

	/// <summary>
	/// Fills as the ready countdown runs: with 0.5 seconds left of 2, it is 1 - 0.25 = 0.75.
	/// </summary>
	private void UpdateReady()
	{
		float TimeLeft = Math.Max(0.0f, m_Timeout.Value);
		m_ProgressImage.Progress = Mathf.Clamp01(1.0f - TimeLeft / READY_TIME);
		m_ProgressImage.Color = Utility.CreateColor(207, 95, 33);
	}

	/// <summary>
	/// Posts the reply, moves the disabled send button back to the top corner, removes the reply
	/// row and closes. StartClosing at the end sets the fade time to CLOSE_TIME.
	/// </summary>
	private void StartSending()
	{
		m_TimeoutClose = SENDING_TIME;
		m_Timeout = null;

		PostMessage();

		m_SendButton.Condition = false;
		m_SendButton.Rect = SpeechButtonRect;

		m_ResponseGroupBack.Remove();
		m_CancelButton.Remove();
		m_ResponseLabel.Remove();

		if (m_ProgressImage.IsNotNULL())
		{
			m_ProgressImage.Remove();
        }

		DecreaseWindowHeight();

		StartClosing();
	}

	/// <summary>
	/// Opens the messages page for this sender and removes the bubble at once, without a fade.
	/// </summary>
	private void OpenMessages()
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, m_Player, true);
		Remove();
	}

	/// <summary>
	/// Handles an event on purpose by doing nothing, which keeps ProcessEvent from logging it.
	/// </summary>
	private void Pass()
	{}

	/// <summary>
	/// Sends only a non-empty reply, to the sender's player ID with no roster ID. Errors go to the
	/// log, and the outgoing sound plays either way.
	/// </summary>
	private void PostMessage()
	{
		ulong? TargetPlayerID = m_Player.ID;
        ulong? TargetRosterID = null;
        if (!string.IsNullOrEmpty(m_Response))
		{
			GameClient.instance.Send(new PostMessage(TargetPlayerID, TargetRosterID, m_Response, (MessageThread obj) =>
			{
            }, Print.LogError));
		}
		SoundManager.instance.PlayCommonSfx("MsgOut");
    }
}
