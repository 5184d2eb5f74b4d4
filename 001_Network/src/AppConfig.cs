#if UNITY_ANDROID
using SocialNetwork;
#endif
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Linq;

public class AppConfig
{
	#region project
	static private Project m_Instance = null;

	static private Project Instance
    {
        get
        {
			if (m_Instance == null)
			{
				var project_xml = Resources.Load(Project.PROJECT_FILE_NAME) as TextAsset;
				if (project_xml != null)
				{
					try
					{
						var xml_doc = XDocument.Parse(project_xml.text);
						m_Instance = new Project(xml_doc.SelectSingleElement("PROJECT"));
					}
					catch (Exception _Exception)
					{
						Print.LogException(_Exception);
					}
				}
				else
				{
					Print.LogError("Cant load project file");
				}
			}
			return m_Instance;
        }
    }
	
	static public GameID GAME_ID { get { return Instance.GAME_ID; } }
	static public string CM4_SERVER_HOST { get { return Instance.CM4_SERVER_HOST; } }
	static public string STATISTIC_HOST { get { return Instance.STATISTIC_HOST; } }
	static public string PUBLIC_DOMAIN_NAME { get { return Instance.PUBLIC_DOMAIN_NAME; } }
	static public string SCREENSHOT_URL { get { return Instance.SCREENSHOT_URL; } }
	static public string DOWNLOAD_APP_LINK { get { return Instance.DOWNLOAD_APP_LINK; } }
	static public string LOTTERY_HELP_DOMAIN { get { return Instance.LOTTERY_HELP_DOMAIN; } }
	static public string AUTOMATION_DOMAIN_NAME	{ get { return Instance.AUTOMATION_DOMAIN_NAME; } }
	static public string STORE_HOST { get { return Instance.STORE_HOST; } }
	static public string SUPPORT_DOMAIN_NAME { get { return Instance.SUPPORT_DOMAIN_NAME; } }
	static public string SUPPORT_EMAIL { get { return Instance.SUPPORT_EMAIL; } }
	static public Project.Replacement[] REPLACE_PRODUCT_ID { get { return Instance.REPLACE_PRODUCT_ID; } }
	static public string CLIPBOARD_NAME { get { return Instance.CLIPBOARD_NAME; } }
	static public string CLIPBOARD_KEY { get { return Instance.CLIPBOARD_KEY; } }
	static public string VERSION { get { return Instance.VERSION; } }
	static public string LOCALIZED_TITLE_NAME { get { return string.IsNullOrEmpty(Instance.TITLE_NAME) ? Instance.BUNDLE_ID.DisplayName : Language.Get(Instance.TITLE_NAME, false); } }
	static public string COMPANY_NAME { get { return Instance.COMPANY_NAME; } }
	static public string COPYRIGHTING { get { return Instance.COPYRIGHTING; } }
	static public string PROJECT_NAME { get { return Instance.PROJECT_NAME; } }
	static public string ITUNES_APP_ID { get { return Instance.ITUNES_APP_ID; } }
	static public string STATISTIC_PPID { get { return Instance.STATISTIC_PPID; } }
	static public string STATISTIC_SECRET_ID { get { return Instance.STATISTIC_SECRET_ID; } }
	static public string GOOGLE_ANALITICS { get { return Instance.GOOGLE_ANALITICS; } }
	static public string TAPJOY_APP_ID { get { return Instance.TAPJOY_APP_ID; } }
	static public string TAPJOY_APP_SECRET { get { return Instance.TAPJOY_APP_SECRET; } }
	static public string MAT_APP_ID { get { return Instance.MAT_APP_ID; } }
	static public string MAT_APP_SECRET { get { return Instance.MAT_APP_SECRET; } }
	static public string FLURRY_ID { get { return Instance.FLURRY_ID; } }
	static public string COOLDATA_APPKEY { get { return Instance.COOLDATA_APPKEY; } }
	static public string ADVENTIZE_APP_ID { get { return Instance.ADVENTIZE_APP_ID; } }
	static public string ADVENTIZE_APP_SECRET { get { return Instance.ADVENTIZE_APP_SECRET; } }
	static public string TUTORIAL_NAME { get { return Instance.TUTORIAL_NAME; } }
	static public string CLUB_NAME { get { return PROJECT_NAME + " Club"; } }
	static public string ADX_CLIENT_ID { get { return Instance.ADX_CLIENT_ID; } }
	static public string METRICS_URL { get { return Instance.METRICS_URL; } }
	static public string HOCKEY_APP_ID { get { return Instance.HOCKEY_APP_ID; } }
	static public string FYBER_APP_ID { get { return Instance.FYBER_APP_ID; } }
	static public string FYBER_SECURITY_TOKEN { get { return Instance.FYBER_SECURITY_TOKEN; } }
	static public string FYBER_APPLOVIN_KEY { get { return Instance.FYBER_APPLOVIN_KEY; } }
	static public string CLIENT_TYPE { get { return Instance.CLIENT_TYPE; } }
	static public int REMOTE_TYPE_ID { get { return Instance.REMOTE_TYPE_ID; } }
	static public long NEEDED_TOTAL_MEMORY { get { return Instance.NEEDED_TOTAL_MEMORY; } }
	static public string DOWNLOAD_OLD_VERSION_URL { get { return Instance.DOWNLOAD_OLD_VERSION_URL; } }
	static public bool IS_GPU_SUPPORTED { get { return !Regex.Match(SystemInfo.graphicsDeviceName, ".*adreno\\D*205(?(\\z)\\z|\\D+.*)", RegexOptions.IgnoreCase).Success; } }
	static public bool IS_MEMORY_TRIM_NEEDED { get { return NEEDED_TOTAL_MEMORY > 0; } }
	#endregion

