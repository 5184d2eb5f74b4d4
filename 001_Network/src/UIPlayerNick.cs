/*
 * Shows a player's nickname either as an editable text field or as read-only text. Create builds
 * the child label. When editing, a committed value is checked, applied at once, sent to the server
 * in a SetNick packet, and rolled back if the server rejects it. Every Update and every Player
 * assignment runs UpdateNickValue, which compares the current nickname with the cached m_Nick and
 * writes any change into the label. For the local account the shown value comes from
 * Account.instance.Info, not from the PlayerInfo itself.
 */
using UnityEngine;

[UIPool.PoolType]
public class UIPlayerNick: UINode
{
    private PlayerInfo m_Player = default(PlayerInfo);

    /// <summary>
    /// Text last written into the label, so UpdateNickValue rewrites the label only when the source
    /// nickname differs from it.
    /// </summary>
    private string m_Nick;

    private UINode m_Label = default(UINode);

    public UIPlayerNick()
    {
    }

    /// <summary>
    /// _MaxLength is used only by the read-only branch, and it is capped at
    /// AppConfig.NICK_MAX_LENGTH there.
    /// </summary>
    public static UIPlayerNick Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit = false, int? _MaxLength = null)
    {
        var instance = UITools.CreateObject<UIPlayerNick>(_Group, _ID);

        instance.Create(_Rect, _Profile, _Style, _CanEdit, _MaxLength);

        return instance;
    }

    public PlayerInfo Player
    {
        get
        {
            return m_Player;
        }
        set
        {
            m_Player = value;

            // Refreshes the label right away instead of waiting for the next Update.
            UpdateNickValue();
        }
    }

    private void Update()
    {
        UpdateNickValue();
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, UIStyle _Style, bool _CanEdit, int? _MaxLength)
    {
        base.Create(_Rect);

        m_Player = _Profile;
        m_Nick = ( m_Player != null ? m_Player.Nick : string.Empty );

        // Editing needs a non-null player that is the local account and _CanEdit set; otherwise
        // the read-only text is built even when _CanEdit is true.
        if (m_Player != null && m_Player.IsAccount && _CanEdit == true)
        {
            UITextField nickField = UITextField.Create(this, "nick", RectInLCS, m_Nick, string.Empty, _Style, AppConfig.NICK_MAX_LENGTH, false, UIKeyboardType.Text,false);
            nickField.OnCommitChanges += delegate (string _Text)
            {
                // Committing the unchanged name sends nothing.
                if (_Text != m_Player.Nick)
                {
                    if (Utility.CheckNick(_Text))
                    {
                        // The previous name is kept so the error callback can restore both the
                        // player and the cached text.
                        string baseNick = m_Player.Nick;
                        m_Player.Nick = _Text;
                        m_Nick = _Text;
                        UIProcessing.Instantiate(Language.Get("GENERAL_UPDATE_NICK"));
                        // Callbacks are success, error and a third one; each closes the processing
                        // overlay, and only the error callback reverts the name.
                        GameClient.instance.Send(new Network.Packets.SetNick( _Text, delegate (string _Nick)
                        {
                            UIProcessing.DestroyInstance();
                        }, delegate (string _Message)
                        {
                            UIProcessing.DestroyInstance();
                            m_Player.Nick = baseNick;
                            m_Nick = baseNick;
                            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("LOGIN_ERROR_BAD_NICK"), true, UIDialog.BehaviourType.HideIfHidden);
                            StatisticManager.LogErrorMessage("LOGIN_ERROR_BAD_NICK");
                        }, delegate ()
                        {
                            UIProcessing.DestroyInstance();
                        }));
                    }
                    else
                    {
                        // A name that fails Utility.CheckNick is reset in the field to the current
                        // name, and no packet is sent.
                        nickField.Text = m_Player.Nick;
                    }
                }
            };

            m_Label = nickField;
        }
        else
        {
            int maxLength;
            if (_MaxLength.HasValue)
            {
                // A requested limit above AppConfig.NICK_MAX_LENGTH is clamped down to it, so
                // callers can only shorten the limit.
                maxLength = Mathf.Min(_MaxLength.Value, AppConfig.NICK_MAX_LENGTH);
            }
            else
            {
                maxLength = AppConfig.NICK_MAX_LENGTH;
            }

            m_Label = UIText.Create(this, "nick", RectInLCS, m_Nick, _Style, false,maxLength);
        }
    }

    public void BeginEditing()
    {
        if (m_Label is UITextField)
        {
            (m_Label as UITextField).BeginEditing();
        }
    }

    private void UpdateNickValue()
    {
        if (m_Label.IsNotNULL() && m_Player != null)
        {
            // The local account is read from Account.instance.Info, so edits made elsewhere to the
            // account nick still reach this label.
            if ((m_Player.IsAccount == true ? Account.instance.Info.Nick : m_Player.Nick) != m_Nick)
            {
                m_Nick = (m_Player.IsAccount == true ? Account.instance.Info.Nick : m_Player.Nick);
                if (m_Label is UIText)
                {
                    (m_Label as UIText).Text = m_Nick;
                }
                else if (m_Label is UITextField)
                {
                    (m_Label as UITextField).Text = m_Nick;
                }
            }
        }
    }
}
