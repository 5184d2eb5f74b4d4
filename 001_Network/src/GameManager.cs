/*
 * Boots and holds the app-wide singleton. Awake keeps only the first instance, runs a device
 * memory and GPU gate, and starts payment, settings, analytics and tracking services. It also
 * schedules periodic memory cleanup. Start then runs Init, which sets up the UI managers, reads
 * the launch URL and opens the login menu. Launch URLs become a table (cmd=playnow) or a server
 * (cmd=server); anything else is rewritten to the pil scheme and queued as a notification event.
 * Pause and resume measure time spent in the background and force a new login after a long
 * absence. The public methods serve UI code: pil command routing, avatar capture, crop and upload,
 * balance checks with store dialogs, and the rate-me prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/GameManager")]
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Carries the host and port taken from a launch URI whose query has cmd=server.
	/// </summary>
	public class ServerInfoFromUri
	{
		public string ServerHost = string.Empty;

		public int ServerPort;

		/// <summary>
		/// Returns null for a null URI or for any cmd other than server. The server value is split
		/// on ':', so "host:9000" gives host "host" and port 9000, and "a:1:2" gives host "a" and
		/// port 1. A missing colon, a missing server value or a non-numeric port throws;
		/// CheckLaunchServer catches, logs and returns null.
		/// </summary>
		public static ServerInfoFromUri Parse(Uri _UrlScheme)
		{
			if (_UrlScheme == null)
			{
				return null;
			}
			UrlTools.HttpValueCollection values = _UrlScheme.GetValues();
			if (values["cmd"] != "server")
			{
				return null;
			}
			string[] hostAndPort = values["server"].Split(":".ToCharArray());
			ServerInfoFromUri serverInfoFromUri = new ServerInfoFromUri();
			serverInfoFromUri.ServerHost = hostAndPort[0];
			serverInfoFromUri.ServerPort = int.Parse(hostAndPort[1]);
			Print.Log($"ServerInfoFromUri.Parse {serverInfoFromUri}");
			return serverInfoFromUri;
		}

		public override string ToString()
		{
			return $"Host: {ServerHost} Port: {ServerPort}";
		}
	}

	/// <summary>
	/// Set in Awake by the first GameManager; cleared in OnDestroy only by that same object.
	/// </summary>
	public static GameManager instance;

	[SerializeField]
	private TextAsset m_WebPlayerUtils;

	[SerializeField]
	private TextAsset m_WebPLayerUploadAvatarContent;

	/// <summary>
	/// Seconds spent in the background, 900 s or 15 minutes, after which OnUnpaused opens the login
	/// menu again.
	/// </summary>
	private static float FORCE_RELOGIN_TIMEOUT = 900f;

	/// <summary>
	/// Used as both the first delay and the repeat interval for the CleanMemory InvokeRepeating
	/// call, so cleanup runs every 600 s.
	/// </summary>
	private static float CLEAN_MEMORY_DURATION = 600f;

	/// <summary>
	/// Stamped with realtimeSinceStartup in OnPaused and compared against it in OnUnpaused.
	/// </summary>
	private float m_FocusLoseTime;

	/// <summary>
	/// Becomes true once in OnApplicationQuit and is never reset.
	/// </summary>
	public static bool IsClosing { get; private set; }

	/// <summary>
	/// Includes the device identifier. A missing entry reads as 1 in CheckFirstRun, which means
	/// first run.
	/// </summary>
	private static string FirstLaunchKey => $"FIRST_APP_LAUNCH_{SystemInfo.deviceUniqueIdentifier}";

	private static string TrackSuccessKey => $"POKER_DOWNLOAD_TRACKED_KEY_{SystemInfo.deviceUniqueIdentifier}";

	/// <summary>
	/// Unix time in seconds at Awake, cast to int and stored as text.
	/// </summary>
	public string LaunchClientSessionID
	{
		get;
		private set;
	}

	/// <summary>
	/// Filled by TryToGetLaunchURL from a cmd=playnow URL; cleared only through ClearLaunchTable.
	/// </summary>
	public TableInfo LanuchTableInfo
	{
		get;
		private set;
	}

	public ServerInfoFromUri LaunchServerInfo
	{
		get;
		private set;
	}

	public Action<string, string> ImageFileChoosedSuccess;

	public Action<string> ImageFileChoosedFail;

	/// <summary>
	/// A second Awake on the same object returns early. A second GameManager destroys its own
	/// GameObject at once, before it subscribes or initializes anything, so only the first one runs
	/// the setup below.
	/// </summary>
	private void Awake()
	{
		if (instance == this)
		{
			Print.Log("GameManager.Awake: instance == this already.");
			return;
		}
		if (instance != null)
		{
			Print.LogError("Creating GameManager for the second time!");
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		instance = this;
		HWUtils.MemoryWarning += HWUtils_MemoryWarning;
		if (!string.IsNullOrEmpty(AppConfig.HOCKEY_APP_ID))
		{
			HockeyApp.init(AppConfig.HOCKEY_APP_ID);
		}
		if (!string.IsNullOrEmpty(AppConfig.COOLDATA_APPKEY))
		{
			CoolaDataPlugin.Setup(AppConfig.COOLDATA_APPKEY, false);
		}
		if (!string.IsNullOrEmpty(AppConfig.FLURRY_ID))
		{
			FlurryAndroid.init(AppConfig.FLURRY_ID);
			FlurryAndroid.onStartSession();
		}
		// The memory gate runs only when an old-version URL is configured and the config asks for
		// a memory trim or marks the GPU unsupported. Failing it destroys the other root objects
		// through StopApp and shows a dialog that quits on OK. The return skips all later setup,
		// so payment, settings and tracking never start.
		if (!string.IsNullOrEmpty(RemoteConfig.OldVersionUrl) && (AppConfig.IS_MEMORY_TRIM_NEEDED || !AppConfig.IS_GPU_SUPPORTED))
		{
			Print.LogError($"Device memory test: {HWUtils.GetTotalRAM()} needed: {AppConfig.NEEDED_TOTAL_MEMORY}, gpu: {SystemInfo.graphicsDeviceName}");
			if (HWUtils.GetTotalRAM() < AppConfig.NEEDED_TOTAL_MEMORY || !AppConfig.IS_GPU_SUPPORTED)
			{
				StopApp();
				HWUtils.ShowLinkifyDialog(Language.Get("ERROR"), Utility.StringFormat(Language.Get("LOW_MEMORY_DIALOG_TEXT"), AppConfig.LOCALIZED_TITLE_NAME, RemoteConfig.OldVersionUrl), Language.Get("GENERAL_OK"), delegate
				{
					Print.LogError("App quit");
					Application.Quit();
				});
				return;
			}
		}
		// Must run early: SendFirstLoginInfo, started from CheckFirstRun below, waits until
		// PaymentManager.instance exists and has an IsSupported value.
		InitPaymentManager();
		GameSettings.Init();
		LaunchClientSessionID = ((int)Utility.GetUnixTimeStamp()).ToString();
		// -1 is Unity's SleepTimeout.NeverSleep, so the screen stays on while the app runs.
		Screen.sleepTimeout = -1;
		Application.targetFrameRate = 60;
		Input.multiTouchEnabled = true;
		CheckFirstRun();
		HWUtils.SetupApplicationMenu();
		if (!string.IsNullOrEmpty(AppConfig.TAPJOY_APP_ID) && !string.IsNullOrEmpty(AppConfig.TAPJOY_APP_SECRET))
		{
			TapjoyWrapper.Init(AppConfig.TAPJOY_APP_ID, AppConfig.TAPJOY_APP_SECRET);
		}
		// The tracker's didBecomeActive is hooked to returns from the background here and removed
		// again in OnDestroy.
		if (!RemoteConfig.MATDisabled && !string.IsNullOrEmpty(AppConfig.MAT_APP_ID) && !string.IsNullOrEmpty(AppConfig.MAT_APP_SECRET))
		{
			MobileAppTracker.init(AppConfig.MAT_APP_ID, AppConfig.MAT_APP_SECRET);
			EventSink.ReturnedFromBackground += MobileAppTracker.didBecomeActive;
		}
		// Sends the install ping on every launch until one succeeds and stores its flag.
		RequestPokerTracked();
		RemoteConfig.Load();
		if (!string.IsNullOrEmpty(AppConfig.GOOGLE_ANALITICS))
		{
			GoogleAnalitics.Initialize(AppConfig.GOOGLE_ANALITICS, false);
		}
		// InvokeRepeating finds the method by its string name, so renaming CleanMemory stops the
		// cleanup without any compile error.
		InvokeRepeating("CleanMemory", CLEAN_MEMORY_DURATION, CLEAN_MEMORY_DURATION);
		if (!string.IsNullOrEmpty(AppConfig.ADVENTIZE_APP_ID) && !string.IsNullOrEmpty(AppConfig.ADVENTIZE_APP_SECRET))
		{
			AdventizeSDK.StartSession(AppConfig.ADVENTIZE_APP_ID, AppConfig.ADVENTIZE_APP_SECRET);
		}
		Print.Log("Device model: " + SystemInfo.deviceModel);
		Print.Log("Device OS: " + HWUtils.getOSVersion());
		Print.Log("Device language: " + HWUtils.getCurrentLanguage());
		Print.Log("Version:" + $"{HWUtils.getBundleVersion()} ({HWUtils.getBundleDate()})");
		// Reports an app open now, and again on every return from the background, because
		// OnUnpaused raises EventSink.ReturnedFromBackground.
		ReportAppOpenToAdx();
		EventSink.ReturnedFromBackground += ReportAppOpenToAdx;
		StartCoroutine(SendFrameCountCoroutine());
	}

	/// <summary>
	/// Sends Time.frameCount once, 300 s after Awake, and ignores the response. At the 60 fps
	/// target the count would be about 18000 plus the frames rendered before Awake.
	/// </summary>
	private IEnumerator SendFrameCountCoroutine()
	{
		float waitTime = 300f;
		yield return new WaitForSeconds(waitTime);
		string url = $"https://ads.{AppConfig.AUTOMATION_DOMAIN_NAME}/stub/poker_fps_counter.php?count={Time.frameCount}&{Utility.GetRequestParams(false)}";
		HttpManager.GET("Frame count", url, null);
	}

	private void InitPaymentManager()
	{
		PaymentManager.instance = Utility.CreateObject<GPPaymentManager>(base.transform, "PaymentManager");
	}

	/// <summary>
	/// The duplicate destroyed in Awake returns here without touching the shared static events.
	/// Only the registered instance clears instance and unhooks its background handlers.
	/// </summary>
	private void OnDestroy()
	{
		if (instance != this)
		{
			return;
		}
		instance = null;
		EventSink.ReturnedFromBackground -= ReportAppOpenToAdx;
		EventSink.ReturnedFromBackground -= MobileAppTracker.didBecomeActive;
	}

	private void OnApplicationQuit()
	{
		IsClosing = true;
	}

	/// <summary>
	/// The UI camera and renderer are set up before the other managers. The launch URL is read
	/// before MenuLogin.Instantiate, so LanuchTableInfo and LaunchServerInfo are already stored
	/// when the login menu is created. That menu is created only when a MultiviewManager exists.
	/// </summary>
	private void Init()
	{
		UICamera.instance.Init();
		UIRender.instance.Init();
		if (ExtensionUINode.IsNotNULL(MultiviewManager.instance))
		{
			MultiviewManager.instance.Init();
		}
		ScreenshotManager.instance.Init();
		TryToGetLaunchURL();
		SocialManager.Instance = Utility.CreateObject<FacebookSocialManager>(base.transform, "FacebookSocialManager");
		if (ExtensionUINode.IsNotNULL(MultiviewManager.instance))
		{
			MenuLogin.Instantiate();
		}
	}

	/// <summary>
	/// Start runs after the Awake calls of the objects loaded with the scene, so the singletons
	/// that Init touches have registered by then.
	/// </summary>
	private void Start()
	{
		Init();
	}

	/// <summary>
	/// Unity passes true when the app goes to the background and false when it comes back.
	/// </summary>
	private void OnApplicationPause(bool _Pause)
	{
		if (!_Pause)
		{
			OnUnpaused();
		}
		else
		{
			OnPaused();
		}
	}

	/// <summary>
	/// Does nothing unless VIP is enabled for the account. With tables in play, the confirm button
	/// must also stop all playing tables before it flips EnableVipSkin. Both confirm paths then
	/// call RestartApp. The second button in each dialog has no delegate, so it only closes the
	/// dialog.
	/// </summary>
	public void SwitchVipSkin()
	{
		if (!Account.instance.EnableVip)
		{
			return;
		}
		if (TableManager.instance.HasPlayingTables())
		{
			UIDialogText.Instantiate("warning_leave_table_dialog", Language.Get("WARNING_LEAVE_TABLE_TITLE"), Account.instance.EnableVipSkin ? Language.Get("WARNING_LEAVE_TABLE_VIP_OFF_BODY") : Language.Get("WARNING_LEAVE_TABLE_VIP_ON_BODY"), new UIContentButton[2]
			{
				new UIContentButton
				{
					Text = Language.Get("LEAVE_ALL_TABLES"),
					Delegate = delegate
					{
						TableManager.instance.StopAllPlayingTables();
						Account.instance.EnableVipSkin = !Account.instance.EnableVipSkin;
						instance.RestartApp();
					}
				},
				new UIContentButton
				{
					Text = Language.Get("CHANGE_VIP_SKIN_LATER")
				}
			});
			return;
		}
		UIDialogText.Instantiate("change_vip_skin_dialog", Language.Get("CONFIRM_VIP_SKIN_TITLE"), Account.instance.EnableVipSkin ? Language.Get("CONFIRM_VIP_SKIN_OFF_BODY") : Language.Get("CONFIRM_VIP_SKIN_ON_BODY"), new UIContentButton[2]
		{
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_YES"),
				Delegate = delegate
				{
					Account.instance.EnableVipSkin = !Account.instance.EnableVipSkin;
					instance.RestartApp();
				}
			},
			new UIContentButton
			{
				Text = Language.Get("DIALOG_QUIT_NO")
			}
		});
	}

	/// <summary>
	/// Calls the callback at once with the same URL. In OpenURL, the processing overlay shown just
	/// before is therefore destroyed within the same call.
	/// </summary>
	public void RequestLastRedirect(string _URL, Action<string> _Callback)
	{
		_Callback(_URL);
	}

	public void OpenURL(string _URL, bool _NewTab = true, bool _OpenWebPageInside = false)
	{
		if (!Uri.TryCreate(_URL, UriKind.Absolute, out var result))
		{
			return;
		}
		if (result == null)
		{
			return;
		}
		if (result.Scheme == "pil")
		{
			switch (result.Host + result.AbsolutePath)
			{
			case "cmd/rateme":
				SocialManager.Instance.OpenUrl(AppConfig.RATE_ME_LINK, _NewTab);
				break;
			// The gift and property shops open only when account info has loaded; otherwise the
			// command is dropped.
			case "cmd/gift":
				if (Account.instance.Info != null)
				{
					UIDialogShop.Instantiate(new PlayerInfo[1] { Account.instance.Info }, ShopClassType.Gift);
				}
				break;
			case "cmd/property":
				if (Account.instance.Info != null)
				{
					UIDialogShop.Instantiate(new PlayerInfo[1] { Account.instance.Info }, ShopClassType.Property);
				}
				break;
			case "cmd/chips":
				OpenStoreURL(result, UIStore.PageType.Chips);
				break;
			case "cmd/gold":
				OpenStoreURL(result, UIStore.PageType.Coins);
				break;
			case "cmd/share":
			// The share and invite variants all need InviteManager.IsSupport and are ignored
			// without it.
			case "cmd/invite":
				if (InviteManager.IsSupport)
				{
					MenuFriends.Instantiate(UIFriends.PageType.Invite);
				}
				break;
			case "cmd/share/chips":
			case "cmd/invite/chips":
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("chips");
				}
				break;
			case "cmd/share/gold":
			case "cmd/invite/gold":
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("gold");
				}
				break;
			case "cmd/share/vip":
			case "cmd/invite/vip":
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("vip");
				}
				break;
			case "cmd/share/voice":
			case "cmd/invite/voice":
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("voice");
				}
				break;
			case "cmd/support":
				MenuSignals.Instantiate(UISignals.PageType.Support);
				break;
			case "cmd/messages":
				MenuSignals.Instantiate(UISignals.PageType.Messages);
				break;
			case "cmd/events":
				MenuSignals.Instantiate(UISignals.PageType.Events);
				break;
			case "cmd/help":
				MenuHelp.Instantiate();
				break;
			case "cmd/settings":
				MenuSettings.Instantiate();
				break;
			case "cmd/moreapps":
				break;
			case "cmd/avatar":
				// The path query value is passed straight to the profile menu.
				MenuProfile.Instantiate(result.GetValues()["path"]);
				break;
			}
			return;
		}
		UIProcessing.Instantiate();
		RequestLastRedirect(_URL, delegate(string _FinalUrl)
		{
			UIProcessing.DestroyInstance();
			SocialManager.Instance.OpenUrl(_FinalUrl, _NewTab);
		});
	}

	/// <summary>
	/// Subscribes the crop handlers for one attempt. Both handlers unsubscribe themselves, so
	/// repeated calls do not stack subscriptions once a crop has finished.
	/// </summary>
	public void OpenAvatar(string _AvatarPath)
	{
		HWUtils.CropImageSuccess += HWUtils_CropImageSuccess;
		HWUtils.CropImageFailure += HWUtils_CropImageFailure;
		HWUtils.cropImage(_AvatarPath, Language.Get("GENERAL_OK"), Language.Get("GENERAL_CANCEL"));
	}

	/// <summary>
	/// Offers three choices. Default opens the avatar dialog. Camera and gallery show a processing
	/// overlay and subscribe three chooser handlers; each handler removes all three, so only one of
	/// them fires per attempt. The first configured URL scheme is passed to the chooser, or an
	/// empty string when none is configured.
	/// </summary>
	public void CreateAvatarPhoto()
	{
		UIDialogText.Instantiate(UIDefaultAvatar.ID, new UISize(840f, 100f), Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_TITLE"), string.Empty, new UIContentButton[3]
		{
			new UIContentButton
			{
				Text = Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_DEFAULT"),
				Delegate = UIDialogAvatar.Instantiate
			},
			new UIContentButton
			{
				Text = Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_TAKE_PHOTO"),
				Delegate = delegate
				{
					UIProcessing.Instantiate();
					AndroidPhotoChooser.PhotoChooserSuccess += AndroidPhotoChooser_PhotoChooserSuccess;
					AndroidPhotoChooser.PhotoChooserCancel += AndroidPhotoChooser_PhotoChooserCancel;
					AndroidPhotoChooser.PhotoChooserFail += AndroidPhotoChooser_PhotoChooserFail;
					AndroidPhotoChooser.TakePhoto("Avatar", (AppConfig.URL_SCHEMES != null && AppConfig.URL_SCHEMES.Any()) ? AppConfig.URL_SCHEMES[0].Scheme : string.Empty);
				}
			},
			new UIContentButton
			{
				Text = Language.Get("PROFILE_DIALOG_SELECT_CATEGORY_BUTTON_CHOOSE_PHOTO"),
				Delegate = delegate
				{
					UIProcessing.Instantiate();
					AndroidPhotoChooser.PhotoChooserSuccess += AndroidPhotoChooser_PhotoChooserSuccess;
					AndroidPhotoChooser.PhotoChooserCancel += AndroidPhotoChooser_PhotoChooserCancel;
					AndroidPhotoChooser.PhotoChooserFail += AndroidPhotoChooser_PhotoChooserFail;
					AndroidPhotoChooser.ChoosePhoto("Avatar", (AppConfig.URL_SCHEMES != null && AppConfig.URL_SCHEMES.Any()) ? AppConfig.URL_SCHEMES[0].Scheme : string.Empty);
				}
			}
		});
	}

	/// <summary>
	/// The body starts with blank lines and lists the converted user ID, app title and device model
	/// for support.
	/// </summary>
	public void OpenSupportMail()
	{
		string body = $"\n\nUser ID: {Utility.GetConvertedUserID(Account.instance.ID.ToString())}\nApplication: {AppConfig.LOCALIZED_TITLE_NAME}\nDevice: {SystemInfo.deviceModel}\n\n";
		EtceteraAndroid.showEmailComposer(RemoteConfig.SupportEmail, string.Empty, body, isHTML: false);
	}

	/// <summary>
	/// Parent is null, so the Connector is created as a scene root rather than under this object's
	/// transform.
	/// </summary>
	public Connector CreateConnector()
	{
		return Utility.CreateObject<Connector>(null, "Connector");
	}

	/// <summary>
	/// The overlay stays up through the location lookup. On success the SendLocation callbacks
	/// close it; on failure the error branch closes it at once and shows an error dialog.
	/// </summary>
	public void UpdateLocation()
	{
		UIProcessing.Instantiate(Language.Get("PROFILE_UPDATE_LOCATION_PROCESS"));
		LocationManager.GetLocation(delegate(float _Lat, float _Long)
		{
			SendLocation(_Lat, _Long);
		}, delegate
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_UNABLE_DETERMINE_DEVICE_LOCATION"));
			StatisticManager.LogErrorMessage("ERROR_UNABLE_DETERMINE_DEVICE_LOCATION");
		});
	}

	/// <summary>
	/// Uploads only when the download has no error, a texture exists and the texture is not Unity's
	/// default placeholder image. Every other outcome is dropped silently.
	/// </summary>
	public void UpdateAvatar(string _URL)
	{
		HttpManager.GET("update avatar from social network", _URL, delegate(WWW www)
		{
			if (string.IsNullOrEmpty(www.error) && www.texture != null && !Utility.IsDefaultUnityImage(www.texture))
			{
				UpdateAvatar(www.texture.EncodeToPNG());
			}
		});
	}

	public void UpdateAvatar(byte[] _Avatar)
	{
		StartCoroutine(UploadAvatarToServer(_Avatar));
	}

	/// <summary>
	/// Returns the comparison at once and shows the dialog only when the player is short. The
	/// suggested item uses the truncated shortfall: with 300 gold and a cost of 1000.9,
	/// SelectItemByAmount receives 700. Both buttons invoke _Action(true), but only the store
	/// button opens the store.
	/// </summary>
	public bool IsEnoughCoins(double _Value, Action<bool> _Action)
	{
		bool flag = Account.instance.Info.Gold >= _Value;
		if (!flag)
		{
			UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NOT_ENOUGH_COINS_TITLE"), new UIContentButton[2]
			{
				new UIContentButton
				{
					Text = Language.Get("STORE_MENU_TITLE"),
					Delegate = delegate
					{
						_Action?.Invoke(obj: true);
						StatisticManager.LogUIButtonClick("not_enough_dialog_store_button");
						MenuStore.Instantiate(UIStore.PageType.Coins, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.Gold)));
					}
				},
				new UIContentButton
				{
					Text = Language.Get("BUY_MORE_COINS"),
					Type = UIContentButton.ButtonType.Positive,
					Delegate = delegate
					{
						_Action?.Invoke(obj: true);
					}
				}
			}, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.Gold)), PaymentManager.instance.CoinsItemsRequest);
		}
		return flag;
	}

	/// <summary>
	/// Works like IsEnoughCoins but checks RealAmount and uses the chips store page. _Title and
	/// _Message are language keys whose texts are joined with a newline. _Close is passed on to the
	/// dialog.
	/// </summary>
	public bool IsEnoughChips(double _Value, Action<bool> _Action, string _Title = "NOT_ENOUGH_CHIPS_TITLE", string _Message = "NOT_ENOUGH_CHIPS_MESSAGE", Action _Close = null)
	{
		bool flag = Account.instance.Info.RealAmount >= _Value;
		if (!flag)
		{
			UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get(_Title) + "\n" + Language.Get(_Message), new UIContentButton[2]
			{
				new UIContentButton
				{
					Text = Language.Get("STORE_MENU_TITLE"),
					Delegate = delegate
					{
						_Action?.Invoke(obj: true);
						StatisticManager.LogUIButtonClick("not_enough_dialog_store_button");
						MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.RealAmount)));
					}
				},
				new UIContentButton
				{
					Text = Language.Get("ERROR_NOT_ENOUGH_CHIPS_BUTTON"),
					Type = UIContentButton.ButtonType.Positive,
					Delegate = delegate
					{
						_Action?.Invoke(obj: true);
					}
				}
			}, StoreItem.SelectItemByAmount((long)(_Value - Account.instance.Info.RealAmount)), PaymentManager.instance.ChipsItemsRequest, true, _Close);
		}
		return flag;
	}

	/// <summary>
	/// Fails only when the OS low-memory flag is set and the request exceeds available memory.
	/// Without the flag it returns true even for a request larger than free memory.
	/// </summary>
	public static bool CheckMemoryAvailable(long _MemoryNeccessary, string _MemoryDialogTitle = "LOW_MEMORY_TITLE", string _MemoryDialogMessage = "LOW_MEMORY_MESSAGE", bool _ShowAlert = true)
	{
		long availableMemory = HWUtils.GetAvailableMemory();
		bool lowMemoryFlag = HWUtils.GetLowMemoryFlag();
		if (lowMemoryFlag && _MemoryNeccessary > availableMemory)
		{
			Print.LogWarning("Not enough memory at:" + Environment.NewLine + Utility.StackTraceToString() + Environment.NewLine + "Requested size: " + Utility.FormatMemSizeString(_MemoryNeccessary / 1024) + " is more then free memory: " + availableMemory);
			if (_ShowAlert)
			{
				UIDialogText.Instantiate("low_memory_error", Language.Get(_MemoryDialogTitle), Language.Get(_MemoryDialogMessage));
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Forces atlas defragmentation and reopens the login menu. The scene is not reloaded.
	/// </summary>
	public void RestartApp()
	{
		AtlasManager.Instance.Defragmentation(_Force: true);
		MenuLogin.Instantiate();
	}

	/// <summary>
	/// Called from CheckFirstRun on the first launch. It starts the device-info coroutine and sends
	/// a referral report.
	/// </summary>
	public void SendDeviceTrackInfo()
	{
		StartCoroutine(SendFirstLoginInfo());
		AdXTracking.ReportReferral(AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams(false));
	}

	public void ClearLaunchTable()
	{
		LanuchTableInfo = null;
	}

	public void ClearLaunchServer()
	{
		LaunchServerInfo = null;
	}

	/// <summary>
	/// Unsubscribes the chooser handlers and chains straight into cropping. The overlay stays up
	/// until one of the crop handlers destroys it.
	/// </summary>
	private void AndroidPhotoChooser_PhotoChooserSuccess(string _Path)
	{
		AndroidPhotoChooser.PhotoChooserSuccess -= AndroidPhotoChooser_PhotoChooserSuccess;
		AndroidPhotoChooser.PhotoChooserCancel -= AndroidPhotoChooser_PhotoChooserCancel;
		AndroidPhotoChooser.PhotoChooserFail -= AndroidPhotoChooser_PhotoChooserFail;
		Print.LogError("Photo choosed: " + _Path);
		HWUtils.CropImageSuccess += HWUtils_CropImageSuccess;
		HWUtils.CropImageFailure += HWUtils_CropImageFailure;
		HWUtils.cropImage(_Path, Language.Get("GENERAL_OK"), Language.Get("GENERAL_CANCEL"));
	}

	/// <summary>
	/// Removes all three chooser subscriptions so the next avatar attempt starts clean, then closes
	/// the overlay and shows an error.
	/// </summary>
	private void AndroidPhotoChooser_PhotoChooserFail()
	{
		AndroidPhotoChooser.PhotoChooserSuccess -= AndroidPhotoChooser_PhotoChooserSuccess;
		AndroidPhotoChooser.PhotoChooserCancel -= AndroidPhotoChooser_PhotoChooserCancel;
		AndroidPhotoChooser.PhotoChooserFail -= AndroidPhotoChooser_PhotoChooserFail;
		UIProcessing.DestroyInstance();
		UIDialogText.Instantiate("ERROR", Language.Get("ERROR"), Language.Get("CANNOT_LOAD_FILE"));
		StatisticManager.LogErrorMessage("CANNOT_LOAD_FILE");
		Print.Log("EtceteraManager_photoChooserFailedEvent: unsubscribed from avatar choosing delegates");
	}

	private void AndroidPhotoChooser_PhotoChooserCancel()
	{
		AndroidPhotoChooser.PhotoChooserSuccess -= AndroidPhotoChooser_PhotoChooserSuccess;
		AndroidPhotoChooser.PhotoChooserCancel -= AndroidPhotoChooser_PhotoChooserCancel;
		AndroidPhotoChooser.PhotoChooserFail -= AndroidPhotoChooser_PhotoChooserFail;
		UIProcessing.DestroyInstance();
		Print.Log("EtceteraManager_photoChooserCancelledEvent: unsubscribed from avatar choosing delegates");
	}

	/// <summary>
	/// Loads the cropped file scaled to UPLOAD_AVATAR_SIZE on both sides and hands the bytes to the
	/// upload coroutine.
	/// </summary>
	private void HWUtils_CropImageSuccess(string _Path)
	{
		UIProcessing.DestroyInstance();
		HWUtils.CropImageSuccess -= HWUtils_CropImageSuccess;
		HWUtils.CropImageFailure -= HWUtils_CropImageFailure;
		UpdateAvatar(Utility.LoadImageFromFile(_Path, AppConfig.UPLOAD_AVATAR_SIZE, AppConfig.UPLOAD_AVATAR_SIZE));
	}

	private void HWUtils_CropImageFailure()
	{
		UIProcessing.DestroyInstance();
		HWUtils.CropImageSuccess -= HWUtils_CropImageSuccess;
		HWUtils.CropImageFailure -= HWUtils_CropImageFailure;
	}

	/// <summary>
	/// Defers the cleanup by one frame through a coroutine instead of running it inside the warning
	/// callback.
	/// </summary>
	private void HWUtils_MemoryWarning()
	{
		Print.Log("HWUtils_MemoryWarning");
		StartCoroutine(HWUtils_MemoryWarning_Coroutine());
	}

	private IEnumerator HWUtils_MemoryWarning_Coroutine()
	{
		yield return null;
		Print.Log("HWUtils_MemoryWarning_Coroutine");
		AtlasManager.Instance.Defragmentation();
		CleanMemory();
	}

	/// <summary>
	/// Walks all active MonoBehaviours from last to first. It destroys the GameObject of each one
	/// that sits at the scene root, skipping this component. The null check passes over objects
	/// already destroyed earlier in the loop, since Unity's equality treats them as null.
	/// </summary>
	private void StopApp()
	{
		MonoBehaviour[] behaviours = (MonoBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour));
		for (int i = behaviours.Length - 1; i >= 0; i--)
		{
			MonoBehaviour behaviour = behaviours[i];
			if (behaviour != null && behaviour.transform.parent == null && behaviour != this)
			{
				UnityEngine.Object.DestroyImmediate(behaviour.gameObject);
			}
		}
	}

	/// <summary>
	/// Without tier_id, opens the plain store page. type=dialog shows an item dialog titled by the
	/// unescaped title value, or the store title when that is empty. type=buy fetches the store
	/// tiers, lets the selector pick from the returned list, and purchases the pick if it is a
	/// StoreTier. Any other type opens the store at the selected item.
	/// </summary>
	private void OpenStoreURL(Uri _Uri, UIStore.PageType _PageType)
	{
		UrlTools.HttpValueCollection values = _Uri.GetValues();
		string text = values["tier_id"];
		if (!string.IsNullOrEmpty(text))
		{
			StoreItem.Select item = StoreItem.SelectItemByID(text);
			string text2 = values["type"];
			if (!string.IsNullOrEmpty(text2) && text2 == "dialog")
			{
				string text3 = WWW.UnEscapeURL(values["title"]);
				if (string.IsNullOrEmpty(text3))
				{
					text3 = Language.Get("STORE_MENU_TITLE");
				}
				UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, text3, new UIContentButton[2]
				{
					new UIContentButton
					{
						Text = Language.Get("STORE_MENU_TITLE"),
						Delegate = delegate
						{
							MenuStore.Instantiate(_PageType, item);
						}
					},
					new UIContentButton
					{
						Text = Language.Get("ERROR_NOT_ENOUGH_CHIPS_BUTTON"),
						Type = UIContentButton.ButtonType.Positive
					}
				}, item, UIStore.GetRequestByPage(_PageType));
			}
			else if (!string.IsNullOrEmpty(text2) && text2 == "buy")
			{
				UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));
				PaymentManager.instance.RequestStoreTiers(UIStore.GetRequestByPage(_PageType), new Rect(0f, 0f, 0f, 0f), delegate(List<PaymentManager.StoreTier> _Items)
				{
					UIProcessing.DestroyInstance();
					// The selector is invoked on the fetched tiers. A result that is not a
					// StoreTier, including null, buys nothing.
					if (item(new List<StoreItem>(_Items.Cast<StoreItem>())) is PaymentManager.StoreTier _Tier)
					{
						PaymentManager.instance.Purchase(_Tier);
					}
				}, delegate
				{
					UIProcessing.DestroyInstance();
				});
			}
			else
			{
				MenuStore.Instantiate(_PageType, item);
			}
		}
		else
		{
			MenuStore.Instantiate(_PageType);
		}
	}

	/// <summary>
	/// Runs every 600 s through InvokeRepeating and one frame after each memory warning.
	/// </summary>
	private void CleanMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Print.Log("Clean all memory");
	}

	private void OnReturnFocus()
	{
		ProcessLauchURL();
	}

	private void OnLostFocus()
	{
	}

	/// <summary>
	/// Stamps the pause time and ends the analytics session when one is configured.
	/// </summary>
	private void OnPaused()
	{
		m_FocusLoseTime = Time.realtimeSinceStartup;
		if (!string.IsNullOrEmpty(AppConfig.FLURRY_ID))
		{
			FlurryAndroid.onEndSession();
		}
		OnLostFocus();
	}

	/// <summary>
	/// Example: paused at 100 s and resumed at 1100 s gives 1000, which exceeds 900, so the login
	/// menu opens one frame later. The launch URL is then processed and the background-return event
	/// is raised, which also repeats the app-open report.
	/// </summary>
	private void OnUnpaused()
	{
		if (!string.IsNullOrEmpty(AppConfig.FLURRY_ID))
		{
			FlurryAndroid.init(AppConfig.FLURRY_ID);
			FlurryAndroid.onStartSession();
		}
		if (Time.realtimeSinceStartup - m_FocusLoseTime > FORCE_RELOGIN_TIMEOUT)
		{
			StartCoroutine(Utility.DelayOneFrame(delegate
			{
				MenuLogin.Instantiate();
			}));
		}
		OnReturnFocus();
		EventSink.InvokeReturnedFromBackground();
	}

	private void ProcessTangoLaunchUrl()
	{
	}

	/// <summary>
	/// Tries a table first, then a server, then falls back to a notification event. An empty launch
	/// URL returns before either property is assigned, so values from an earlier URL stay set. The
	/// URL is cleared at the end, so the next resume does not process it again.
	/// </summary>
	private void TryToGetLaunchURL()
	{
		ProcessTangoLaunchUrl();
		if (string.IsNullOrEmpty(HWUtils.getAppLaunchUrl()))
		{
			return;
		}
		TableInfo tableInfo = CheckLaunchTable();
		LanuchTableInfo = tableInfo;
		if (tableInfo == null)
		{
			ServerInfoFromUri serverInfoFromUri = CheckLaunchServer();
			LaunchServerInfo = serverInfoFromUri;
			if (serverInfoFromUri == null)
			{
				string appLaunchUrl = HWUtils.getAppLaunchUrl();
				if (!string.IsNullOrEmpty(appLaunchUrl))
				{
					int schemeStart = appLaunchUrl.IndexOf("://");
					if (schemeStart > 0)
					{
						appLaunchUrl = "pil" + appLaunchUrl.Substring(schemeStart);
					}
					RemoteNotificationManager.AddEvent(new RemoteNotificationManager.EventDescr
					{
						eventData = new Dictionary<string, object>
						{
							{
								"url",
								appLaunchUrl
							}
						}
					});
				}
			}
		}
		else
		{
			// A found table triggers use of the shared login data.
			Account.instance.TryToUseSharedLoginData();
		}
		HWUtils.clearAppLaunchUrl();
	}

	/// <summary>
	/// Called on every resume. A stored table schedules an auto-login menu one frame later, and a
	/// stored server switches the client connection. Both stay set until ClearLaunchTable or
	/// ClearLaunchServer, so they fire again on later resumes.
	/// </summary>
	private void ProcessLauchURL()
	{
		TryToGetLaunchURL();
		if (LanuchTableInfo != null)
		{
			StartCoroutine(Utility.DelayOneFrame(delegate
			{
				MenuLogin.Instantiate(_AutoLogin: true, _Quit: false);
			}));
		}
		if (LaunchServerInfo != null)
		{
			GameClient.instance.ChangeServer(string.Empty, _ResendPackets: false, _CheckPreviousConnection: false);
		}
	}

	/// <summary>
	/// Only cmd=playnow yields a table, using AppConfig.GAME_ID. A desk_id that fails to parse
	/// returns null when server_id is non-empty. With no server_id it still returns a table whose
	/// ID is 0. A malformed URI throws inside the try, is logged, and gives null.
	/// </summary>
	private TableInfo CheckLaunchTable()
	{
		TableInfo tableInfo = new TableInfo();
		string text = HWUtils.getAppLaunchUrl();
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		try
		{
			UrlTools.HttpValueCollection values = new Uri(text).GetValues();
			if (values["cmd"] == "playnow")
			{
				tableInfo.GameID = AppConfig.GAME_ID;
				tableInfo.ServerID = values["server_id"];
				if (!ulong.TryParse(values["desk_id"], out tableInfo.ID) && !string.IsNullOrEmpty(tableInfo.ServerID))
				{
					Print.LogWarning("Error parse get data from launch url: " + text);
					return null;
				}
			}
			else
			{
				return null;
			}
			Print.Log($"Got launch table, id: {tableInfo.ID}, serverID: {tableInfo.ServerID}");
			return tableInfo;
		}
		catch (Exception ex)
		{
			Print.LogError("Launch url parsing error!\n" + ex.ToString());
		}
		return null;
	}

	/// <summary>
	/// Any exception from the URI constructor or from Parse is logged and turned into null.
	/// </summary>
	private ServerInfoFromUri CheckLaunchServer()
	{
		string appLaunchUrl = HWUtils.getAppLaunchUrl();
		if (string.IsNullOrEmpty(appLaunchUrl))
		{
			return null;
		}
		try
		{
			Uri uri = new Uri(appLaunchUrl);
			return ServerInfoFromUri.Parse(uri);
		}
		catch (Exception ex)
		{
			Print.LogError("Launch url parsing error!\n" + ex);
		}
		return null;
	}

	/// <summary>
	/// The stored flag turns to 1 only after a completed response without error, so failed pings
	/// are retried on the next launch.
	/// </summary>
	private void RequestPokerTracked()
	{
		if (PlayerPrefsController.GetInt(TrackSuccessKey) != 1)
		{
			string url = $"https://ads.{AppConfig.AUTOMATION_DOMAIN_NAME}/ad/?c=installed&format=json&{Utility.GetRequestParams()}";
			HttpManager.GET("poker track system", url, delegate(WWW www)
			{
				if (www.isDone && string.IsNullOrEmpty(www.error))
				{
					PlayerPrefsController.SetInt(TrackSuccessKey, 1);
					Print.Log("Poker - sended");
				}
			});
		}
	}

	/// <summary>
	/// A missing key reads as 1, so a fresh install counts as the first run. The key is set to 0
	/// right after SendDeviceTrackInfo starts its coroutine, so a later failure of that request is
	/// not retried on the next launch.
	/// </summary>
	private void CheckFirstRun()
	{
		bool firstRun = PlayerPrefsController.GetInt(FirstLaunchKey, 1) == 1;
		HWUtils.SetupApplicationWindow(firstRun);
		if (!firstRun)
		{
			return;
		}
		CoolaData.TrackFirstLogin();
		SendDeviceTrackInfo();
		Print.Log("CheckFirstLoginData");
		PlayerPrefsController.SetInt(FirstLaunchKey, 0);
	}

	/// <summary>
	/// Polls once per frame until PaymentManager.instance exists and its nullable IsSupported holds
	/// a value, so gp_billing reports a settled answer. The fields are read through Android Java
	/// classes and appended to the query without URL escaping.
	/// </summary>
	private IEnumerator SendFirstLoginInfo()
	{
		do
		{
			do
			{
				yield return null;
			}
			while (PaymentManager.instance == null);
		}
		while (!PaymentManager.instance.IsSupported.HasValue);
		Print.LogError("Start gathering device info");
		Dictionary<string, string> form = new Dictionary<string, string>
		{
			{
				"system_app",
				HWUtils.isSystemApp() ? "1" : "0"
			}
		};
		// The using blocks dispose the Java class references once the static fields have been
		// read.
		using (AndroidJavaClass androidVersion = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			form.Add("system_codename", androidVersion.GetStatic<string>("CODENAME"));
			form.Add("system_name", androidVersion.GetStatic<string>("RELEASE"));
		}
		using (AndroidJavaClass androidBuild = new AndroidJavaClass("android.os.Build"))
		{
			form.Add("serial", androidBuild.GetStatic<string>("SERIAL"));
			form.Add("model", androidBuild.GetStatic<string>("MODEL"));
			form.Add("brand", androidBuild.GetStatic<string>("BRAND"));
			form.Add("device", androidBuild.GetStatic<string>("DEVICE"));
			form.Add("product", androidBuild.GetStatic<string>("PRODUCT"));
			form.Add("manufacture", androidBuild.GetStatic<string>("MANUFACTURER"));
		}
		form.Add("android_id", HWUtils.getAndroidId());
		form.Add("telephony_id", HWUtils.getTelephonyId());
		form.Add("open_udid", HWUtils.getOpenUDID());
		form.Add("gp_installed", HWUtils.IsGooglePlayInstalled() ? "1" : "0");
		form.Add("gp_billing", PaymentManager.instance.IsSupported == true ? "1" : "0");
		form.Add("version", HWUtils.GetBundleVersionCode().ToString());
		// Fields follow an empty vendor parameter, giving
		// "...&vendor=&system_app=1&system_codename=...", in insertion order.
		string url = $"https://ads.{AppConfig.AUTOMATION_DOMAIN_NAME}/ad/?c=track&{Utility.GetRequestParams()}&vendor=";
		foreach (KeyValuePair<string, string> item in form)
		{
			url = url + "&" + item.Key + "=" + item.Value;
		}
		Print.Log("Device info sending: \"" + url + "\"");
		HttpManager.GET("Device info", url, delegate(WWW www)
		{
			// Any incomplete request, error or body other than exactly "OK" triggers one resend of
			// the same fields over https. The resend has no callback, so its result is
			// ignored.
			if (!www.isDone || !string.IsNullOrEmpty(www.error) || !(www.text == "OK"))
			{
				string retryUrl = $"https://ads.{AppConfig.AUTOMATION_DOMAIN_NAME}/ad/?c=track&{Utility.GetRequestParams()}&vendor=";
				foreach (KeyValuePair<string, string> field in form)
				{
					retryUrl = retryUrl + "&" + field.Key + "=" + field.Value;
				}
				Print.Log("Device info sending: \"" + retryUrl + "\"");
				HttpManager.GET("Device info", retryUrl, null);
			}
		});
	}

	/// <summary>
	/// Each of the three packet callbacks closes the location overlay; only success marks the
	/// player as located.
	/// </summary>
	private void SendLocation(float _latitude, float _longitude)
	{
		GameClient.instance.Send(new Network.Packets.SetLocation(_latitude, _longitude, delegate
		{
			UIProcessing.DestroyInstance();
			Account.instance.Info.IsLocate = true;
		}, delegate(string _Error)
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SET_LOCATION"));
			StatisticManager.LogErrorMessage("ERROR_PACKET_SET_LOCATION");
		}, delegate
		{
			UIProcessing.DestroyInstance();
		}));
	}

	/// <summary>
	/// The overlay is shown first, then the coroutine waits each frame until the client is
	/// connected, with the overlay still showing. The time parameter uses current ticks, so each
	/// upload URL is distinct.
	/// </summary>
	private IEnumerator UploadAvatarToServer(byte[] _Avatar)
	{
		UIProcessing.Instantiate(Language.Get("PROFILE_UPLOADING_AVATAR_PROCESS"));
		yield return new WaitForEndOfFrame();
		while (!GameClient.instance.IsConnected)
		{
			yield return new WaitForEndOfFrame();
		}
		StringBuilder path = new StringBuilder($"{RemoteConfig.DomainName}/poker/set_avatar.php");
		path.Append("?");
		path.Append("loginType=" + ((int)Account.instance.LoginType));
		path.Append("&userId=" + Account.instance.ID);
		path.Append("&token=" + Account.instance.AuthToken);
		path.Append("&hd=" + 1);
		path.Append("&raw=" + 1);
		path.Append("&mac=" + HWUtils.getMacAddr());
		path.Append("&time=" + DateTime.Now.Ticks);
		// Success needs both the HTTP upload and the SaveAvatar packet; each path closes the overlay.
		HttpManager.POST("save avatar to server", path.ToString(), _Avatar, delegate(WWW request)
		{
			if (!string.IsNullOrEmpty(request.error))
			{
				UIProcessing.DestroyInstance();
				NativeDialogController.ShowAlert("Error sending image", request.error, "Ok");
			}
			else
			{
				GameClient.instance.Send(new Network.Packets.SaveAvatar(delegate
				{
					Print.Log("Upload success");
					UIProcessing.DestroyInstance();
				}, delegate(string _Error)
				{
					Print.LogError("Upload failed: " + _Error);
					NativeDialogController.ShowAlert("Error sending image", Language.Get("ERROR_PACKET_SAVE_AVATAR"), "Ok");
					UIProcessing.DestroyInstance();
				}, delegate
				{
					UIProcessing.DestroyInstance();
				}));
			}
		});
	}

	public void DrawRateMeDialog(Action _OK, Action _Cancel, Action _Later)
	{
		bool buttonPressed = false;
		if (!string.IsNullOrEmpty(AppConfig.RATE_ME_LINK))
		{
			UIDialogModal dialog = UIDialogText.Instantiate("UIDialogRateMe", Language.Get("DIALOG_RATEME_TITLE"), Language.Get("DIALOG_RATEME_MESSAGE"), new UIContentButton[2]
			{
				new UIContentButton
				{
					Text = Language.Get("DIALOG_RATEME_BUTTON_CANCEL"),
					Delegate = delegate
					{
						StatisticManager.LogRateMe(0);
						buttonPressed = true;
						_Cancel?.Invoke();
					}
				},
				new UIContentButton
				{
					Text = Language.Get("DIALOG_RATEME_BUTTON_OK"),
					Delegate = delegate
					{
						StatisticManager.LogRateMe(1);
						buttonPressed = true;
						instance.OpenURL("pil://cmd/rateme");
						_OK?.Invoke();
					}
				}
			}, true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfInvisible, false);
			// Appended to the existing Return handlers. The captured buttonPressed flag keeps a
			// button press from also counting as "later" when the dialog closes.
			dialog.Return = (Action)Delegate.Combine(dialog.Return, (Action)delegate
			{
				if (!buttonPressed)
				{
					StatisticManager.LogRateMe(2);
					_Later?.Invoke();
				}
			});
		}
	}

	/// <summary>
	/// Sends an app-open report and a Launch event. It runs from Awake and again on every return
	/// from the background.
	/// </summary>
	private void ReportAppOpenToAdx()
	{
		AdXTracking.ReportAppOpen(AppConfig.ADX_CLIENT_ID, AppConfig.ITUNES_APP_ID, Account.instance.Magic);
		AdXTracking.SendAdXEvent("Launch");
	}
}