	#region Login

    static public string LOGIN_PARAMS
    {
        get
        {
            string extended_params = "messaging,crosslogin,externalgames,authtokens,change_server,sticky_gifts,claim_bonuses,gift_offer";

            if (!RemoteConfig.DailyBonusUnavailable)
            {
                extended_params += ",daily_marathon";
            }

            if (RemoteConfig.DailyQuestsAvaliable)
            {
                extended_params += ",daily_quests";
            }

            if (OffersManager.IsSupportVideoOffers)
            {
                extended_params += ",videooffers";
            }

            if (!RemoteConfig.LotteryUnavailable)
            {
                extended_params += ",scratchlottery";
            }

            if (IS_POKER)
            {
                extended_params += ",texaspoker";
            }

            if (IS_ROULETTE)
            {
                extended_params += ",roulette,earlyspin";
            }

            if (IS_BLACKJACK)
            {
                extended_params += ",blackjack";
            }

            return string.Join(" ", new string[]
				{
	                "-V" + extended_params,
	                string.Format("-A{0}", HWUtils.getBundleIdentifier()),
	                string.Format("-Z{0}", WWW.EscapeURL(Account.instance.Magic)),
					string.Format("-v{0}", PROTOCOL_VERSION),
					string.Format("-q{0}", WWW.EscapeURL(HWUtils.getDeviceType())),
					string.Format("-U{0}", WWW.EscapeURL(HWUtils.getUDIDList(Account.instance.Magic))),
					string.Format("-m{0}", WWW.EscapeURL(HWUtils.getBundleVersion())),
					string.Format("-l{0}_{1}", HWUtils.getLanguageCode(), HWUtils.getCountryCode()),
					string.Format("-L{0}", Language.Current),
					string.Format("-e{0}", HWUtils.getTimeZone()),
				}
	            );
        }
    }
	#endregion

	#region games
	static public bool IS_ROULETTE 	{get { return Instance.GAME_ID == GameID.ROULETTE; } }
	static public bool IS_POKER 	{get { return Instance.GAME_ID == GameID.POKER; } }
	static public bool IS_BLACKJACK	{get { return Instance.GAME_ID == GameID.BLACKJACK; } }
	#endregion


	#region AvaibleLoginTypes
	static public bool 		IS_TANGO				{ get { return Instance.IS_TANGO; } }
	static public bool 		IS_ODNOKLASSNIKI		{ get { return Instance.IS_ODNOKLASSNIKI; } }

	static public string PPE_FIN_3_SPINS { get { return Instance.PPE_FIN_3_SPINS; } }
	static public string PPE_WIN_3_SPINS { get { return Instance.PPE_WIN_3_SPINS; } }

	#endregion

	#region SocialNetwork
	
	static public bool SUPPORT_FACEBOOK 	{ get { return !string.IsNullOrEmpty(Instance.FACEBOOK_APP_ID); } }
	static public string 	FACEBOOK_APP_ID 		{ get { return Instance.FACEBOOK_APP_ID; } }
	static public string 	FACEBOOK_APP_SUFFIX 	{ get { return Instance.FACEBOOK_APP_SUFFIX; } }
	static public string 	FACEBOOK_APP_SECRET 	{ get { return Instance.FACEBOOK_APP_SECRET; } }
	static public string 	TANGO_APP_ID 			{ get { return Instance.TANGO_APP_ID; } }
	static public string 	YAHOO_APP_ID 			{ get { return Instance.YAHOO_APP_ID; } }
	static public string 	AIPIN_QQ_APP_ID			{ get { return Instance.AIPIN_QQ_APP_ID; } }
	static public string 	IAPPPAY_APP_ID			{ get { return Instance.IAPPPAY_APP_ID; } }
	static public string 	IAPPPAY_APP_KEY			{ get { return Instance.IAPPPAY_APP_KEY; } }
	static public string 	ODNOKLASSNIKI_APP_ID	{ get { return Instance.ODNOKLASSNIKI_APP_ID; } }
	static public string 	ODNOKLASSNIKI_SCHEME	{ get { return Instance.ODNOKLASSNIKI_SCHEME; } }
	static public Project.UrlScheme[] URL_SCHEMES	{ get { return Instance.URL_SCHEMES; } }

	#endregion

