/*
 * Builds a fixed 740 by 400 dialog that shows a captured texture beside a column of share buttons.
 * The buttons are social upload, email attachment and gallery save, stacked top to bottom. The
 * social button appears only when the social manager can publish screenshots. Each action writes
 * the texture to a PNG file or hands it to the publisher, and may call the close callback supplied
 * at creation. The dialog owns the texture and destroys it in DoDestroy.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Promises;
using UnityEngine;

public class UIScreenshot : UINode
{
	/// <summary>
	/// Gap kept on every side between the inner frame and the fitted image.
	/// </summary>
	private static float SCREENSHOT_PADDING = 20;
	/// <summary>
	/// Vertical gap between button slots and around the top and bottom of the column.
	/// </summary>
	private static float BUTTON_MARGIN = 10;

	private Texture2D m_Screenshot;
	private Action m_Action;

	public static UIScreenshot Create(UINode _Group, string _ID, Rect _Rect, Texture2D _Screenshot, Action _Close)
	{
		var instance = UITools.CreateObject<UIScreenshot>(_Group, _ID);
		instance.Create(_Rect, _Screenshot, _Close);
		return instance;
	}

	/// <summary>
	/// PushToEMail and PushToAlbum both return true unconditionally, so as shown this is always
	/// true.
	/// </summary>
	public static bool IsSupport
	{
		get
		{
			return PushToEMail || PushToAlbum || PushToSocial;
		}
	}

	#region Private stuff

	private static bool PushToEMail
	{
		get
		{
			return true;
		}
	}

	private static bool PushToAlbum
	{
		get
		{
			return true;
		}
	}

	private static bool PushToSocial
	{
		get
		{
			// True only when the social manager instance implements IScreenshotPublisher.
			var screenshotPublisher = SocialManager.Instance as IScreenshotPublisher;
			return screenshotPublisher != null;
		}
	}

	private void Create(Rect _Rect, Texture2D _Screenshot, Action _Action)
	{
		base.Create(_Rect);
		// Overrides the rect just set by base.Create, so every layout number below comes from 740
		// by 400, whatever size was passed in.
		RectInLCS = new Rect(0, 0, 740, 400);
		m_Screenshot = _Screenshot;
		m_Action = _Action;

		float y = RectInLCS.y;
		var style = UIRender.GetStyle("dialog_title");
		string title = Language.Get("SCREENSHOT_DIALOG_TITLE");
		float height = style.CalcHeight(title, RectInLCS.width - style.Padding.horizontal, false) + style.Padding.vertical;
		UIText.Create(this, "title", new Rect(RectInLCS.x, y, RectInLCS.width, height), title, style, false);
		y += height;

		// The frame is 20 in from the left and 420 wide (740 - 320), leaving the right-hand 300
		// for the button column.
		Rect screenshotFrame = new Rect(RectInLCS.x + 20, y, RectInLCS.width - 320, 280);

		UIUtils.CreateInnerFrame(this, screenshotFrame);

		// Готовим картинку
		float texHeight = m_Screenshot.height;
		float texWidth = m_Screenshot.width;
		float maxTexHeight = screenshotFrame.height - SCREENSHOT_PADDING * 2;
		float maxTexWidth = screenshotFrame.width - SCREENSHOT_PADDING * 2;
		// Fit to width first, then shrink to height if needed. The usable area is 380 by 240 (420
		// and 280 minus 2 × 20). For a 1920x1080 shot the height becomes 1080 × 380/1920 = 213.75,
		// which fits. For 1080x1920 the height would be 675.6, so the width drops to 380 ×
		// 240/675.6 = 135 and the height to 240.
		texHeight *= maxTexWidth / texWidth;
		texWidth = maxTexWidth;
		if (texHeight > maxTexHeight)
		{
			texWidth *= maxTexHeight / texHeight;
			texHeight = maxTexHeight;
		}
		// Centres the fitted image inside the padded area; the spare width or height is split
		// evenly on both sides.
		Rect imgRect = new Rect(screenshotFrame.x + (maxTexWidth - texWidth) * 0.5f + SCREENSHOT_PADDING,
								screenshotFrame.y + (maxTexHeight - texHeight) * 0.5f + SCREENSHOT_PADDING,
								texWidth,
								texHeight);
		
		UITextureImage.Create(this, "screenshot", imgRect, m_Screenshot, UIScaleMode.StretchToFill);

		// Кнопки
		float buttonHeight = (screenshotFrame.height - BUTTON_MARGIN * 4.0f) / 3.0f;
		UIStyle buttonStyle = UIRender.GetStyle("dialog_button_neutral");
		// The first slot runs from 20 right of the frame (x 460) to 20 short of the dialog edge (x
		// 720), which makes it 260 wide.
		Rect btnRect = Rect.MinMaxRect(screenshotFrame.xMax + 20, screenshotFrame.yMin + BUTTON_MARGIN, RectInLCS.xMax - 20, screenshotFrame.yMin + BUTTON_MARGIN + buttonHeight);

		var screenshotPublisher = SocialManager.Instance as IScreenshotPublisher;
		if (screenshotPublisher != null)
		{
			// Each button is inset 15 on both sides, 13 at the top and 18 at the bottom of its
			// slot, so an 80-high slot gives a 49-high button.
			UIButton.Create(this, "social_publisher", new Rect(btnRect.x + 15, btnRect.y + 13, btnRect.width - 30, btnRect.height - 31), true, false, false, screenshotPublisher.UploadScreenshotLabel, buttonStyle, () =>
			{
				UIProcessing.Instantiate(Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO"));

				// The processing overlay stays up until the promise settles. Success closes it and
				// calls the close callback; failure goes to CreateErrorMessage, which also closes
				// it.
				Promise<string> promise = screenshotPublisher.UploadScreenshot(m_Screenshot);
				promise.OnResolved(() =>
				{
					UIProcessing.DestroyInstance();
					if (m_Action != null)
						m_Action.Invoke();
				});
				promise.OnFail(CreateErrorMessage);						
			});
			// The cursor advances only when a button was created, so the remaining buttons move up
			// without leaving an empty slot.
			btnRect.y += BUTTON_MARGIN + buttonHeight;
		}
		
		if (PushToEMail)
		{
			string caption = Utility.StringFormat(Language.Get("SCREENSHOT_DIALOG_MAIL_TEXT"), AppConfig.DOWNLOAD_APP_LINK, AppConfig.LOCALIZED_TITLE_NAME);

			UIButton.Create(this, "email", new Rect(btnRect.x + 15, btnRect.y + 13, btnRect.width - 30, btnRect.height - 31), true, false, false, Language.Get("SCREENSHOT_DIALOG_EMAIL_BUTTON_TEXT"), buttonStyle, () =>
			{

				// The PNG goes to the temporary cache path and is attached to the composer. The
				// close callback runs right after the composer is opened, without waiting for the
				// mail to be sent.
				EtceteraAndroid.showEmailComposer(string.Empty, Language.Get("SCREENSHOT_DIALOG_PERFECT_SCREENSHOT"), caption, false, SaveScreenshotToFile(true));
				
				if (m_Action != null)
					m_Action.Invoke();
			});
			btnRect.y += BUTTON_MARGIN + buttonHeight;
		}

		if (PushToAlbum)
		{
			UIButton.Create(this, "album", new Rect(btnRect.x + 15, btnRect.y + 13, btnRect.width - 30, btnRect.height - 31), true, false, false, Language.Get("SCREENSHOT_DIALOG_ADD_TO_ALBUM_BUTTON_TEXT"), buttonStyle, () =>
			{
				// The callback receives the permissions that were not granted; a null or empty
				// array means both were granted.
				AndroidPermissionManager.Instance.RequestPermissions(new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" },
				_Ungranted =>
				{
						if (_Ungranted == null || _Ungranted.Length < 1)
						{
							// The file is written to the persistent data path before being handed
							// to the gallery. A success shows a dialog, calls the close callback
							// and returns early.
							if (EtceteraAndroid.saveImageToGallery(SaveScreenshotToFile(false), "screenshot"))
							{
								UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_SUCCESS_TITLE"),
								string.Empty, true, UIDialog.BehaviourType.HideIfHidden);

								if (m_Action != null)
									m_Action.Invoke();
								return;							
							}
						} 

						// Reached both when a permission is refused and when the gallery save
						// returns false.
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_TITLE"),
						Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden, false);
				
						StatisticManager.LogErrorMessage("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_MESSAGE");
					});
					
			});
		}



	}

	#endregion

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// Destroys the texture passed to Create, so callers must not use it after this dialog is
		// gone.
		Destroy(m_Screenshot);
	}

	string SaveScreenshotToFile(bool _SaveToCache)
	{		
		byte[] rawTexture = m_Screenshot.EncodeToPNG();
		// Every call writes a new file named with a fresh GUID; nothing in this class deletes
		// these files.
		string path = string.Concat(_SaveToCache ? Application.temporaryCachePath : Application.persistentDataPath, "/", Guid.NewGuid().ToString(), ".png");
		File.WriteAllBytes(path, rawTexture);
		return path;
	}

	/// <summary>
	/// Failure handler for the social upload promise: removes the overlay, shows a localized error
	/// naming the social network, and logs the raw error text.
	/// </summary>
	void CreateErrorMessage(string _Error)
	{
			UIProcessing.DestroyInstance();

			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("SCREENSHOT_DIALOG_SOCIAL_LOGIN_ERROR_TITLE"),
			Utility.StringFormat(Language.Get("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK"), SocialManager.Instance.SocialName),
			true, UIDialog.BehaviourType.HideIfHidden, false);

			StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK");
			Print.LogError(string.Format("Error logging in to the facebook: {0}", _Error));
	}

	#region Photo album event handlers

	/// <summary>
	/// Success path for a photo-album save: removes the processing overlay, shows the title and
	/// message, then calls the close callback.
	/// </summary>
	void EtceteraManager_saveImageToPhotoAlbumSucceededEventHandler()
	{
		UIProcessing.DestroyInstance();

		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_SUCCESS_TITLE"),
		Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_SUCCESS_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden);

		if (m_Action != null)
			m_Action.Invoke();
	}

	/// <summary>
	/// Failure path for a photo-album save: removes the overlay, shows the error dialog, and logs
	/// the reason passed in.
	/// </summary>
	void EtceteraManager_saveImageToPhotoAlbumFailedEventHandler(string value)
	{
		UIProcessing.DestroyInstance();

		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_TITLE"),
		Language.Get("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden, false);
		
		StatisticManager.LogErrorMessage("SCREENSHOT_DIALOG_SAVING_PHOTO_ERROR_MESSAGE");
		
		Print.Log(string.Format("Error saving the photo to the album: {0}", value));
	}

	#endregion

}
