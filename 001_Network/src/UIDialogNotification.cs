/*
 * Builds a modal notification dialog: a pivot node holds a window frame whose content is a
 * UIDialogNotificationContent, and the pivot then plays a fade-and-scale entrance. Both content
 * buttons run their caller's action, if there is one, and then call a shared close delegate, which
 * the window frame also receives. close captures the dialog variable, which stays null until
 * UIDialogModal.Instantiate returns, so it checks IsNotNULL before removing.
 */
using UnityEngine;
using System.Collections;
using System;
using Holdem.Sound;

public class UIDialogNotification
{
	public static string ID
	{
		get
		{
			return "UIDialogNotification";
		}
	}

	public static UIDialogModal Instantiate(string _Title, string _Subtitle, string _Value, bool _YellowValue, string _Text,
	                                        UIDialogNotificationContent.BannerColor _BannerColor, UIStyle _IconStyle, string _ActionButtonText, Action _Action,
	                                        UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null,
	                                        string _SecondButtonText = "", Action _SecondAction = null, Action _Return = null, Func<bool> _CanAutoHideResolver = null)
	{
		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};

		UINode pivot = null;

		dialog = UIDialogModal.Instantiate(UIDialogGeneralTransaction.ID, Account.instance.DialogHolder, new UISize(756, 560),
											(Rect _DialogRect) => {
			// The pivot's x is half the dialog width, e.g. 378 for the 756-wide dialog.
			pivot = UINode.Create(null, "dialog_pivot", new Rect(_DialogRect.width * 0.5f, 0, _DialogRect.width, _DialogRect.height));
			UIWindowFrame.Create(pivot, "Window_NotificationDialog", pivot.RectInLCS, (UINode _Frame, Rect _FrameRect) => {
				UIDialogNotificationContent content = UIDialogNotificationContent.Create(_Frame, _FrameRect, _Title, _Subtitle, _Value, _YellowValue, _Text,
									_BannerColor, _IconStyle, _ActionButtonText, delegate() {
					if (_Action != null) {
						_Action();
					}

					close();
				}, _SecondButtonText, delegate() {
					if (_SecondAction != null) {
						_SecondAction();
					}

					close();
				}, _Return);

				return content.Rect;
			}, close);

			// Matches the 0.1 start alpha of the fade in AnimateShow, so the node stays faint
			// during the coroutine's initial 0.1 s wait.
			pivot.Alpha = 0.1f;
			pivot.StartCoroutine(AnimateShow(pivot));

			return pivot;
		}, true, null, UIPriority.Dialog, _ShowAction, _BehaviourType, _CanAutoHideResolver);

		return dialog;
	}

	/// <summary>
	/// After 0.1 s, fades alpha from 0.1 to 1 over 0.3 s. In parallel it scales from 0.1 to 1.05
	/// over about 0.107 s (0.32 / 3), then settles from 1.05 back to 1 with an elastic ease over
	/// 0.3 s.
	/// </summary>
	private static IEnumerator AnimateShow(UINode _Node)
	{
		yield return new WaitForSeconds(0.1f);

		_Node.StartCoroutine(Coroutines.ColorLerp(_Node, new Color(1, 1, 1, 0.1f), new Color(1, 1, 1, 1), 0.3f));
		// The fade is started without being awaited, so only the scale step sets when the next
		// step begins.
		yield return _Node.StartCoroutine(Coroutines.ScaleLerp(_Node.transform, new Vector3(0.1f, 0.1f, 0.1f), new Vector3(1.05f, 1.05f, 1.05f), 0.32f / 3));

		// The dialog can be removed during the first scale step; this stops before the elastic
		// step would run on a node that no longer exists.
		if (_Node.IsNULL())
			yield break;

		yield return _Node.StartCoroutine(Coroutines.ScaleEaseOutElastic(_Node.transform, new Vector3(1.05f, 1.05f, 1.05f), new Vector3(1, 1, 1), 0.3f));
	}
}