	#region Project
	static public Type 						SPLASH_TYPE							{ get { return Instance.SPLASH_TYPE; } }
	static public string					DEFAULT_URL_SCHEME					{ get { Project.UrlScheme[] schemes = Instance.URL_SCHEMES; return (schemes == null || schemes.Length == 0) ? string.Empty : schemes[0].Scheme + "://"; } }
	static public string 					AVAIBLE_LOGIN_TYPES					{ get { return Instance.AVAIBLE_LOGIN_TYPES; } }
	static public bool						SUPPORT_VIP							{ get { return Instance.SUPPORT_VIP; } }
	static public bool						SUPPORT_MULTIVIEW					{ get { return MULTIVIEW_MODE != Project.MultiviewMode.Disable; } }
	static public Project.MultiviewMode		MULTIVIEW_MODE						{ get { return Instance.MULTIVIEW_MODE; } }
	static public bool 						SUPPORT_LOTTERY						{ get { return Instance.SUPPORT_LOTTERY; } }
	static public Project.SendChipsMode 	SEND_CHIPS_MODE						{ get { return Instance.SEND_CHIPS_MODE; } }
	static public bool 						SUPPORT_SUPPORT						{ get { return Instance.SUPPORT_SUPPORT; } }
	static public bool 						SUPPORT_OFFERWALL					{ get { return Instance.SUPPORT_OFFERWALL; } }	
	static public bool 						SUPPORT_VIDEOOFFERS					{ get { return Instance.SUPPORT_VIDEOOFFERS; } }	
	static public bool 						SUPPORT_DAILY_BONUS					{ get { return Instance.SUPPORT_DAILY_BONUS; } }
	static public bool 						SUPPORT_DAILYQUESTS					{ get { return Instance.SUPPORT_DAILYQUESTS; } }
	static public string 					PLAYPHONE_APP_SECRET				{ get { return Instance.PLAYPHONE_APP_SECRET; } }
	static public Project.Bundle[]			BUNDLES								{ get { return Instance.BUNDLES; } }
	static public Project.ContentProvider 	CONTENT_PROVIDER					{ get { return Instance.CONTENT_PROVIDER; } }
	static public Project.ContentProvider[] AVAILABLE_CONTENT_PROVIDERS			{ get { return Instance.AVAILABLE_CONTENT_PROVIDERS; } }
	static public string					GCM_SENDER_ID						{ get { return Instance.GCM_SENDER_ID; } }
	static public SharedPreferenceNames 	SHARED_PREFERENCE_NAMES				{ get { return Instance.SHARED_PREFERENCE_NAMES; } }
	static public string 					SITE_URL							{ get { return string.Format("{0}/?uid={1}", RemoteConfig.DomainName, Account.instance.ID); } }
	static public string 					RATE_ME_LINK						{ get	
		{ 
			const string web_link = "https://play.google.com/store/apps/details?id={0}";
			return HWUtils.IsGooglePlayInstalled() ? ("market://details?id=" + HWUtils.getBundleIdentifier()) : string.Format(web_link, HWUtils.getBundleIdentifier());
		}
	}
	#endregion
	
    private static bool? m_is_hd;

    static public bool IS_HD
    {
        get
        {
            if (m_is_hd == null)
            {
				switch (Instance.SUPPORT_DEFINITION) 
				{
				case Project.Definition.HD:
					m_is_hd = true;
					break;
				case Project.Definition.SD:
					m_is_hd = false;
					break;
				case Project.Definition.Both:
					m_is_hd = HWUtils.getDeviceDiagonal() >= 8.0f;
					break;
				}
            }

            return m_is_hd.Value;
        }
    }
	
	static public string PROTOCOL_VERSION	{ get { return "30"; } }


   public static int UPLOAD_AVATAR_SIZE
   {
	   get
	   {
		   return RemoteConfig.UploadAvatarSize;
	   }
   }

   public static int NICK_MAX_LENGTH
   {
	   get
	   {
		   return 11;
	   }
   }


   public static int MULTIVIEW_LEVEL_RESTRICTION
   {
	   get
	   {
		   return Instance.MULTIVIEW_LEVEL_RESTRICTION;
	   }
   }

   public static bool MULTIVIEW_DEFAULT_STATE
   {
	   get
	   {
		   return Instance.MULTIVIEW_DEFAULT_STATE;
	   }
   }

   private static bool? m_support_stencil;

   public static bool SUPPORT_STENCIL_BUFFER
   {
	   get
	   {
		   if (m_support_stencil == null)
		   {
			   m_support_stencil = (SystemInfo.supportsStencil == 1);
			   Print.Log("Support stencil: " + (m_support_stencil.Value));
		   }

		   return m_support_stencil.Value;
	   }
   }

   public static bool LOW_HARDWARE
   {
	   get
	   {
		   if (m_low_hardware == null)
		   {
			   Print.Log("Fillrate: " + SystemInfo.graphicsPixelFillrate + " ShaderLevel " + SystemInfo.graphicsShaderLevel);
			   m_low_hardware = true; 
		   }
		   return m_low_hardware.Value;
	   }
   }

	static private bool? m_low_hardware;
}
