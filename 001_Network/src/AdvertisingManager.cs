/*
 * Fetches advertising banners from a remote ad service, caches one parsed Ad per screen location,
 * and builds their UI nodes on request. A caller first calls RequestNewAd, which either reuses the
 * cached Ad or starts the LoadAd coroutine. LoadAd builds the query URL from banner metrics,
 * downloads JSON, turns it into an Ad of Banner objects through ParseAd and ParseBanner, stores it
 * in m_Ads, and fires the callback once at least one banner is parsed. CreateAdView later asks the
 * cached Ad to draw itself, with the caller's handler supplying a parent node for root banners.
 * Banners report closes back to their Ad, which hides the node and passes the PlaceID to the
 * caller's close delegate. The parsers read the logging flag through the static instance, so Awake
 * must have run first.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using AltLinq;

public class AdvertisingManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the parsing helpers and Banner.DebugInfo read
    /// m_Logging through it, so they need a live component.
    /// </summary>
    public static AdvertisingManager instance = null;
    
    #region SERIALIZE
    
    /// <summary>
    /// When true, parse steps and lookups with missing or unparsable keys are written to the log.
    /// </summary>
    [SerializeField] bool m_Logging;
    
    #endregion

    #region PROPERTIES
    
    public bool Logging { get { return m_Logging; } set { m_Logging = value; } }
    
    /// <summary>
    /// Maps each AdLocation to the location string sent in the request URL; Awake fills it for all
    /// four locations.
    /// </summary>
    Hashtable m_AdTypeMap = new Hashtable();
    /// <summary>
    /// Cache of the last parsed Ad per AdLocation; a location maps to null while no Ad is loaded or
    /// while a reload is under way.
    /// </summary>
    Hashtable m_Ads = new Hashtable();
    
    #endregion

    #region INTERFACE
    
    /// <summary>
    /// Registers the singleton and fills the location map, so GetAdRequestUrl can find a location
    /// string for every request.
    /// </summary>
    void Awake()
    {
        instance = this;
        
        m_AdTypeMap[AdLocation.LOBBY] = "poker.lobby";
        m_AdTypeMap[AdLocation.OBSERVER] = "poker.game.observer";
        m_AdTypeMap[AdLocation.PLAYER] = "poker.game.player";
        m_AdTypeMap[AdLocation.BUTTONS] = "poker.game.buttons";
    }

    void OnDestroy()
    {
        instance = null;
    }
    
    /// <summary>
    /// Ensures an Ad is loaded for the location and calls _Return when usable banners are ready.
    /// The screen rect is always appended as a 'screen_rect' metric, which also changes the
    /// caller's list. A missing, empty, expired or spent one-time Ad is dropped and reloaded, and
    /// _Return then runs later from LoadAd. A cached Ad that still counts as valid fires _Return at
    /// once. A cached Ad that needs no reload but has an invalidated banner gets no callback.
    /// </summary>
    public void RequestNewAd(AdLocation _AdLocation, List<BannerMetrics> _BannerMetrics, Action _Return)
    {
        if (_BannerMetrics == null)
            _BannerMetrics = new List<BannerMetrics>();
        
        //frame
        _BannerMetrics.Add(new BannerMetrics(UICamera.viewPort, "screen_rect"));
        
        if (NeedRealodAd(PrefetchAd(_AdLocation)))
        {
            // Clearing the cache first means CreateAdView draws nothing until the new response has
            // been parsed.
            m_Ads[_AdLocation] = null;
            
            StartCoroutine(LoadAd(_AdLocation, _BannerMetrics, _Return));
        }
        else if (AdIsValid(PrefetchAd(_AdLocation)))
        {
            if (_Return != null)
                _Return();
        }
    }
    
    /// <summary>
    /// Builds the cached Ad's UI and returns one node per banner, or an empty list when nothing is
    /// cached. The delegates are stored on the Ad before drawing, so creation callbacks fired
    /// during Create already reach _OnCreate. Banners drawn earlier from the same Ad also use the
    /// newly set close delegate.
    /// </summary>
    public List<UINode> CreateAdView(GetGroupForBannerHandler _Handler, Rect _Rect, AdLocation _Location, Action<string> _OnCreate, Action<string> _CloseAd)
    {
        List<UINode> nodes = new List<UINode>();
        
        Ad ad = PrefetchAd(_Location);

        if (ad != null)
        {
            ad.CloseDelegate = _CloseAd;
            ad.CreateDelegate = _OnCreate;
            nodes = ad.Create(_Handler, "AD", _Rect);
        }
        
        return nodes;
    }

    /// <summary>
    /// Loads the ad if needed, then opens it full-screen in a modal dialog once banners are
    /// available.
    /// </summary>
    public void RequestAndShowInterstitial(AdvertisingManager.AdLocation _Location)
    {
        this.RequestNewAd(_Location, null, ()=>
        {
            ShowInterstitial(_Location);
        });
    }

    public bool AdIsValid(AdLocation _AdLocation, string _PlaceID)
    {
        return AdIsValid(PrefetchAd(_AdLocation), _PlaceID);
    }

    /// <summary>
    /// Without a PlaceID, the Ad is valid only if it has banners and none is invalidated; with a
    /// PlaceID, a single matching banner that is not invalidated is enough. For example, an Ad with
    /// banners A (invalidated) and B returns false with no PlaceID, false for A and true for B.
    /// </summary>
    public bool AdIsValid(Ad _Ad, string _PlaceID = null)
    {
        if (string.IsNullOrEmpty(_PlaceID))
        {
            return _Ad != null &&
                _Ad.Banners.Count > 0 &&
                    !_Ad.Banners.Any(_Banner=>_Banner.Invalidated);
        }
        else
        {
            if (_Ad != null && _Ad.Banners.Count > 0)
            {
                foreach (Banner banner in _Ad.Banners)
                {
                    if (banner.PlaceID == _PlaceID && !banner.Invalidated)
                        return true;
                }
            }
            
            return false;
        }
    }
    
    #endregion

    #region INTERNAL
    
    /// <summary>
    /// Size of a 4:3 box that takes 80% of the shorter viewport side. A 1920x1080 landscape
    /// viewport gives height 864 and width 1152; a 1080x1920 portrait one gives width 864 and
    /// height 648.
    /// </summary>
    Vector2 InterstitialSize
    {
        get
        {
            float ar = 4.0f / 3.0f;
            float sizeFactor = 0.8f;

            {
                if (UICamera.viewPort.height < UICamera.viewPort.width)
                {
                    float height = sizeFactor * UICamera.viewPort.height;
                    return new Vector2(ar * height, height);
                }
                else
                {
                    float width = sizeFactor * UICamera.viewPort.width;
                    return new Vector2(width, width / ar);
                }
            }
        }
    }

    /// <summary>
    /// Draws the location's Ad into a modal dialog covering the viewport. Each call of the handler
    /// from the Ad's drawing code creates a parentless linker node and a modal dialog whose content
    /// callback returns that linker. It then hands the linker back as the banner's parent. The
    /// dialog variable holds the last dialog created, and the close delegate removes it when a
    /// banner is closed.
    /// </summary>
    private void ShowInterstitial(AdLocation _Location)
    {
        UIDialog dialog = null;
        
        this.CreateAdView(( R, P )=>
        {
            //make container for ad
            UINode linker = UINode.Create(null, "ad_linker", R, false);
            
            dialog = UIDialogModal.Instantiate("ad_modal", R, (Rect _ModalRect) =>
            {
                return linker;
            },
            UIDialogModal.PropertyFlag.CloseOnBackClick|
            UIDialogModal.PropertyFlag.CloseOnClick|
            UIDialogModal.PropertyFlag.Modal);
            
            return linker;
        }, 
        UICamera.viewPort,
        _Location, null,
        ( PlaceID )=>
        {
            if (dialog.IsNotNULL()) 
                dialog.Remove();
        });
    }

    /// <summary>
    /// Returns the cached Ad for the location, or null. An absent key is first inserted with a null
    /// value, so the location is known to m_Ads afterwards.
    /// </summary>
    private Ad PrefetchAd(AdLocation _AdLocation)
    {
        if (!m_Ads.Contains(_AdLocation))
        {
            m_Ads[_AdLocation] = null;
        }

        return m_Ads[_AdLocation] as Ad;
    }

    /// <summary>
    /// Builds the fetch URL. Each metric becomes a query pair named after SpecificLocation, with
    /// the rect's x, y, width and height cut to integers; a screen metric of (0, 0, 1920.5, 1080)
    /// yields '&amp;screen_rect=0,0,1920,1080'. The location string comes from m_AdTypeMap, and the
    /// shared parameters from Utility.GetRequestParams are appended last.
    /// </summary>
    private string GetAdRequestUrl(AdLocation _AdLocation, List<BannerMetrics> _BannerMetrics)
    {
        StringBuilder bannerMetrics = new StringBuilder();
        
        foreach (BannerMetrics metric in _BannerMetrics)
        {
            string res = string.Format("{0},{1},{2},{3}", (int)metric.Rect.x, (int)metric.Rect.y, (int)metric.Rect.width, (int)metric.Rect.height);
            bannerMetrics.Append(string.Format("&{0}={1}", metric.SpecificLocation, res));
        }
        
        string url = string.Format("https://ads.{0}/ad/?c=fetch6&format=json&location={1}{2}&pixelSize={3}&{4}",
                                    AppConfig.AUTOMATION_DOMAIN_NAME,
                                   m_AdTypeMap[_AdLocation],
                                   bannerMetrics.ToString(),
                                   UICamera.pixelSize,
                                   Utility.GetRequestParams(true));

        return url;
    }

    private IEnumerator LoadAd(AdLocation _AdLocation, List<BannerMetrics> _BannerMetrics, Action _Return)
    {
        string url = GetAdRequestUrl(_AdLocation, _BannerMetrics);
        // Only spaces are escaped; other characters in the metric names or parameters go into the
        // URL as built.
        url = url.Replace(" ", "%20");
        
        WWW request = null;
        // Waits for the GET to finish; the callback stores the finished WWW so it can be read
        // after the yield.
        yield return HttpManager.GETCoroutine(
            "advertise",
            url,
            _www=>
            {
                request = _www;
            },
            false);
        
        // On success, the parsed Ad replaces the cache only when parsing returned an Ad, and
        // _Return runs only when that Ad holds at least one banner. On a parse failure or a
        // network error, the cache stays null as set by RequestNewAd, and _Return is not called.
        if (string.IsNullOrEmpty(request.error))
        {
            Ad banner = ParseAd(_AdLocation, request.text);

            if (banner != null)
                m_Ads[_AdLocation] = banner;

            if(banner == null)
            {
                Print.Log("Cannot parse banner info: " + request.text);
            }
            else if (banner.Banners.Count > 0)
            {
                if (_Return != null)
                    _Return();
            }
        }
        else
        {
            Print.LogError("Cannot load banner: " + request.error);
        }
    }

    /// <summary>
    /// Expects a JSON object whose 'apps' array holds one object per banner; for example, an 'apps'
    /// array of two objects gives an Ad with two banners. A missing 'apps' key returns null. Any
    /// exception, such as from unparsable text or a bad cast, is logged and also yields null, so a
    /// partly parsed Ad is not returned.
    /// </summary>
    private Ad ParseAd( AdLocation _AdLocation, string _Src )
    {
        try
        {
            if(instance.m_Logging)
                Print.Log(string.Format("Try to parse banners: {0}", _Src));
            
            Ad ad = Ad.Instantiate(_AdLocation);
            IDictionary obj = (IDictionary)MiniJSON.Deserialize( _Src );
            IList list = (IList)obj["apps"];
            
            if (list == null)
                return null;//banners not found
            
            foreach (IDictionary item in list)
            {
                ad.AddBanner( ParseBanner(item, _AdLocation) );
            }
                
            return ad;
        }
        catch(Exception ex)
        {
            Print.Log(string.Format("Can't load data, place: {0}, response: {1}, error: {2}", _AdLocation, _Src, ex.Message));
            return null;
        }
    }

    /// <summary>
    /// Turns one JSON object into a Banner, filling every field from its key or a default through
    /// the typed getters. StartTIme is stamped with the current Time.time, which NeedRealodAd uses
    /// as the start of the cache period. Frame is on for every location except BUTTONS. BannerType
    /// stays NONE unless 'type' is exactly 'label', and 'extended' children are parsed recursively
    /// by the same rules.
    /// </summary>
    private Banner ParseBanner( IDictionary _Obj, AdLocation _AdLocation )
    {
        Banner banner = new Banner()
        {
            PlaceID = GetString(_Obj, "placeID", string.Empty),
            Cost = GetFloat(_Obj, "cost", -1.0f),
            Icon = GetString(_Obj, "icon", string.Empty),
            Name = GetString(_Obj, "name", string.Empty),
            Url = GetString(_Obj, "url", string.Empty),
            ChipBonus = GetDouble(_Obj, "chips_bonus", -1),
            Desc = GetString(_Obj, "desc", string.Empty),
            AltBg = GetString(_Obj, "alt_bg", string.Empty),
            CacheInterval = GetFloat(_Obj, "cacheInterval", 0.0f),
            BgColor = Utility.Str2Color(GetString(_Obj, "bg_color", "#00000000")),
            OneTime = GetBool(_Obj, "onetime", false),
            BannerRect = new Rect(GetFloat(_Obj, "left", 0.0f),
                                  GetFloat(_Obj, "top", 0.0f),
                                  GetFloat(_Obj, "width", 0.0f),
                                  GetFloat(_Obj, "height", 0.0f)),
            Rotate = GetFloat(_Obj, "rotate", 0.0f),
            BannerType = Banner.Type.NONE,
            StartTIme = Time.time,
            Closeable = GetBool(_Obj, "closeable", false),
            Frame = _AdLocation != AdLocation.BUTTONS,
            Invalidated = false,
        };
        
        //label
        if (GetString(_Obj, "type", string.Empty).Equals("label"))
        {
            banner.BannerType = Banner.Type.LABEL;
            banner.FontName = GetString(_Obj, "font", string.Empty);
            // Doubles the requested size: fontsize 12 becomes 24, and a missing or non-integer
            // value gives the default 8, so 16.
            banner.FontSize = GetInt(_Obj, "fontsize", 8) * 2;
            banner.Text = GetString(_Obj, "text", string.Empty);
            banner.TextColor = Utility.Str2Color(GetString(_Obj, "textcolor", "#FFFFFFFF"));
            string alg = GetString(_Obj, "textalignment", "left");
            // Any other alignment text leaves Alignment at its default, TextAlignment.Left.
            switch (alg)
            {
            case "left":
                banner.Alignment = TextAlignment.Left;
                break;
            case "center":
                banner.Alignment = TextAlignment.Center;
                break;
            case "right":
                banner.Alignment = TextAlignment.Right;
                break;
            }
            banner.ShadowColor = Utility.Str2Color(GetString(_Obj, "shadowcolor", "#00000000"));
            banner.ShadowOffset = GetFloat(_Obj, "shadow_offset", 0.0f);
        }
        
        // A non-list 'extended' value throws on this cast, outside the inner try, so ParseAd's
        // catch drops the whole Ad.
        IList extended = (IList)_Obj["extended"];
        int index = 0;
            
        if (extended != null)
        {
            // An exception while parsing a child stops the loop but keeps the children already
            // added; index then names the first child that failed.
            try
            {
                foreach (IDictionary item in extended)
                {
                    banner.Extended.Add( ParseBanner( item, _AdLocation ) );
                    
                    ++index;
                }
            }
            catch
            {
                if(instance.m_Logging)
                    Print.Log(string.Format("Can't find extended in index {0}, extended: {1}", index, extended.ToString()));
            }
        }
        
        banner.DebugInfo();
        
        return banner;
    }

    /// <summary>
    /// Decides whether the cached Ad must be fetched again, reading the timing and one-time rules
    /// from the first banner only. CacheInterval is in minutes: with CacheInterval 2 and StartTIme
    /// 100, a check at Time.time 221 gives 121 &gt; 120, so a reload. With the default 0, any check
    /// after the parse time triggers a reload. A one-time Ad is reloaded as soon as any banner is
    /// invalidated.
    /// </summary>
    private bool NeedRealodAd(Ad _Ad)
    {
        if ( _Ad == null )
                return true;
            
        if ( _Ad.Banners.Count == 0 )
            return true;
        
        if (Time.time - _Ad.Banners[0].StartTIme > _Ad.Banners[0].CacheInterval * 60.0f)
            return true;
        
        if (_Ad.Banners[0].OneTime)
        {
            if (_Ad.Banners.Any(_Banner=>_Banner.Invalidated))
                return true;
        }

            
        return false;
    }

    /// <summary>
    /// The dictionaries from MiniJSON give null for a missing key, so missing keys and explicit
    /// JSON nulls both fall back to _Default. Any other value is returned as its ToString text.
    /// </summary>
    private string GetString (IDictionary _Obj, string _Key, string _Default)
    {
        object obj = _Obj[_Key];
        if ( obj != null )
            return obj.ToString();
        if (instance.m_Logging)
            Print.Log(string.Format("Can't parse JSONObject to STRING with key: {0}, value: {1}", _Key, obj == null ? null : obj.ToString(), _Obj.ToString()));
        return _Default;
    }

    /// <summary>
    /// Parses the value's text with int.TryParse under the current culture; a JSON number with a
    /// fraction, such as 12.5, fails and gives _Default.
    /// </summary>
    private int GetInt(IDictionary _Obj, string _Key, int _Default)
    {
        int value = 0;
        object obj = _Obj[_Key];
        if ( obj != null && int.TryParse(obj.ToString(), out value) )
            return value;
        if (instance.m_Logging)
            Print.Log(string.Format("Can't parse JSONObject to INT with key: {0}, value: {1}, obj: {2}", _Key, obj == null ? null : obj.ToString(), _Obj.ToString()));
        return _Default;
    }

    /// <summary>
    /// Uses the invariant culture, so '1.5' reads as 1.5 under any device locale; NumberStyles.Any
    /// also accepts thousands separators and currency signs.
    /// </summary>
    private float GetFloat(IDictionary _Obj, string _Key, float _Default)
    {
        float value = 0;
        object obj = _Obj[_Key];
        if ( obj != null && float.TryParse(obj.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value) )
            return value;
        if (instance.m_Logging)
            Print.Log(string.Format("Can't parse JSONObject to FLOAT with key: {0}, value: {1}, obj: {2}", _Key, obj == null ? null : obj.ToString(), _Obj.ToString()));
        return _Default;
    }

    /// <summary>
    /// Same rules as GetFloat, at double precision; ParseBanner uses it for chips_bonus.
    /// </summary>
    private double GetDouble(IDictionary _Obj, string _Key, double _Default)
    {
        double value = 0;
        object obj = _Obj[_Key];
        if ( obj != null && double.TryParse(obj.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value) )
            return value;
        if (instance.m_Logging)
            Print.Log(string.Format("Can't parse JSONObject to DOUBLE with key: {0}, value: {1}, obj: {2}", _Key, obj == null ? null : obj.ToString(), _Obj.ToString()));
        return _Default;
    }

    /// <summary>
    /// Reads the flag as an integer where any value above zero is true: 1 gives true, while 0 or -3
    /// give false. Text that is not an integer gives _Default; this includes a JSON true, which
    /// arrives here as the text 'True'.
    /// </summary>
    private  bool GetBool(IDictionary _Obj, string _Key, bool _Default)
    {
        int value;
        object obj = _Obj[_Key];
        if ( obj != null && int.TryParse(obj.ToString(), out value) )
            return value > 0;
        if (instance.m_Logging)
            Print.Log(string.Format("Can't parse JSONObject to BOOL with key: {0}, value: {1}, obj: {2}", _Key, obj == null ? null : obj.ToString(), _Obj.ToString()));
        return _Default;
    }
    
    #endregion

    #region SUPPORT_TYPES
    
    /// <summary>
    /// Screen placements an Ad can be requested for. Each has a location string in m_AdTypeMap and
    /// decides how Ad.Create lays banners out.
    /// </summary>
    public enum AdLocation
    {
        LOBBY,
        OBSERVER,
        PLAYER,
        BUTTONS
    }
    
    /// <summary>
    /// One ad unit parsed from the response, which may carry nested Extended banners drawn inside
    /// it. It builds its own node tree when created, opens Url on click, and reports closes to the
    /// Ad that drew it.
    /// </summary>
    public class Banner
    {
        public enum Type {
            NONE,
            LABEL,
            APPLIST
        }
        
        
        public string PlaceID { get; set; }
        /// <summary>
        /// Set when the banner is drawn; stays null if the handler returned no group.
        /// </summary>
        public UINode Node { get; private set; }
        public float Cost { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public double ChipBonus { get; set; }
        public string Desc { get; set; }
        
        public string AltBg { get; set; }
        public bool Closeable { get; set; }
        public bool Frame { get; set; }
        /// <summary>
        /// Minutes the parsed Ad stays fresh, measured from StartTIme.
        /// </summary>
        public float CacheInterval { get; set; }

        public Color BgColor { get; set; }
        /// <summary>
        /// When set, a click with a Url invalidates and closes the banner, and NeedRealodAd
        /// refetches once any banner is invalidated.
        /// </summary>
        public bool OneTime { get; set; }
        
        /// <summary>
        /// Set by a one-time click or by the close button; AdIsValid rejects invalidated banners.
        /// </summary>
        public bool Invalidated { get; set; }
        
        /// <summary>
        /// Offset and size from the response. Root banners add its position to the rect they are
        /// given, while nested ones use it as is inside their parent node.
        /// </summary>
        public Rect BannerRect { get; set; }
        public float Rotate { get; set; }
        
        public Banner.Type BannerType { get; set; }
        
        //label
        public string FontName { get; set; }
        public int FontSize { get; set; }
        
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment Alignment { get; set; }
        
        public Color ShadowColor { get; set; }
        public float ShadowOffset { get; set; }
        
        /// <summary>
        /// Time.time at parse, the start of the cache period.
        /// </summary>
        public float StartTIme {get;set;}
        
        public List<Banner> Extended = new List<Banner>();
        
        /// <summary>
        /// Ad that drew this banner; Close reports to it.
        /// </summary>
        AdvertisingManager.Ad m_Ad;

        /// <summary>
        /// Unhooks the node's remove event; runs from DestroyNode when the node is removed.
        /// </summary>
        public void DoDestroy()
        {
            Node.OnRemove -= DestroyNode;
        }

        /// <summary>
        /// Logs the parsed fields only when the manager's logging flag is on.
        /// </summary>
        public void DebugInfo()
        {
            if (instance.m_Logging == false)
                return;
            
            Print.Log(string.Format
            (
                "Banner data {0}\ncost: {1}, \nicon: {2}, \nname: {3}, \nurl: {4}, \nchipbonus: {5}, \ndesc: {6}, \naltbg: {7}",
                string.Empty, this.Cost, Icon, Name, Url, ChipBonus, Desc, AltBg
            ));
            Print.Log(string.Format(
                "\nCacheInterval: {0}, \nBgColor: {1}, \nOneTime: {2}, \nBannerRecrt: {3}, \nRotate: {4}",
                CacheInterval, BgColor, OneTime, BannerRect, Rotate));
        }
        
        /// <summary>
        /// Places the banner and builds its nodes under the group the handler returns for the
        /// banner rect and PlaceID; a null group skips the banner. With _Rect at (100, 50) and
        /// BannerRect (10, 20, 300, 80), a root banner gets (110, 70, 300, 80), while a nested one
        /// keeps (10, 20, 300, 80) inside its parent node. Only root banners report creation to the
        /// Ad, so nested ones do not reach the create delegate.
        /// </summary>
        public void Create(GetGroupForBannerHandler _Handler, string _ID, Rect _Rect, bool _Root, Ad _Ad)
        {
            m_Ad = _Ad;
            
            Rect paddingRect = 
                _Root ?
                    new Rect(
                        _Rect.x + BannerRect.x,
                        _Rect.y + BannerRect.y,
                        BannerRect.width,
                        BannerRect.height) :
                    BannerRect;
            
            if (_Root)
            {
                var group = _Handler(paddingRect, PlaceID);
                
                if (group.IsNULL())
                {
                    return;
                }

                this.Create(group, _ID, paddingRect, true);

                m_Ad.OnCreateBanner(this);
            }
            else
            {
                var group = _Handler(paddingRect, PlaceID);
                
                if (group.IsNULL())
                {
                    return;
                }

                this.Create(group, _ID, paddingRect, false);
            }
        }
        
        /// <summary>
        /// Handler passed to nested banners: it ignores its arguments and returns this banner's
        /// node, so children are drawn inside it.
        /// </summary>
        UINode GetNode( Rect _Rect, string _PlaceID)
        {
            return Node;
        }

        void DestroyNode( UINode _Object )
        {
            DoDestroy();
        }
        
        /// <summary>
        /// Builds the banner's node tree in this order: background, then label or app content by
        /// BannerType, then nested banners, then a frame for plain framed or closeable banners.
        /// After those come a click area over the full rect and, for closeable banners, a 50x50
        /// close button. All children use local coordinates starting at zero.
        /// </summary>
        void Create(UINode _Group, string _ID, Rect _Rect, bool _Root)
        {
            Node = UINode.Create(_Group, "adnode", _Rect, false);
            Node.OnRemove += DestroyNode;
            
            //frame
            Rect paddingRect = new Rect(
                0.0f,
                0.0f,
                _Rect.width,
                _Rect.height);
            
            // Closeable banners use the window style and others the frame style, each with an HD
            // variant.
            UIStyle frameStyle = Closeable ?
                    UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window") :
                    UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame");

                
            this.DrawBg(Node, _ID, paddingRect);

            if (BannerType == Banner.Type.APPLIST)
            {
                this.DrawIconWithDesc(Node, _ID, paddingRect);
            }
            if (BannerType == Banner.Type.LABEL)
            {
                this.DrawLabel(Node, _ID, paddingRect);
            }
                        
            this.DrawExtended(Node, _ID, paddingRect);
            
                    
            {
                if (BannerType == Banner.Type.NONE)
                    if (Frame || Closeable)
                    {
                        // The callback pads the node's local rect by the style and clamps it to at
                        // least the sprite size, so a padded 40x30 rect against a 64x64 sprite
                        // becomes 64x64.
                        UIResizableNode.Create(Node, "ResizableNode", paddingRect, _Node =>
                        {
                            Rect frameRect = frameStyle.AddPaddingToRect(_Node.RectInLCS, UIStyleStateType.Normal);
                    
                            frameRect.width = Mathf.Max(frameStyle.SpriteSize.width, frameRect.width);
                            frameRect.height = Mathf.Max(frameStyle.SpriteSize.height, frameRect.height);
                        
                            UIFrame.Create(_Node, "frame", frameRect, frameStyle);
                        });
                    }
            }
           
            UIButton.Create(
                Node, "adbutton",
                paddingRect, string.Empty,
                UIStyle.none,
                () =>
                {
                    // Clicks do nothing without a Url; a one-time banner is invalidated and hidden
                    // before the Url is opened.
                    if (string.IsNullOrEmpty(Url) == false)
                    {
                        if (OneTime)
                        {
                            this.Invalidated = true;
                            this.Close();
                        }
                        this.ProcessUrl();
                    }
                }
            );
            
            if (Closeable)
            {
                // Placed at (width - 50, height - 50) in the node's local space; closing also
                // invalidates the banner, so AdIsValid rejects it afterwards.
                UIButton.Create(
                    Node, "close_button",
                    new Rect(_Rect.width - 50.0f, _Rect.height - 50.0f, 50.0f, 50.0f),
                    string.Empty, UIStyle.none,
                    () =>
                    {
                        this.Invalidated = true;
                        this.Close();
                    }
                );
            }
        }

        /// <summary>
        /// Draws a solid tint in BgColor, then loads AltBg asynchronously into a clipped,
        /// scale-to-fill image. The root node is created up front so the loaded texture has a place
        /// to go. The callback checks that the node still exists, since the banner may have been
        /// removed while loading.
        /// </summary>
        void DrawBg(UINode _Group, string _ID, Rect _Rect)
        {
            UIImage.Create(
                _Group, "bg_solid",
                _Rect,
                UIRender.GetStyle("white_pattern")).Color = BgColor;
            
            UINode bgRoot = UINode.Create(_Group, "bg_alt_root", _Rect, false);

            if (string.IsNullOrEmpty(AltBg) == false)
            {
                AtlasManager.Instance.LoadTextureOrGetFromCache(new ImageRequest(AltBg, WebImageScale.HALF),
                    _Texture =>
                    {
                        if(bgRoot.IsNotNULL())
                        {
                            UINode clip = UINode.Create(bgRoot, "bg_clip", bgRoot.RectInLCS, false);
                            clip.EnableAttribute(UIAttributeClipping.ID, true);

                            UITextureImage.Create(
                                clip, "bg_alt",
                                clip.RectInLCS,
                                _Texture,
                                UIScaleMode.ScaleToFill);
                        }

                    }
                );
            }
        }
        
        /// <summary>
        /// Draws the icon over the whole rect and the label text in that same rect, since
        /// iconAdvanceX is zero. The text is Name and Cost, then Desc on the next line, with the
        /// cost left out when negative, so the default -1 yields just the name and the description.
        /// </summary>
        void DrawIconWithDesc(UINode _Group, string _ID, Rect _Rect)
        {
            //icon
            float iconAdvanceX = 0.0f;
            if (string.IsNullOrEmpty(Icon) == false)
            {
                UIWebImage.Create(
                    _Group, "icon_with_desc",
                    _Rect,
                    AtlasManager.Instance.PrefetchAdBanner(Icon),
                    false, true, UIScaleMode.PixelPerfect, UIReflectType.None);
            }
            //desc
            Rect lblRect = new Rect(_Rect.x + iconAdvanceX, _Rect.y, _Rect.width, _Rect.height);
            string lblText = string.Format("{0} {1}\n{2}", Name, this.Cost < 0 ? string.Empty : this.Cost.ToString(), Desc);
            UIText.Create(_Group, "label", lblRect, lblText, UIRender.GetStyle("AdvertizeDesc"));
        }
        
        /// <summary>
        /// Applies FontSize to the 'AdvertizeDesc' style and maps Alignment to a vertically
        /// centered anchor, then draws Text tinted with TextColor.
        /// </summary>
        void DrawLabel(UINode _Group, string _ID, Rect _Rect)
        {
            Rect lblRect = new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height);
            string lblText = string.Format("{0}", Text);
            UIStyle lblStyle = UIRender.GetStyle("AdvertizeDesc");
            lblStyle.FontSize = FontSize;
            switch (Alignment)
            {
                case TextAlignment.Left:
                    lblStyle.Alignment = TextAnchor.MiddleLeft;
                    break;
                case TextAlignment.Center:
                    lblStyle.Alignment = TextAnchor.MiddleCenter;
                    break;
                case TextAlignment.Right:
                    lblStyle.Alignment = TextAnchor.MiddleRight;
                    break;
            }
            UIText.Create(_Group, "label", lblRect, lblText, lblStyle).Color = TextColor;
        }
            
        /// <summary>
        /// Draws each nested banner inside this node with ids numbered from 1, such as
        /// 'AD.banner_1.banner_info_1'. It passes the same Ad, so closes from nested banners reach
        /// it too.
        /// </summary>
        void DrawExtended(UINode _Group, string _ID, Rect _Rect)
        {
            int index = 0;
            foreach (Banner banner in Extended)
            {
                banner.Create(GetNode, _ID + ".banner_info_" + (++index), _Rect, false, m_Ad);
            }
        }

        /// <summary>
        /// Records the click in statistics before opening the link.
        /// </summary>
        void ProcessUrl()
        {
            StatisticManager.LogAdvertizeBannerClicked(Url);
            GameManager.instance.OpenURL(Url, true, false);
        }
        
        /// <summary>
        /// Does nothing for a banner that was never drawn, since m_Ad is set only in Create.
        /// </summary>
        void Close()
        {
            if (m_Ad != null)
            {
                m_Ad.Close(this);
            }
        }
    }
    
    /// <summary>
    /// Holds the banners parsed for one location and lays them out according to AdLocation. It also
    /// keeps the caller's create and close delegates, which its banners invoke through
    /// OnCreateBanner and Close.
    /// </summary>
    public class Ad
    {
        public List<Banner> Banners = new List<Banner>();
        
        public float Width { get; private set; }
        public float Height { get; private set; }
        public AdLocation AdLocation { get; set; }
        
        Action<string> m_CloseAd;
        public Action<string> CloseDelegate { set { m_CloseAd = value; } }
        
        Action<string> m_Created;
        public Action<string> CreateDelegate { set { m_Created = value; } } 
        
        public static Ad Instantiate(AdLocation _AdLocation)
        {
            return new Ad()
            {
                AdLocation = _AdLocation
            };
        }
        
        public void AddBanner(Banner _Banner)
        {
            Banners.Add(_Banner);
        }
        
        /// <summary>
        /// LOBBY, OBSERVER and PLAYER draw each banner through the caller's handler; BUTTONS draws
        /// them as one draggable strip. The result has one entry per banner in order. A banner
        /// whose group was null contributes its existing Node, which is null if it was never drawn.
        /// </summary>
        public List<UINode> Create(GetGroupForBannerHandler _Handler, string _ID, Rect _Rect)
        {
            switch (AdLocation)
            {
                case AdLocation.LOBBY:
                    this.DrawEmbeddedBanner(_Handler, _ID, _Rect);
                    break;
                case AdLocation.OBSERVER:
                    this.DrawEmbeddedBanner(_Handler, _ID, _Rect);
                    break;
                case AdLocation.PLAYER:
                    this.DrawEmbeddedBanner(_Handler, _ID, _Rect);
                    break;
                case AdLocation.BUTTONS:
                    this.DrawAppList(_Handler, _ID, _Rect);
                    break;
            }

            return Banners.Select(b => b.Node).ToList();
        }

        public void OnCreateBanner(Banner _Banner)
        {
            if (m_Created != null)
                m_Created(_Banner.PlaceID);
        }

        /// <summary>
        /// Hides rather than destroys the node, then tells the caller which PlaceID closed.
        /// </summary>
        public void Close(Banner _Banner)
        {
            if (_Banner.Node.IsNotNULL())
                _Banner.Node.gameObject.SetActive(false);
            
            if (m_CloseAd != null)
                m_CloseAd(_Banner.PlaceID);
        }

        /// <summary>
        /// Puts all banners into one draggable node under the group the handler returns for the
        /// first banner's PlaceID. Banners are placed left to right by width: widths 120, 120 and
        /// 200 start at x 0, 120 and 240, each then shifted by its own BannerRect offset. Clipping
        /// is enabled on the draggable, and its movable node is then bounded to its children's
        /// rects.
        /// </summary>
        void DrawAppList(GetGroupForBannerHandler _Handler, string _ID, Rect _Rect)
        {
            UIDraggable draggable = UIDraggable.Create(
                _Handler(_Rect, Banners != null && Banners.Count > 0 ? Banners[0].PlaceID : string.Empty),
                "drug",
                _Rect,
                new Vector2(1.0f, 0.0f),
                false);
            
            float advanceX = 0.0f;
            
            foreach (Banner banner in Banners)
            {
                banner.Create(
                    (_R,_P)=>
                    {
                        return draggable.Movable;
                    },
                    _ID + ".banner",
                    new Rect(advanceX, 0.0f, banner.BannerRect.width, banner.BannerRect.height),
                    true,
                    this);
                
                advanceX += banner.BannerRect.width;
            }

            draggable.EnableAttribute(UIAttributeClipping.ID, true);
            draggable.Movable.ApplyBoundChildRectToSelf();
        }

        void CreateBanners( object _Type )
        {
        }
        
        void DrawHiddenAppList(GetGroupForBannerHandler _Handler, string _ID, Rect _Rect)
        {
        }

        /// <summary>
        /// Draws every banner as a root banner against the same _Rect, each positioned by its own
        /// BannerRect and numbered from 1, such as 'AD.banner_1'.
        /// </summary>
        void DrawEmbeddedBanner(GetGroupForBannerHandler _Handler, string _ID, Rect _Rect)
        {
            int index = 0;
            foreach (Banner banner in Banners)
            {
                banner.Create(_Handler, _ID + ".banner_" + (++index), _Rect, true, this);
            }
        }
    }
    
    /// <summary>
    /// Returns the parent node for a banner at the given rect and PlaceID; returning null makes
    /// that banner skip drawing.
    /// </summary>
    public delegate UINode GetGroupForBannerHandler(Rect _BannerRect, string _PlaceID);
    
    //banner metrics type definition, it's struct for lightning fast alloc in stacks
    public struct BannerMetrics
    {
        /// <summary>
        /// Name of the query parameter this rect is sent under.
        /// </summary>
        public string SpecificLocation;
        /// <summary>
        /// Sent as integer x, y, width and height.
        /// </summary>
        public Rect Rect;

        public BannerMetrics( Rect _Rect, string _SpecificLocation )
        {
            Rect = _Rect;
            SpecificLocation = _SpecificLocation;
        }
    }
    
    #endregion
    
}
