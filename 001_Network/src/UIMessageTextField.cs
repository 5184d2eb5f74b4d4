/*
 * Builds a message composer: a bubble background, a text field, a send button and, on the left,
 * either a picture-attach button or speech-input controls. Its height grows up from the bottom of
 * MaxArea to fit the text. FitRectAndBuildStyle sets RectInLCS, and UpdateTextField then moves
 * every child to the rects derived from it. Update runs each frame to sync the speech display, the
 * button tints and focus, and calls CheckExtraButtons to create or remove the left-side controls.
 * The keyboard confirm and the send button both reach SendMessageHandler, except that an attached
 * screenshot is uploaded by a coroutine as a form POST.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class UIMessageTextField : UINode
{
    private Rect m_MaxArea;

    private Action<string> m_Send;

    private Action<bool> m_OnEndChanges;

    private UINode m_Background;

    private UITextField m_TextField;

    private UIButton m_SendButton;

    private UILabel m_SendButtonImg;

    private UILabel m_SpeechState;

    private UIImage m_SpeechIcon;

    private UIMessageProgress m_SpeechProgress;

    private UIButton m_SpeechButton;

    private Recognizer m_Recognizer;

    private UIButton m_AddPictureButton;

    private UISupportAttach m_AttachNode;

    private string m_AttachFilename;

    private bool m_Dark;

    private bool m_AddExtraButton;

    private bool m_ContinueEditingAfterSend;

    private int m_SendButtonWidth;

    private string m_SendButtonStyleName;

    /// <summary>
    /// Update compares this with OutOfFocusAndIsTopFocusController() and flips it only when they
    /// differ. Starting at true means a node that begins out of focus does not call StopEditing on
    /// its first frame.
    /// </summary>
    private bool m_PrevOutOfFocus = true;

    public event Action<string> OnRevertChangesEvent;

    /// <summary>
    /// Subscriptions go straight to the inner text field. While m_TextField is null, add and remove
    /// do nothing, so handlers attached before Create has run are dropped.
    /// </summary>
    public event UITextField.KeyboardRectChangedHandler KeyboardRectChanged
    {
        add
        {
            if (ExtensionUINode.IsNotNULL(m_TextField))
            {
                m_TextField.KeyboardRectChanged += value;
            }
        }
        remove
        {
            if (ExtensionUINode.IsNotNULL(m_TextField))
            {
                m_TextField.KeyboardRectChanged -= value;
            }
        }
    }

    /// <summary>
    /// m_Send later receives Text unchanged, but only when it is non-empty after trimming.
    /// </summary>
    public static UIMessageTextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName, Action<string> _Send, Action _OnBeginChanges = null, Action<bool> _OnEndChanges = null, bool _Dark = false, bool _AddPictureButton = false, bool _ContinueEditingAfterSend = false)
    {
        UIMessageTextField uIMessageTextField = UITools.CreateObject<UIMessageTextField>(_Group, _ID);
        uIMessageTextField.Create(_Rect, _Text, _SendButtonWidth, _SendButtonStyleName, _Send, _OnBeginChanges, _OnEndChanges, _Dark, _AddPictureButton, _ContinueEditingAfterSend);
        return uIMessageTextField;
    }

    public bool IsEditing
    {
        get
        {
            return (!ExtensionUINode.IsNULL(m_TextField)) ? m_TextField.IsEditing : false;
        }
    }

    private int TopMargin
    {
        get
        {
            // A non-HD screen always uses 16 whatever m_Dark is. HD uses 10 in light mode and 2 in
            // dark mode.
            return (!AppConfig.IS_HD) ? 16 : ((!m_Dark) ? 10 : 2);
        }
    }

    private int BottomMargin
    {
        get
        {
            return (!AppConfig.IS_HD) ? 24 : ((!m_Dark) ? 18 : 2);
        }
    }

    private UIStyle SpeechStateStyle
    {
        get
        {
            return (!m_Dark) ? UIRender.GetStyle("messages_recstate") : UIRender.GetStyle("messages_recstate_dark");
        }
    }

    private int RightMargin
    {
        get
        {
            return (!m_Dark) ? 42 : 5;
        }
    }

    private int LeftMargin
    {
        get
        {
            return (!m_Dark) ? 19 : 5;
        }
    }

    private int TextHeight
    {
        get
        {
            // For example, a 100-high rect on non-HD gives 100 - (16 + 24) = 60.
            return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin);
        }
    }

    public bool HasFocus
    {
        get
        {
            return (!ExtensionUINode.IsNULL(m_TextField)) ? m_TextField.IsEditing : false;
        }
    }

    private float SendButtonOverHeight
    {
        get
        {
            return 15f;
        }
    }

    private Rect SendButtonRectZone
    {
        get
        {
            // This is SendButtonRect widened 5 to the left and extended SendButtonOverHeight above
            // and below, so the tap zone is larger than the drawn button. With width 80 and
            // TextHeight 60 the zone is 85 by 91, while the image is 80 by 61.
            return new Rect(RectInLCS.xMax - (float)m_SendButtonWidth - (float)RightMargin - 5f, RectInLCS.y + (float)TopMargin - SendButtonOverHeight, (float)(m_SendButtonWidth + 5), (float)TextHeight + 1f + 2f * SendButtonOverHeight);
        }
    }

    private Rect SendButtonRect
    {
        get
        {
            return new Rect(RectInLCS.xMax - (float)m_SendButtonWidth - (float)RightMargin, RectInLCS.y + (float)TopMargin, (float)m_SendButtonWidth, (float)(TextHeight + 1));
        }
    }

    public bool HasExtraButton
    {
        get
        {
            return m_AddExtraButton;
        }
        set
        {
            m_AddExtraButton = value;
            CheckExtraButtons();
        }
    }

    public Rect MaxArea
    {
        get
        {
            return m_MaxArea;
        }
        set
        {
            m_MaxArea = value;
            if (!ExtensionUINode.IsNULL(m_TextField))
            {
                UpdateTextField(m_TextField.Text);
            }
        }
    }

    private Rect TextFieldRect
    {
        get
        {
            // The text area is the whole bar minus MsgAreaPadding, so it leaves room for the left
            // icon and the send button.
            return MsgAreaPadding.Remove(RectInLCS);
        }
    }

    private Rect SpeechIconRect
    {
        get
        {
            // The icon is square at the left and top margins. Its side is the smaller of the
            // sprite width and TextHeight, so it shrinks on a short bar instead of overflowing.
            return new Rect((float)LeftMargin + RectInLCS.xMin, (float)TopMargin + RectInLCS.yMin, Mathf.Min((float)SpeechIconSize, TextHeight), Mathf.Min((float)SpeechIconSize, TextHeight));
        }
    }

    private UIStyle SpeechStyle
    {
        get
        {
            string text = "messages_mic";
            // The mic and text-field styles add "_dark" only on HD, while the bubble and
            // send-button styles add it on every screen. An HD dark composer resolves
            // "messages_mic_dark_hd".
            if (AppConfig.IS_HD && m_Dark)
            {
                text += "_dark";
            }
            if (AppConfig.IS_HD)
            {
                text += "_hd";
            }
            return UIRender.GetStyle(text);
        }
    }

    private UIStyle BubbleStyle
    {
        get
        {
            string text = "messages_newmsg_bubble";
            if (m_Dark)
            {
                text += "_dark";
            }
            if (AppConfig.IS_HD)
            {
                text += "_hd";
            }
            return UIRender.GetStyle(text);
        }
    }

    private UIStyle TextFieldStyle
    {
        get
        {
            string text = "messages_newmsg_textfield";
            if (AppConfig.IS_HD && m_Dark)
            {
                text += "_dark";
            }
            if (AppConfig.IS_HD)
            {
                text += "_hd";
            }
            return UIRender.GetStyle(text);
        }
    }

    private UIStyle SendButtonBgStyle
    {
        get
        {
            string text = m_SendButtonStyleName;
            if (m_Dark)
            {
                text += "_dark";
            }
            if (AppConfig.IS_HD)
            {
                text += "_hd";
            }
            return UIRender.GetStyle(text);
        }
    }

    private int SpeechIconSize
    {
        get
        {
            return Mathf.RoundToInt(SpeechStyle.SpriteSize.width);
        }
    }

    public string Text
    {
        get
        {
            // This returns an empty string instead of null when there is no field, so Update and
            // the send paths can call Trim on it directly.
            return (!ExtensionUINode.IsNotNULL(m_TextField)) ? string.Empty : m_TextField.Text;
        }
        set
        {
            if (!ExtensionUINode.IsNULL(m_TextField))
            {
                m_TextField.Text = value;
            }
        }
    }

    private RectOffset MsgAreaPadding
    {
        get
        {
            // The left padding clears the icon slot (its right edge plus 5) whenever speech or the
            // extra button is enabled, and is otherwise just LeftMargin. For example, in light
            // mode with a send width of 80, the right padding is 42 + 80 + 5 = 127.
            return new RectOffset((!Account.instance.EnableSpeechKit && !m_AddExtraButton) ? LeftMargin : (Mathf.RoundToInt(SpeechIconRect.xMax) + 5), RightMargin + m_SendButtonWidth + ((!m_Dark) ? 5 : 0), TopMargin, BottomMargin);
        }
    }

    public void Create(Rect _Rect, string _Text, int _SendButtonWidth, string _SendButtonStyleName, Action<string> _Send, Action _OnBeginChanges, Action<bool> _OnEndChanges, bool _Dark, bool _AddPictureButton, bool _ContinueEditingAfterSend)
    {
        Create(_Rect);
        BecomeFocusController();
        // Shifts the touch area by SendButtonOverHeight vertically, matching how far
        // SendButtonRectZone overhangs the node above and below.
        TouchOffset = new RectOffs(0f, 0f, 0f - SendButtonOverHeight, SendButtonOverHeight);
        // These fields must be set before FitRectAndBuildStyle and the style properties run,
        // because margins, MsgAreaPadding and the style names all read them.
        m_Dark = _Dark;
        m_OnEndChanges = _OnEndChanges;
        m_ContinueEditingAfterSend = _ContinueEditingAfterSend;
        m_SendButtonWidth = _SendButtonWidth;
        m_SendButtonStyleName = _SendButtonStyleName;
        m_AddExtraButton = _AddPictureButton;
        // The creation rect becomes the maximum area, so the bar can only grow inside it, anchored
        // at its bottom.
        m_MaxArea = RectInLCS;
        m_Send = _Send;
        // This sizes RectInLCS to the initial text before any child is created, so the children
        // start from the fitted rects.
        UIStyle style = FitRectAndBuildStyle(_Text);
        m_Background = UIImage.Create(this, "background", RectInLCS, BubbleStyle);
        m_TextField = UITextField.Create(this, "message_field", TextFieldRect, _Text, string.Empty, style, 250, _Commit: true, UIKeyboardType.Message);
        m_TextField.EnableAttribute(UIAttributeClipping.ID);
        // Every commit lays the bar out again, so it grows or shrinks with the number of lines.
        m_TextField.OnCommitChanges += UpdateTextField;
        if (_OnBeginChanges != null)
        {
            m_TextField.BeginChanges = (Action)Delegate.Combine(m_TextField.BeginChanges, _OnBeginChanges);
        }
        // A keyboard confirm sends through SendMessage, which passes _SendButton false; that later
        // decides whether editing resumes.
        m_TextField.ConfirmChanges = (Action)Delegate.Combine(m_TextField.ConfirmChanges, new Action(SendMessage));
        m_TextField.OnRevertChanges += OnTextFieldRevertChanges;
        // Two nodes share the "send_button" ID. This unstyled button catches taps over the larger
        // zone, and the label below draws the visible button. The label ignores events so taps
        // reach the button.
        m_SendButton = UIButton.Create(this, "send_button", SendButtonRectZone, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), UIStyle.none, SendMessageButtonAction);
        m_SendButtonImg = UILabel.Create(this, "send_button", SendButtonRect, Language.Get("MESSAGES_SEND_MESSAGE_BUTTON"), SendButtonBgStyle);
        m_SendButtonImg.IgnoreEvents = true;
        // This must come after m_TextField exists, because CheckExtraButtons reads its Rect and
        // Text.
        CheckExtraButtons();
    }

    public void BeginEditing()
    {
        if (!ExtensionUINode.IsNULL(m_TextField))
        {
            m_TextField.BeginEditing();
        }
    }

    /// <summary>
    /// This is the callback for Utility.ChooseScreenshotToAttach. An empty path is ignored, and a
    /// file that cannot be loaded shows the error dialog. Otherwise the picture button and the text
    /// field are faded to alpha 0, and a UISupportAttach showing the file name without extension
    /// covers the text area. Removing that node runs DeleteScreenshotAttach. The full path is kept
    /// for SendScreenshotCor.
    /// </summary>
    private void AddScreenshotAttach(string _Path)
    {
        if (string.IsNullOrEmpty(_Path))
        {
            return;
        }
        if (!HWUtils.IsImageCanBeLoaded(_Path))
        {
            OnCantLoadImage();
            return;
        }
        m_AddPictureButton.SetAlpha(0f);
        m_TextField.SetAlpha(0f);
        m_AttachNode = UISupportAttach.Create(this, "attached_screenshot", TextFieldRect, Path.GetFileNameWithoutExtension(_Path), delegate
        {
            DeleteScreenshotAttach();
        });
        m_AttachFilename = _Path;
    }

    /// <summary>
    /// Removes the attachment overlay and brings back the controls that AddScreenshotAttach faded
    /// out.
    /// </summary>
    private void DeleteScreenshotAttach()
    {
        m_AttachNode.Remove();
        m_AddPictureButton.SetAlpha(1f);
        m_TextField.SetAlpha(1f);
    }

    public void ChangeCheckFocus(bool _Check)
    {
        // Passing true makes the field check focus again; the flag is stored inverted.
        m_TextField.DontCheckFocus = !_Check;
    }

    private void Update()
    {
        if (!ExtensionUINode.IsNULL(m_SpeechIcon))
        {
            // The icon shows its pressed state only while the recognizer is recording.
            m_SpeechIcon.State = ((m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording) ? UIStyleStateType.Press : UIStyleStateType.Normal);
        }
        if (!ExtensionUINode.IsNULL(m_SpeechProgress))
        {
            if (m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording)
            {
                m_SpeechProgress.gameObject.SetActive(true);
                // RecTime - Time.time is the remaining recording time, so progress fills as time
                // runs out. For example, MaxTime 10 with 7 s left gives 1 - 0.7 = 0.3.
                m_SpeechProgress.Progress = Mathf.Clamp01(1f - Mathf.Max(0f, m_Recognizer.RecTime - UnityEngine.Time.time) / m_Recognizer.MaxTime);
            }
            else
            {
                m_SpeechProgress.gameObject.SetActive(false);
            }
        }
        if (!ExtensionUINode.IsNULL(m_SendButtonImg))
        {
            // The caption reads Cancel whenever a recognizer exists, because
            // SendMessageButtonAction then discards the recognizer instead of sending.
            m_SendButtonImg.Text = ((!(m_Recognizer != null)) ? Language.Get("MESSAGES_SEND_MESSAGE_BUTTON") : Language.Get("GENERAL_CANCEL"));
            // The button is fully opaque when it has something to act on: non-blank text, an
            // attachment or a recognizer. Otherwise it is drawn at 30% alpha.
            if (Text.Trim() != string.Empty || !ExtensionUINode.IsNULL(m_AttachNode) || m_Recognizer != null)
            {
                m_SendButtonImg.Color = Color.white;
            }
            else
            {
                m_SendButtonImg.Color = new Color(1f, 1f, 1f, 0.3f);
            }
        }
        if (!ExtensionUINode.IsNULL(m_AddPictureButton))
        {
            // The picture button dims once any text is typed, because its click handler acts only
            // when Text is empty.
            m_AddPictureButton.Color = ((!(Text != string.Empty)) ? Color.white : new Color(1f, 1f, 1f, 0.3f));
        }
        if (!ExtensionUINode.IsNULL(m_SpeechState) && !ExtensionUINode.IsNULL(m_TextField))
        {
            // While a recognizer exists, the state label replaces the field's text and cursor.
            // Once it is gone, both are shown again.
            if (m_Recognizer == null)
            {
                m_SpeechState.gameObject.SetActive(false);
                m_TextField.VisibilityOfTextAndCursor = true;
            }
            else
            {
                m_SpeechState.gameObject.SetActive(true);
                m_TextField.VisibilityOfTextAndCursor = false;
                string text = string.Empty;
                if (m_Recognizer.Status == Recognizer.State.Procissing)
                {
                    text = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
                }
                else if (m_Recognizer.Status == Recognizer.State.Recording)
                {
                    // Shows the remaining seconds as a countdown; for example, 7.4 s left reads
                    // "00:07" followed by the talking caption.
                    text = $"00:{Mathf.Max(0f, m_Recognizer.RecTime - UnityEngine.Time.time).ToString("00")} {Language.Get("MESSAGES_TALKING_PROCESSING")}";
                }
                m_SpeechState.Text = text;
            }
        }
        CheckExtraButtons();
        // This detects edges: the cached flag flips only on a change, so StopEditing runs once at
        // the moment the node falls out of focus, not on every frame.
        if (m_PrevOutOfFocus != OutOfFocusAndIsTopFocusController())
        {
            m_PrevOutOfFocus = !m_PrevOutOfFocus;
            if (m_PrevOutOfFocus)
            {
                StopEditing();
            }
        }
    }

    public void StopEditing()
    {
        // m_OnEndChanges(false) fires only if the field really was editing.
        if (m_TextField.IsEditing)
        {
            m_TextField.StopEditing();
            if (m_OnEndChanges != null)
            {
                m_OnEndChanges(false);
            }
        }
        // The keyboard is hidden only when this node is the top focus controller and the keyboard
        // belongs to the field's ControlFocusID or has no owner.
        if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(ControlFocusID))
        {
            UIKeyboard.Instance.Hide();
        }
    }

    /// <summary>
    /// This runs every frame from Update; nodes are built or removed only on a state change, and
    /// childrenChanged asks for a relayout only then.
    /// </summary>
    private void CheckExtraButtons()
    {
        // The picture button and the speech controls exclude each other. The extra-button flag
        // takes priority, and speech also needs Account.instance.EnableSpeechKit.
        bool showPictureButton = m_AddExtraButton;
        bool showSpeech = !m_AddExtraButton && Account.instance.EnableSpeechKit;
        bool childrenChanged = false;
        if (showPictureButton && ExtensionUINode.IsNULL(m_AddPictureButton))
        {
            // A tap does nothing while text is present. Otherwise it drops any current attachment
            // before opening the picker, so at most one attachment is shown.
            m_AddPictureButton = UIButton.Create(this, "addscreenshot_button", SpeechIconRect, string.Empty, UIRender.GetStyle("messages_attach_button"), delegate
            {
                if (string.IsNullOrEmpty(Text))
                {
                    if (!ExtensionUINode.IsNULL(m_AttachNode))
                    {
                        DeleteScreenshotAttach();
                    }
                    Utility.ChooseScreenshotToAttach(AddScreenshotAttach, this);
                }
            });
            childrenChanged = true;
        }
        else if (!showPictureButton)
        {
            if (!ExtensionUINode.IsNULL(m_AddPictureButton))
            {
                m_AddPictureButton.Remove();
            }
            if (!ExtensionUINode.IsNULL(m_AttachNode))
            {
                DeleteScreenshotAttach();
            }
            childrenChanged = true;
        }
        if (showSpeech)
        {
            if (ExtensionUINode.IsNULL(m_SpeechIcon))
            {
                m_SpeechIcon = UIImage.Create(this, "speech_icon", SpeechIconRect, UIStyleStateType.Normal, SpeechStyle);
                childrenChanged = true;
            }
            if (ExtensionUINode.IsNULL(m_SpeechProgress))
            {
                m_SpeechProgress = UIMessageProgress.Create(this, "speech_progress", SpeechIconRect, UIStyleStateType.Normal, _IsFrame: false, UIRender.GetStyle("messages_progress"));
                m_SpeechProgress.gameObject.SetActive(false);
                m_SpeechProgress.Color = Utility.CreateColor(21, 120, 251);
                childrenChanged = true;
            }
            if (ExtensionUINode.IsNULL(m_SpeechState))
            {
                // The state label starts at the field's current rect; UpdateTextField keeps it
                // aligned afterwards.
                m_SpeechState = UILabel.Create(this, "speech_state", m_TextField.Rect, string.Empty, SpeechStateStyle);
                m_SpeechState.gameObject.SetActive(false);
                childrenChanged = true;
            }
            if (ExtensionUINode.IsNULL(m_SpeechButton))
            {
                // A tap with no recognizer starts one, and each non-empty result is appended to
                // Text. A tap while recording stops it. Any other status, such as processing, is
                // ignored.
                m_SpeechButton = UIButton.Create(this, "speech_button", SpeechIconRect, string.Empty, UIStyle.none, delegate
                {
                    if (m_Recognizer == null)
                    {
                        m_Recognizer = SpeechManager.instance.Begin(delegate(string _Result)
                        {
                            if (!string.IsNullOrEmpty(_Result))
                            {
                                Text += _Result;
                            }
                        });
                    }
                    else if (m_Recognizer.Status == Recognizer.State.Recording)
                    {
                        m_Recognizer.Stop();
                    }
                });
                childrenChanged = true;
            }
            if ((bool)UIKeyboard.Instance)
            {
                // The speech button ignores taps while the text field owns an open keyboard that
                // offers its own recognition.
                bool fieldOwnsKeyboard = !UIKeyboard.Instance.Done && UIKeyboard.Instance.NodeIsLasOwner(m_TextField.ControlFocusID);
                m_SpeechButton.IgnoreEvents = fieldOwnsKeyboard && UIKeyboard.Instance.IsRecognitionAvailable;
            }
        }
        else
        {
            if (!ExtensionUINode.IsNULL(m_SpeechIcon))
            {
                m_SpeechIcon.Remove();
                childrenChanged = true;
            }
            if (!ExtensionUINode.IsNULL(m_SpeechState))
            {
                m_SpeechState.Remove();
                // The field is reactivated and its text and cursor are made visible again, because
                // the removed state label may have hidden them.
                if (!ExtensionUINode.IsNULL(m_TextField))
                {
                    m_TextField.gameObject.SetActive(true);
                    m_TextField.VisibilityOfTextAndCursor = true;
                }
                childrenChanged = true;
            }
            if (!ExtensionUINode.IsNULL(m_SpeechButton))
            {
                m_SpeechButton.Remove();
                childrenChanged = true;
            }
            if (m_Recognizer != null)
            {
                m_Recognizer.Remove();
                childrenChanged = true;
            }
        }
        if (childrenChanged)
        {
            // The left-side children just changed, so everything is laid out again from the
            // current text.
            UpdateTextField(m_TextField.Text);
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (m_Recognizer != null)
        {
            // Removes any active recognizer so it stops when the node is destroyed.
            m_Recognizer.Remove();
        }
        m_Recognizer = null;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        // Unlike StopEditing, this checks keyboard ownership against the node's UniqueID.
        if (IsTopFocusController() && UIKeyboard.Instance.NodeIsOwnerOrKbOrphan(UniqueID))
        {
            UIKeyboard.Instance.Hide();
        }
    }

    private void UpdateTextField(string _Text)
    {
        // Measures with the unfitted TextFieldStyle and resets RectInLCS. Each child below is then
        // given the rect derived from that, and any child not yet created or already removed is
        // skipped.
        FitRectAndBuildStyle(_Text, _buildStyle: false);
        if (!ExtensionUINode.IsNULL(m_Background))
        {
            m_Background.Rect = RectInLCS;
        }
        if (!ExtensionUINode.IsNULL(m_TextField))
        {
            m_TextField.Rect = TextFieldRect;
        }
        if (!ExtensionUINode.IsNULL(m_AttachNode))
        {
            m_AttachNode.Rect = TextFieldRect;
        }
        if (!ExtensionUINode.IsNULL(m_SpeechState))
        {
            m_SpeechState.Rect = TextFieldRect;
        }
        if (!ExtensionUINode.IsNULL(m_SendButton))
        {
            m_SendButton.Rect = SendButtonRectZone;
        }
        if (!ExtensionUINode.IsNULL(m_SendButtonImg))
        {
            m_SendButtonImg.Rect = SendButtonRect;
        }
        if (!ExtensionUINode.IsNULL(m_SpeechIcon))
        {
            m_SpeechIcon.Rect = SpeechIconRect;
        }
        if (!ExtensionUINode.IsNULL(m_SpeechProgress))
        {
            m_SpeechProgress.Rect = SpeechIconRect;
        }
        if (!ExtensionUINode.IsNULL(m_SpeechButton))
        {
            m_SpeechButton.Rect = SpeechIconRect;
        }
        if (!ExtensionUINode.IsNULL(m_AddPictureButton))
        {
            m_AddPictureButton.Rect = SpeechIconRect;
        }
    }

    /// <summary>
    /// The bar is anchored to the bottom of m_MaxArea and spans its full width. The text height is
    /// clamped between one line (the height of "X") and the space left after padding. For example,
    /// with MaxArea height 300 and a combined vertical padding of 50, the cap is 250; text
    /// measuring 70 gives a 120-high rect whose top is yMax - 120. With _buildStyle false, the base
    /// style is returned instead of asking GetFitStyle.
    /// </summary>
    private UIStyle FitRectAndBuildStyle(string _Text, bool _buildStyle = true)
    {
        float width = m_MaxArea.width;
        float height = m_MaxArea.height;
        RectOffset padding = TextFieldStyle.Padding;
        float areaWidth = width - (float)MsgAreaPadding.horizontal;
        float textWidth = areaWidth - (float)padding.horizontal;
        float verticalPadding = (float)(MsgAreaPadding.vertical + padding.vertical);
        float maxTextHeight = height - verticalPadding;
        UIStyle result = (!_buildStyle) ? TextFieldStyle : TextFieldStyle.GetFitStyle(_Text, textWidth, maxTextHeight);
        float lineHeight = result.CalcSize("X", textWidth, true).y;
        Vector2 textSize = result.CalcSize(_Text, textWidth, true);
        float textHeight = Mathf.Clamp(textSize.y, lineHeight, maxTextHeight);
        float totalHeight = textHeight + verticalPadding;
        RectInLCS = new Rect(m_MaxArea.xMin, m_MaxArea.yMax - totalHeight, m_MaxArea.width, totalHeight);
        return result;
    }

    private void OnTextFieldRevertChanges(string _Text)
    {
        // Listeners see the reverted text before editing stops and the keyboard may hide.
        if (OnRevertChangesEvent != null)
        {
            OnRevertChangesEvent(_Text);
        }
        StopEditing();
    }

    private void SendMessageButtonAction()
    {
        // Checks run in priority order: an attachment is uploaded first, otherwise an active
        // recognizer is cancelled, and otherwise non-blank text is sent.
        if (!ExtensionUINode.IsNULL(m_AttachNode))
        {
            SendScreenshot();
        }
        else if (m_Recognizer != null)
        {
            m_Recognizer.Remove();
            m_Recognizer = null;
        }
        else if (!string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Text.Trim()))
        {
            SendMessageHandler(_SendButton: true);
        }
    }

    private void SendMessage()
    {
        SendMessageHandler(_SendButton: false);
    }

    private void SendMessageHandler(bool _SendButton)
    {
        // This is read before StopEditing can change IsEditing. A keyboard confirm always counts
        // as resuming, while the button counts only if the field was editing.
        bool resumeEditing = IsEditing || !_SendButton;
        if (!m_ContinueEditingAfterSend)
        {
            StopEditing();
        }
        // Blank or whitespace-only text is not passed on, yet the clear below still empties the
        // field.
        if (m_Send != null && !string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(Text.Trim()))
        {
            m_Send(Text);
        }
        // This fires even when nothing was sent, and it follows any m_OnEndChanges(false) from
        // StopEditing.
        if (m_OnEndChanges != null)
        {
            m_OnEndChanges(true);
        }
        Text = string.Empty;
        if (m_ContinueEditingAfterSend && resumeEditing)
        {
            m_TextField.BeginEditing();
        }
    }

    private void OnCantLoadImage()
    {
        UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"), _ShowButton: true, UIDialog.BehaviourType.HideIfHidden);
        StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
    }

    private void SendScreenshot()
    {
        // Stopping by name first keeps at most one upload coroutine running for this node.
        StopCoroutine("SendScreenshotCor");
        StartCoroutine("SendScreenshotCor");
    }

    private IEnumerator SendScreenshotCor()
    {
        UIProcessing.Instantiate();
        // Shows the processing overlay, then waits at least one frame and keeps waiting frame by
        // frame until the game client reports a connection.
        do
        {
            yield return new WaitForEndOfFrame();
        }
        while (!GameClient.instance.IsConnected);
        // The form goes to the support form endpoint on AppConfig.SUPPORT_DOMAIN_NAME, with the
        // auth token, account, app, device and language fields.
        string path = $"http://{AppConfig.SUPPORT_DOMAIN_NAME}/client/form";
        WWWForm form = new WWWForm();
        form.AddField("token", Account.instance.AuthToken);
        form.AddField("account_id", Account.instance.ID.ToString());
        form.AddField("project", HWUtils.getBundleDisplayName());
        form.AddField("app_version", HWUtils.getBundleVersion());
        form.AddField("os_version", WWW.EscapeURL(HWUtils.getOSVersion()));
        form.AddField("device_model", SystemInfo.deviceModel);
        form.AddField("language", Language.Current);
        form.AddField("bundle_id", HWUtils.getBundleIdentifier());
        // The node may have been destroyed during the wait; in that case the upload is abandoned.
        if (ExtensionUINode.IsNULL(this))
        {
            yield break;
        }
        // If the image cannot be loaded, the overlay is closed and the same error dialog is shown
        // as for an unloadable pick.
        byte[] bytes = Utility.LoadImageFromFile(m_AttachFilename, 1048576);
        if (bytes != null)
        {
            form.AddBinaryData("screenshot", bytes, m_AttachFilename, "image/jpeg");
        }
        else
        {
            UIProcessing.DestroyInstance();
            OnCantLoadImage();
            yield break;
        }
        form.AddField("comment", Language.Get("SUPPORT_SCREENSHOT_ATTACHED"));
        // The callback does not inspect the response. It closes the overlay and removes the
        // attachment if the node still exists.
        HttpManager.POST("attach screenshot", path, form, delegate (WWW www)
        {
            UIProcessing.DestroyInstance();
            if (!ExtensionUINode.IsNULL(this))
            {
                DeleteScreenshotAttach();
            }
        });
    }
}
