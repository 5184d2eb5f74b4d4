/*
 * Renders one support question as a toggleable row with a checkbox, a localized label and a
 * background, and builds its expandable content the first time the row is opened. The item's
 * SupportQuestionType decides which parts the content has: a description, a send button, and a
 * multiline text field with up to three screenshot attachments. Opening and closing go through
 * UpdateState, which sets m_OpenState to 1 or 0 and calls UpdateRects. Every layout rect is a
 * property computed from the current children, so UpdateRects must run after each change to text
 * size, attachments or open state. Sending hands the question key, the typed text and the
 * attachment map to the owner's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class UISupportCheckItem : UINode 
{	
	/// <summary>
	/// Cap on attachments; at this count the attach row is hidden and AttachScreenshot and
	/// AddAttach refuse more.
	/// </summary>
	private const int MAX_IMAGES = 3;	
	private const float ITEM_OFFSET = 5f;
	private const float BUTTON_WIDTH = 175f;
	private const float INPUT_NODE_MARGIN = 50f;
	private const float STANDARD_MARGIN = 48f;

	private SupportItem m_SupportItem;
	private UIToggle m_Toggle;
	private UIText m_Label;
	private UIImage m_Background;

	private UINode m_ContentNode;
	private UINode m_CommentNode;
	private UINode m_InputBack;
	private UIMultilineTextField m_TextField;
	private UIButton m_SendButton;

	private UINode m_AttachButtonBack;
	private UINode m_AttachLabel;
	private UIText m_AttachCountLabel;
	private UINode m_AttachButton;
	
	private System.Action<UISupportCheckItem> m_OnSelected;
	private System.Action<string, string, Dictionary<string, string>> m_SendAction;
	private System.Action<Rect> m_KeyboardRectChanged;

	/// <summary>
	/// Maps each attachment's file name without extension to its full path; the same key is the
	/// Title of the matching UISupportAttach node.
	/// </summary>
	private Dictionary<string, string> m_Attaches = new Dictionary<string, string>();
	/// <summary>
	/// Holds one node per attachment in the order added, so the node at index i sits in row i of
	/// AttachNodeRect.
	/// </summary>
	private List<UISupportAttach> m_AttachNodes = new List<UISupportAttach>(MAX_IMAGES);

	//open animation state
	private float m_OpenState = 0f;
	
	#region API
		#region Create item
			public static UISupportCheckItem Create(UINode _Parent, string _ID, Rect _Rect, SupportItem _Item, bool _Selected,
				 System.Action<UISupportCheckItem> _OnSelected, System.Action<string, string, Dictionary<string, string>> _SendAction, 
				 System.Action<Rect> _KeyboardRectChanged)
			{
				UISupportCheckItem result = UITools.CreateObject<UISupportCheckItem>(_Parent, _ID);
				result.Create(_Rect, _Item, _Selected, _OnSelected, _SendAction, _KeyboardRectChanged);

				return result;
			}
			
			public void Create(Rect _Rect, SupportItem _Item, bool _Selected, System.Action<UISupportCheckItem> _OnSelected, 
				System.Action<string, string, Dictionary<string, string>> _SendAction, System.Action<Rect> _KeyboardRectChanged)
			{
				m_OnSelected = _OnSelected;
				m_SupportItem = _Item;
				m_SendAction = _SendAction;
				m_KeyboardRectChanged = _KeyboardRectChanged;

				base.Create(_Rect);

				UIStyle labelStyle = UIRender.GetStyle("support_item_label");
				// The label is measured against the row width minus 45, the column left for the
				// checkbox, so a long question wraps to a taller label.
				Vector2 labelSize = labelStyle.CalcScreenSize(Language.Get(Question), RectInLCS.width - 45f, true);
				m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("support_question_back"));				

				m_Toggle = UIToggle.Create(this, "toggle", RectInLCS, _Selected, string.Empty, true, UIRender.GetStyle("support_checkbox"), 
				                           	StateChanged);
				m_Label = UIText.Create(this, "text", new Rect(RectInLCS.x + 45f, RectInLCS.y, labelSize.x, labelSize.y), Language.Get(Question), labelStyle);
				// Set only after the label exists, because BackgroundRect reads the label's
				// bottom; with no content yet, the background is as tall as the label.
				m_Background.Rect = BackgroundRect;

				// Only a pre-selected row builds its content now; any other row waits for its
				// first toggle-on.
				if (_Selected)
				{
					UpdateState(_Selected);
				}

				//apply bounds for clickable background:
				ApplyBoundChildRectToSelf();
			}

			public void Clear()
			{
				// The text field exists only once content has been built for a WithDescription
				// item.
				if (m_TextField.IsNotNULL())
				{
					m_TextField.Text = string.Empty;
				}

				m_Attaches.Clear();

				foreach (UINode n in m_AttachNodes)
				{
					n.Remove(-1f);
				}
				m_AttachNodes.Clear();
				// Re-lays out so the attach row goes back to index 0 and the counter shows 0/3.
				UpdateRects();
			}
		#endregion

		#region Properties
			public string Question
			{
				get
				{
					return m_SupportItem.NameKey;
				}
			}

			public bool Toggled
			{
				get
				{
					return m_Toggle.Toggled;
				}
				set
				{
					// An unchanged value returns early and skips a relayout; setting this from
					// code does not call m_OnSelected, unlike a user toggle that goes through
					// StateChanged.
					if (value == m_Toggle.Toggled)
					{
						return;
					}
					
					m_Toggle.Toggled = value;
					UpdateState(value);
				}
			}
			
			public SupportQuestionType Type 
			{
				get
				{
					return m_SupportItem.QuestionType;
				}
			}

			public System.Action<UISupportCheckItem> OnSelected 
			{
				get
				{
					return m_OnSelected;
				}
			}
			
			public UIMultilineTextField TextField
			{
				get 
				{
					return m_TextField;
				}
			}
		#endregion
	#endregion
	
	#region Private and protected
		#region Helpers
			private bool HasDescription()
			{
				return m_SupportItem.QuestionType == SupportQuestionType.Empty ||
					   m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
			}
			
			private bool HasSendButton()
			{
				return m_SupportItem.QuestionType == SupportQuestionType.SendbuttonOnly ||
					   m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
			}

			private Rect SendButtonRect
			{
				get
				{
					// The x keeps the button at the right edge: for width 600 it is 600 - 175 - 5
					// + 6 = 426. The y is 2 when the button fits inline beside the label, 5 below
					// the input background when that is active, and 0 otherwise.
					return new Rect(RectInLCS.width - BUTTON_WIDTH - ITEM_OFFSET + 6f, InlineButton ? 2f : (m_InputBack.IsNotNULL() && m_InputBack.gameObject.activeSelf) ? ITEM_OFFSET + m_InputBack.Rect.yMax : 0f,
						BUTTON_WIDTH, 46f);
				}
			}

			private bool HasInputField()
			{
				return m_SupportItem.QuestionType == SupportQuestionType.WithDescription;
			}
		#endregion
		
		#region Layout
			private Rect InputMaxRect
			{
				get
				{
					return new Rect(InputBackgroundStartRect.x + ITEM_OFFSET, InputBackgroundStartRect.y + ITEM_OFFSET, InputBackgroundStartRect.width - 2 * ITEM_OFFSET,
									InputBackgroundStartRect.height);
				}
			}

			private Rect InputBackgroundStartRect
			{
				get
				{
					// Starts under the description when there is one; the 500 height only bounds
					// the text field through InputMaxRect.
					return new Rect(ITEM_OFFSET, m_CommentNode.IsNotNULL() ? m_CommentNode.Rect.yMax : 0f, RectInLCS.width - 2 * ITEM_OFFSET, 500f);
				}
			}

			private float TextHeight
			{
				get 
				{
					return m_TextField.IsNotNULL() && m_TextField.gameObject.activeSelf ? m_TextField.RectInLCS.height : 0f;
				}
			}
			
			private Rect InputBackgroundRect
			{
				get
				{
					// Height is 10 of padding plus the text plus one 53-unit row per attachment,
					// with one more row for the attach button unless the cap is reached. With text
					// 100 and one attachment this is 10 + 100 + 53×2 = 216; with three attachments
					// it is 10 + 100 + 159 = 269.
					return new Rect(InputBackgroundStartRect.x, InputBackgroundStartRect.y, InputBackgroundStartRect.width,
							2 * ITEM_OFFSET + TextHeight + (STANDARD_MARGIN + ITEM_OFFSET) * (m_Attaches.Count == MAX_IMAGES ? m_Attaches.Count : m_Attaches.Count + 1));
				}
			}

			private Rect AttachButtonRect
			{
				get
				{
					return AttachNodeRect(m_Attaches.Count);
				}
			}

			private Rect AttachLabelRect
			{
				get
				{
					return new Rect(INPUT_NODE_MARGIN, AttachButtonRect.y, AttachButtonRect.width - 100f, AttachButtonRect.height);
				}
			}

			private Rect AttachLabelCountRect
			{
				get
				{
					// A 50-wide slot at the right end of the attach row holds the n/3 counter.
					return new Rect(AttachButtonRect.width - INPUT_NODE_MARGIN, AttachButtonRect.y, INPUT_NODE_MARGIN, AttachButtonRect.height);
				}
			}

			private Rect ContentRect
			{
				get
				{
					// The content height reaches the bottom of its last part: the send button if
					// there is one, otherwise the description.
					float tempHeight = m_SendButton.IsNotNULL() ? m_SendButton.Rect.yMax : m_CommentNode.IsNotNULL() ? m_CommentNode.Rect.yMax : 0f;
					// Multiplying by m_OpenState gives height 0 when closed. An inline send button
					// sits beside the label rather than under it, so the content then starts at y
					// 0.
					return new Rect(RectInLCS.x, InlineButton ? 0f : m_Label.Rect.yMax, RectInLCS.width, tempHeight * m_OpenState);
				}
			}

			private Rect BackgroundRect
			{
				get
				{
					return new Rect(RectInLCS.x, RectInLCS.y, RectInLCS.width, Mathf.Max(ContentRect.yMax, m_Label.Rect.yMax));
				}
			}

			private bool InlineButton
			{
				get
				{
					// Only a send-button-only item can go inline, and only if the label's right
					// edge plus the 175 button width fits in the row; e.g. a label ending at 400
					// in a 600-wide row fits.
					return Type == SupportQuestionType.SendbuttonOnly && m_Label.Rect.xMax + BUTTON_WIDTH <= RectInLCS.width;
				}
			}
		#endregion

		#region Opening/closing
			/// <summary>
			/// The description is created first because SendButtonRect and InputBackgroundStartRect
			/// read its bottom. The send button is created before the input back, so unless it is
			/// inline its first y is 0; the UpdateRects call in UpdateState then moves it below the
			/// input area.
			/// </summary>
			private void CreateContent()
			{
				//this creates on first opening
				m_ContentNode = UINode.Create(this, "content_node", new Rect(RectInLCS.x, m_Label.Rect.yMax, RectInLCS.width, 0), false);

				if (HasDescription())
				{
					UIStyle descriptionStyle = UIRender.GetStyle("support_item_description");
					string descriptionString = Language.Get(m_SupportItem.DescriptionKey, true, string.Empty);
					// The width passed in excludes the style's horizontal padding, so the measured
					// height matches how the text wraps.
					float descriptionHeight = descriptionStyle.CalcScreenHeight(descriptionString, RectInLCS.width - descriptionStyle.Padding.horizontal, true);
					m_CommentNode = UIText.Create(m_ContentNode, "desc", new Rect(0f, 0f, RectInLCS.width, descriptionHeight), descriptionString,
						descriptionStyle);
				}

				if (HasSendButton())
				{
					m_SendButton = UIButton.Create(m_ContentNode, "send_button", SendButtonRect, Language.Get("POKER_SUPPORT_SEND"),
						UIRender.GetStyle("support_send_button"), SendData);
				}

				if (HasInputField())
				{
					m_InputBack = UIImage.Create(m_ContentNode, "input_back", InputBackgroundStartRect, UIRender.GetStyle("support_textbox_back"));
					m_TextField = UIMultilineTextField.Instantiate(m_ContentNode, "text_field", InputMaxRect, string.Empty, Language.Get("POKER_SUPPORT_DESCRIBE"), 
						UIRender.GetStyle("support_textbox"), 200, true, UIKeyboardType.Message, true);
					// When the text grows or shrinks, the layout runs again so the attach rows,
					// send button and background follow it.
					m_TextField.OnChangeSize += UpdateRects;
					// Forwards each keyboard rect change to the owner's callback.
					m_TextField.KeyboardRectChanged += (Rect r) => m_KeyboardRectChanged(r);


					m_AttachButtonBack = UIImage.Create(m_ContentNode, "attach_button_back", AttachButtonRect, UIRender.GetStyle("support_attach_back"));

					m_AttachLabel = UIText.Create(m_ContentNode, "label_attach", AttachLabelRect, Language.Get("POKER_SUPPORT_ATTACH"),
						UIRender.GetStyle("support_item_label"));

					// Shows 0/3 at creation, since content is built before any attachment can be
					// added.
					m_AttachCountLabel = UIText.Create(m_ContentNode, "label_attach_count", AttachLabelCountRect, m_Attaches.Count + "/" + MAX_IMAGES,
						UIRender.GetStyle("support_item_label"));

					m_AttachButton = UIButton.Create(m_ContentNode, "attach_button", AttachButtonRect, string.Empty, UIRender.GetStyle("support_attach_img"),
						AttachScreenshot);
				}
			}

			private void UpdateRects()
			{
				// Nothing is laid out until the content exists; a row that was never opened keeps
				// the background set in Create.
				if (m_ContentNode.IsNULL())
				{
					return;
				}

				if (m_InputBack.IsNotNULL())
				{
					m_InputBack.Rect = InputBackgroundRect;
				}

				if (m_AttachButtonBack.IsNotNULL())
				{
					m_AttachButtonBack.Rect = AttachButtonRect;
				}

				if (m_AttachLabel.IsNotNULL())
				{
					m_AttachLabel.Rect = AttachLabelRect;
				}

				if (m_AttachButton.IsNotNULL())
				{
					m_AttachButton.Rect = AttachButtonRect;
				}

				if (m_SendButton.IsNotNULL())
				{
					m_SendButton.Rect = SendButtonRect;
				}

				if (m_AttachCountLabel.IsNotNULL())
				{
					m_AttachCountLabel.Rect = AttachLabelCountRect;
				}
				
				// These come after the child rects because BackgroundRect reads ContentRect, which
				// reads the send button's bottom.
				m_Background.Rect = BackgroundRect;
				m_ContentNode.Rect = ContentRect;
				m_ContentNode.SetAlpha(m_OpenState);

				for (int i = 0; i < m_AttachNodes.Count; i++) 
				{
					if (m_AttachNodes[i].IsNotNULL())
					{
						// Re-places every remaining attachment after a deletion, so the rows close
						// up the gap.
						m_AttachNodes[i].Rect = AttachNodeRect(i);
					}
				}
				
				if (m_AttachLabel.IsNotNULL())
				{
					m_AttachCountLabel.Text = m_Attaches.Count + "/" + MAX_IMAGES;
				}

				// At three attachments the attach background, both labels and the button are
				// hidden, which matches the row InputBackgroundRect leaves out at the cap.
				bool addElementsActive = m_Attaches.Count != MAX_IMAGES;
				if (m_AttachButtonBack.IsNotNULL())
				{
					m_AttachButtonBack.gameObject.SetActive(addElementsActive);
				}
				
				if (m_AttachLabel.IsNotNULL())
				{
					m_AttachLabel.gameObject.SetActive(addElementsActive);
				}
				
				if (m_AttachCountLabel.IsNotNULL())
				{
					m_AttachCountLabel.gameObject.SetActive(addElementsActive);
				}

				if (m_AttachButton.IsNotNULL())
				{
					m_AttachButton.gameObject.SetActive(addElementsActive);
				}

				//apply bounds for clickable background:
				ApplyBoundChildRectToSelf();
			}
		#endregion

		#region Event handlers
			/// <summary>
			/// Called by the toggle on a user click: lays out for the new state, then passes this
			/// item to m_OnSelected.
			/// </summary>
			private void StateChanged(bool _State)
			{
				//just update both states
				UpdateState(_State);

				if (m_OnSelected != null)
				{
					m_OnSelected(this);
				}
			}
			
			private void UpdateState(bool _State)
			{
				// Content is created once, on the first open; a later close keeps it and only
				// collapses it.
				if (_State && m_ContentNode.IsNULL())
				{
					CreateContent();
				}

				m_OpenState = _State ? 1f : 0f;
				UpdateRects();
			}

			private void SendData()
			{
				if (m_SendAction != null)
				{
					// The attachment map itself is passed, not a copy; the text is empty for types
					// without an input field.
					m_SendAction(m_SupportItem.NameKey, m_TextField.IsNotNULL() ? m_TextField.Text : string.Empty, m_Attaches);
				}
			}

			private Rect AttachNodeRect(int _Index)
			{
				// Row i starts below the text at start y + text height + 5 + i×53 + 5. With start
				// 80 and text 100, row 0 is at y 190 and row 2 at 296.
				return new Rect(InputMaxRect.x, InputBackgroundStartRect.y + TextHeight + ITEM_OFFSET + _Index * (STANDARD_MARGIN + ITEM_OFFSET) + ITEM_OFFSET,
					InputMaxRect.width, STANDARD_MARGIN);
			}

			private void AttachScreenshot()
			{
				// At the cap, no picker is opened.
				if (m_Attaches.Count == MAX_IMAGES)
				{
					return;
				}
				
				// The picker reports the chosen path back through AddAttach.
				Utility.ChooseScreenshotToAttach(AddAttach, this);
			}

			private void DeleteAllScreenshots()
			{
				m_Attaches.Clear();
				// Removes every node, then prunes the list entries IsNULL now reports, before
				// re-laying out.
				m_AttachNodes.ForEach(n => n.Remove(-1f));
				m_AttachNodes.RemoveAll(n => n.IsNULL());
				
				UpdateRects();
			}
			
			private void DeleteScreenshot(string _Name)
			{
				if (m_Attaches.ContainsKey(_Name))
				{
					m_Attaches.Remove(_Name);
					// Every node whose Title equals the key is removed; the prune that follows
					// keeps list positions in step with AttachNodeRect rows.
					m_AttachNodes.Where(n => n.Title == _Name).ToList().ForEach(n => n.Remove(-1f));
					m_AttachNodes.RemoveAll(n => n.IsNULL());
				
					UpdateRects();
				}
				else
				{
					Print.LogError("I don't have image " + _Name + " and can't remove it");
				}
			}

			private void OnCantAddScreenshot()
			{
				UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"), true);
			}

			private void AddAttach(string _Path)
			{
				// An image that cannot be loaded shows an error dialog and is not recorded.
				if (!HWUtils.IsImageCanBeLoaded(_Path))
				{
					OnCantAddScreenshot();
					return;
				}

				if (m_Attaches.Count < MAX_IMAGES)
				{
					// Two files with the same base name share a key, and Dictionary.Add throws for
					// the second one.
					m_Attaches.Add(Path.GetFileNameWithoutExtension(_Path), _Path);
					// The new node's row index is the node count before adding, so it lands right
					// after the last attachment, where the attach button stood.
					m_AttachNodes.Add(UISupportAttach.Create(m_ContentNode, "attach", AttachNodeRect(m_AttachNodes.Count), 
						Path.GetFileNameWithoutExtension(_Path), DeleteScreenshot));
					UpdateRects();
				}
				else
				{
					Print.LogError("I already have " + MAX_IMAGES + " images!");
				}
			}
		#endregion
	#endregion
}
