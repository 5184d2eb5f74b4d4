/*
 * Captures the screen into a texture, optionally plays a flash-and-shrink animation, and can
 * upload the image over HTTP. TakeScreenshot only records the request; Update starts the
 * ScreenshotTaking coroutine once the timeout has passed and no capture is running.
 * ScreenshotTaking renders every camera tagged "ScreenCamera" into a temporary render texture,
 * copies the cropped area into a Texture2D and hands it to the completion callback. If the memory
 * check fails, it retries at half the resolution. m_ScreenshotInProgress stays set until the
 * callback has run, which is after AnimateScreenshot finishes when a button position was given.
 * UploadScreenshot wraps the upload coroutine in a promise whose value is the URL parsed from the
 * server reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using AltLinq;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/ScreenshotManager")]
public class ScreenshotManager: UINode {
	public static ScreenshotManager instance;
	
	private static int MIN_SCREENSHOT_SIZE = 100;

	/// <summary>
	/// Pending-capture settings written by TakeScreenshot and read by ScreenshotTaking; a new
	/// request overwrites them, including the completion callback.
	/// </summary>
	private bool m_RequestScreenshot = false;
	private Action<Texture2D> m_CompeteDelegate;
	private bool m_ScreenshotInProgress = false;
	/// <summary>
	/// Vector2.zero means no animation: the callback gets the texture right after the capture.
	/// </summary>
	private Vector2 m_ButtonPosition = Vector2.zero;
	private float m_TimeOut;
	/// <summary>
	/// Divisor applied to the screen size to get the render texture size; ScreenshotTaking doubles
	/// it on each memory retry.
	/// </summary>
	private float m_Scaledown = 2;
	private bool m_ShowWaterMark;
	private Rect m_CroppingRect;

	private static int MAX_SCREENSHOT_SIZE_WIDTH = 1024;
	private static int MAX_SCREENSHOT_SIZE_HEIGHT = 768;
	private bool m_ShowError;

	protected override void DoAwake()
	{
		instance = this;
		base.DoAwake();
	}

	protected override void DoDestroy ()
	{
		base.DoDestroy ();
		instance = null;
	}

	public void Init()
	{
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Screenshot);
		IgnoreEvents = true;
	}

	public void TakeScreenshot(Action<Texture2D> _Complete, bool _Mark = false, bool _ShowError = true)
	{
		TakeScreenshot(_Complete, Vector2.zero, _Mark, 0f, _ShowError);
	}

	/// <summary>
	/// The crop area defaults to the whole UI viewport.
	/// </summary>
	public void TakeScreenshot(Action<Texture2D> _Complete, Vector2 _PositionToHide, bool _Mark = false, float _Timeout = 0, bool _ShowError = true)
	{
		TakeScreenshot(_Complete, _PositionToHide, UICamera.viewPort, _Mark, _Timeout, _ShowError);
	}
	
	public void TakeScreenshot(Action<Texture2D> _Complete, Vector2 _PositionToHide, Rect _CroppingRect, bool _Mark = false, float _Timeout = 0, bool _ShowError = true)
	{
		m_ButtonPosition = _PositionToHide;
		m_RequestScreenshot = true;
		m_CompeteDelegate = _Complete;
		m_CroppingRect = _CroppingRect;
		// The scale divisor comes from the crop size in pixels, so large crops are captured at
		// reduced resolution.
		m_Scaledown = GetDefaultScaledown(m_CroppingRect.width * UICamera.pixelSize, m_CroppingRect.height * UICamera.pixelSize);
		// The capture waits until the level time reaches this value; a timeout of 0 allows it on
		// the next Update.
		m_TimeOut = Time.timeSinceLevelLoad + _Timeout;
		m_ShowWaterMark = _Mark;
		m_ShowError = _ShowError;
	}

	public Promises.Promise<string> UploadScreenshot(Texture2D _Screenshot)
	{
		Promises.Deferred<string> uploadScreenshot = new Promises.Deferred<string>();

		StartCoroutine(UploadScreenshotToServer(_Screenshot, (string _Response) => { 
			string url = null;
			try
			{
				Print.LogError("Screenshot response " + _Response);
				// Takes the text between the first quote after "url" and the next quote; e.g.
				// url="abc" gives abc. On a missing marker or an exception, url stays null and the
				// promise fails.
				int index = _Response.IndexOf("url");
				index = _Response.IndexOf("\"", index);
				index++;
				int indexEnd = _Response.IndexOf("\"", index);
				url = _Response.Substring(index, indexEnd - index);
			}
			catch(Exception e)
			{
				Print.LogError("Error upload screenshot: " + e.Message);
			}
			if(string.IsNullOrEmpty(url))
			{
				uploadScreenshot.Fail();
			}
			else
			{
				uploadScreenshot.Success(url);
			}
		}, uploadScreenshot.Fail));

		return uploadScreenshot;
	}

	void Update()
	{
		if (m_RequestScreenshot && !m_ScreenshotInProgress && Time.timeSinceLevelLoad >= m_TimeOut)
		{
			m_RequestScreenshot = false;
			StatisticManager.LogTakeScreenshot();
			StartCoroutine(ScreenshotTaking());
		}
	}

	/// <summary>
	/// Keeps the longer side within 1024 and the shorter within 768, whatever the orientation. For
	/// 2048x1536: 2048/1024 = 2 and 1536/2 = 768, so the result is 2. For 1920x1600: 1920/1024 =
	/// 1.875, but 1600/1.875 ≈ 853 &gt; 768, so the result is 1600/768 ≈ 2.08. Sizes within the
	/// limits give 1.
	/// </summary>
	float GetDefaultScaledown(float _width, float _height)
	{
		if(_height > _width)
		{
			float tmp = _height;
			_height = _width;
			_width = tmp;
		}
		float result = 1;
		if(_width > MAX_SCREENSHOT_SIZE_WIDTH)
		{
			result = _width / MAX_SCREENSHOT_SIZE_WIDTH;
			if(_height / result > MAX_SCREENSHOT_SIZE_HEIGHT)
			{
				result = _height / MAX_SCREENSHOT_SIZE_HEIGHT;
			}
		}
		return result;
	}

	UINode MakeWaterMark()
	{
		// The label height is a twelfth of the crop height, capped at 60, and the strip sits along
		// the bottom edge of the crop.
		float fontSize = Mathf.Min(60, m_CroppingRect.height / 12);
		Rect markRoot = new Rect(m_CroppingRect.x, m_CroppingRect.yMax - fontSize, m_CroppingRect.width, fontSize);
		UINode node = UINode.Create(this, "mark_root", markRoot);
		Rect local = new Rect(0, 0, markRoot.width, markRoot.height);
		UIImage.Create(node, "mark_label_bg", local, UIRender.GetStyle("screenshot_mark_bg"));
		UIText.Create(node, "mark_label_left", local, AppConfig.LOCALIZED_TITLE_NAME, UIRender.GetStyle("screenshot_mark_left"), false);
		UIText.Create(node, "mark_label_right", local, RemoteConfig.ScreenshotUrl, UIRender.GetStyle("screenshot_mark_right"), false);
		return node;
	}
	
	IEnumerator ScreenshotTaking()
	{
		yield return new WaitForEndOfFrame();

		// The watermark is created before the manual camera renders, so it appears in the capture
		// and is removed afterwards.
		UINode Mark = m_ShowWaterMark ? MakeWaterMark() : null;
		m_ScreenshotInProgress = true;

		Resources.UnloadUnusedAssets();
		GC.Collect();

		int textureWidth;
		int textureHeight;

		int textureSize;
		do
		{
			textureWidth = Mathf.RoundToInt(UICamera.GetScreenWidth()   / m_Scaledown);
			textureHeight = Mathf.RoundToInt(UICamera.GetScreenHeight()  / m_Scaledown);

			// Maps the crop rect from UI units to texture pixels and flips the vertical axis. For
			// example, with a 1024x768 UI and texture, a crop at y 0 with height 100 gives a pixel
			// y of 768 - 0 - 100 = 668.
			Rect scaledRect = new Rect(
			    Mathf.RoundToInt(m_CroppingRect.x / UICamera.width * textureWidth), 
			    Mathf.RoundToInt((UICamera.height - m_CroppingRect.y - m_CroppingRect.height) / UICamera.height * textureHeight), 
			    Mathf.RoundToInt(m_CroppingRect.width / UICamera.width * textureWidth), 
			    Mathf.RoundToInt(m_CroppingRect.height / UICamera.height * textureHeight)
				);	     

			textureSize = Utility.CalculateTexture2DSizeBytes(
					(int)scaledRect.width,
					(int)scaledRect.height,
					false,
					TextureFormat.RGB24,
					1);
			textureSize += Utility.CalculateRenderTextureSizeBytes(textureWidth, textureHeight, RenderTextureFormat.ARGB32, 24);
			// The estimate covers the RGB24 result and the ARGB32 render texture with a 24-bit
			// depth buffer, plus a 10% margin.
			textureSize += Mathf.FloorToInt(textureSize * 0.1f);

			if(GameManager.CheckMemoryAvailable(textureSize, string.Empty, string.Empty, false))
			{
				Texture2D screenshot = new Texture2D((int)scaledRect.width, (int)scaledRect.height, TextureFormat.RGB24, false);
				RenderTexture screenshotRenderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);
				Camera[] cams = Camera.allCameras.Where(cam => cam.tag == "ScreenCamera").ToArray();

				Print.Log("Taking screenshot using cameras: " + string.Join(", ", new List<Camera>(cams).Select(c => c.gameObject.name).ToArray()) + " size: " + textureWidth + "x" + textureHeight + "  expexted textureSize " + textureSize);

				// Sorting by ascending depth renders the cameras in their usual back-to-front
				// order into the shared target.
				Array.Sort(cams, (Camera cam1, Camera cam2) => {
					if(cam1.depth < cam2.depth)
						return -1;
					else if(cam1.depth > cam2.depth)
						return 1;
					return 0;
				});
				foreach(Camera cam in cams)
				{
					// Each camera is enabled only for its manual render, then its target and
					// enabled state are restored.
					bool prevEnabled = cam.enabled;
					cam.enabled = true;
					cam.targetTexture = screenshotRenderTexture;
					cam.targetTexture.useMipMap = false;
					cam.targetTexture.anisoLevel = 0;
					cam.Render();
					cam.targetTexture = null;
					cam.enabled = prevEnabled;
				}
				// ReadPixels reads from the active render texture, so the previous active one is
				// saved and restored around the copy.
				RenderTexture currentRenderTexture = RenderTexture.active;
				RenderTexture.active = screenshotRenderTexture;
				screenshot.ReadPixels(scaledRect, 0, 0);
				screenshot.Apply();
				RenderTexture.active = currentRenderTexture;
				RenderTexture.ReleaseTemporary(screenshotRenderTexture);

				if(m_CompeteDelegate != null)
				{
					if(m_ButtonPosition == Vector2.zero)
					{
						m_CompeteDelegate(screenshot);
						m_ScreenshotInProgress = false;
					}
					else StartCoroutine(AnimateScreenshot(m_CompeteDelegate, screenshot));
				}
				else m_ScreenshotInProgress = false;
				if(Mark.IsNotNULL())
					Mark.Remove();
				yield break;
			}
			// On a failed memory check the resolution is halved and the loop retries, until the
			// shorter side is 100 pixels or less.
			m_Scaledown *= 2;
		}
		while (Mathf.Min(textureWidth, textureHeight) > MIN_SCREENSHOT_SIZE);
		
		if(Mark.IsNotNULL())
			Mark.Remove();
		if(m_CompeteDelegate != null)
		{
			// The callback gets null when no resolution fitted in memory.
			m_CompeteDelegate(null);
		}

		if(!GameManager.CheckMemoryAvailable(textureSize, "SCREENSHOT_LOW_MEMORY_TITLE", "SCREENSHOT_LOW_MEMORY_MESSAGE", m_ShowError))
			m_ScreenshotInProgress = false;
	}
	
	IEnumerator AnimateScreenshot(Action<Texture2D> _Complete, Texture2D _Screenshot)
	{
		// The thumbnail node is placed at the crop center with its image offset by half its size,
		// so scaling the node shrinks the image toward its center.
		UINode img = UINode.Create(this, "imgNode", new Rect(m_CroppingRect.center.x, m_CroppingRect.center.y, 0, 0));
		UITextureImage.Create(img, "screenshot", new Rect(-m_CroppingRect.width / 2, -m_CroppingRect.height / 2, m_CroppingRect.width, m_CroppingRect.height), _Screenshot, UIScaleMode.StretchToFill);
		UIImage shotImg = UIImage.Create(this, "whiteShot", m_CroppingRect, UIRender.GetStyle("white_pattern"));
		float phase = 1;
		float transitionTime = 0.5f;
		// First phase: a white overlay fades from opaque to clear over 0.5 seconds.
		while(phase > 0)
		{
			shotImg.SetAlpha(phase);
			phase -= Time.deltaTime / transitionTime;
			yield return null;
		}
		shotImg.Remove();
		phase = 1;
		transitionTime = 1f;
		Vector3 startPosition = img.transform.position;
		Vector3 endPosition = new Vector3(m_ButtonPosition.x, m_ButtonPosition.y, img.transform.position.z);
		// Second phase: over one second the thumbnail moves from the crop center to the button
		// position while it shrinks and fades; phase runs from 1 to 0.
		while(phase > 0)
		{
			img.transform.position = Vector3.Lerp(endPosition, startPosition, phase);
			img.transform.localScale = new Vector3(phase, phase, 1);
			img.SetAlpha(phase);
			phase -= Time.deltaTime / transitionTime;
			yield return null;
		}
		img.Remove();
		if(_Complete != null)
			_Complete(_Screenshot);
		m_ScreenshotInProgress = false;
	}
	
	IEnumerator UploadScreenshotToServer(Texture2D _Screenshot, Action<string> _SuccessDelegate, Action<string> _FailDelegate)
	{
		yield return 0;

		if(_Screenshot == null)
		{
			if(_FailDelegate != null)
				_FailDelegate("Screenshot is null");
			yield break;
		}

		byte[] imageBytes = _Screenshot.EncodeToJPG(100);
		Print.Log("Screenshot compressed bytes: " + imageBytes.Length + "  Screenshot dimensions: " + _Screenshot.width + " " + _Screenshot.height);
		
		StringBuilder path = new StringBuilder(string.Format("https://{0}/poker/content_upload.php", "base." + AppConfig.AUTOMATION_DOMAIN_NAME));
		path.Append("?");
		path.Append(string.Format("loginType=0&"));
		path.Append(string.Format("userId={0}&", Account.instance.ID.ToString()));
		path.Append(string.Format("token={0}&", Account.instance.AuthToken));
		// The checksum is the MD5 of 24 characters of the image's MD5 hash, starting at index 8,
		// followed by the user id and the auth token.
		path.Append(string.Format("chksumm={0}&", Utility.GetMD5Hash(Utility.GetMD5Hash(imageBytes).Substring(8, 24) + Account.instance.ID.ToString() + Account.instance.AuthToken)));
		path.Append("type=screenshot&");
		// The random value makes each request's query different.
		path.Append(string.Format("rand={0}&raw=1", UnityEngine.Random.Range(0, int.MaxValue).ToString()));

		WWW request = null;

		yield return HttpManager.POSTCoroutine("upload screenshot to server", path.ToString(), imageBytes, (WWW www) => {
			request = www;
		}, false);

		// Assumes the POST callback has set request by the time the coroutine resumes.
		if(!string.IsNullOrEmpty(request.error))
		{
			UIProcessing.DestroyInstance();
			if(_FailDelegate != null)
				_FailDelegate(request.error);
		}
		else
		{
			if(_SuccessDelegate != null)
				_SuccessDelegate(request.text);
		}
	}
}
