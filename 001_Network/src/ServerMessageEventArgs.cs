/*
 * Shows a plain server message and deletes it on the server as soon as it is viewed. Popup style
 * opens a 700 by 100 modal dialog with a window frame, a text page and a single OK button. Other
 * styles render the same title and message as an inline text page with no buttons.
 */
using System;
using System.Xml.Serialization;

public class ServerMessageEventArgs : ServerEventArgs
{
		public ServerMessageEventArgs ()
		{
		}

		public ServerMessageEventArgs (bool _Offline, string _Title, string _Message, bool _Warning)
				: base (_Offline)
		{
				this.Message = _Message;
				Title = _Title;
				Warning = _Warning;
		}


		public string Title { get; set; }

		public string Message { get; set; }

		public bool Warning { get; set; }

		/// <summary>
		/// NotLoggable category, which EventManager receives when the delete completes.
		/// </summary>
		[XmlIgnore]
		public override ServerEventType Type {
				get {
						return ServerEventType.NotLoggable;
				}
		}


		public override UINode CreateView (UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
		{
				DeleteEvent (null);

				if (_Style == UIContentStyle.Popup) {

						UIDialogModal dialog = null;
						// Shared by the OK button and the window frame; it reads dialog when
						// invoked, after Instantiate has assigned it.
						Action close = () => {
								if (dialog.IsNotNULL ()) {
										dialog.Remove (false);
								}
						};
						return dialog = UIDialogModal.Instantiate (UIDialogModal.DEFAULT_ID, 
                                          Account.instance.DialogHolder, new UISize(700, 100), (_DialogRect) => {
								return UIWindowFrame.Create (null, "window", _DialogRect, (_Frame, _FrameRect) => {
										UITextPage page = UITextPage.Create (_Frame, "content", _FrameRect, _Style, Title, Message, new UIContentButton [] {
												new UIContentButton () {
														Text = Language.Get ("GENERAL_OK")
												}}, close);
										return page.Rect;
								}, close);
						}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.Nothing, null, 3);
				}

				return UITextPage.Create (_Group, "content", _Rect, _Style, Title, Message, null, null);
		}
}
