/*
 * Abstract Unity component that fetches the list of purchasable tiers from a remote shop endpoint,
 * parses the JSON into StoreTier objects and starts purchases, with the platform-specific steps
 * left to subclasses. RequestStoreTiers picks one of three paths: wait for IsSupported and load
 * with validation, load by URL without validation, or fail. LoadPageItems builds the query, runs
 * the HTTP coroutine and passes the response through ParseStoreTiers, then to ValidateStoreTiers
 * or straight to the success callback. Purchase sends a tier to the subclass's DoPurchase, to the
 * server as a packet, or to a web page. Subclasses report the outcome through
 * ProductPurchaseSuccess or ProductPurchaseFailed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Globalization;
using System;
using AltLinq;

public abstract class PaymentManager : MonoBehaviour
{
    /// <summary>
    /// Limit, in real seconds, for how long WaitForSupportedCoroutine waits for IsSupported to get
    /// a value. It is measured with Time.realtimeSinceStartup, so Time.timeScale does not slow it.
    /// </summary>
    private const float IS_SUPPORTED_WAIT_TIMEOUT = 5f;

    /// <summary>
    /// Describes where to fetch a tier list from. It is built only through the three static
    /// factories: a URL request in the older response format, a type request in the newer format,
    /// or a list of item IDs that skips the HTTP request entirely.
    /// </summary>
    public class ItemRequestDesc
    {
        /// <summary>
        /// The format flag decides which parameter asks the server for JSON: the older format sends
        /// type=json and the newer one sends format=json. This leaves the "type" key free in the
        /// newer format for TypeSpecificRequest.
        /// </summary>
        private ItemRequestDesc(string _Url, bool _NewFormat, StoreItem.ItemType _ItemType)
        {
            ItemType = _ItemType;
            NewFormat = _NewFormat;
            Url = _Url;
            GetParams = new Dictionary<string, string>();

            if (!_NewFormat)
            {
                GetParams.Add("type", "json");
            }
            else
            {
                GetParams.Add("format", "json");
            }
        }

        /// <summary>
        /// For ID-only requests Url stays null and ItemType keeps its default. LoadPageItems sees
        /// the non-empty ItemsToRequest and never reads Url. GetParams is still created so that
        /// AddParam does not fail on null.
        /// </summary>
        private ItemRequestDesc(string[] _Items)
        {
            ItemsToRequest = _Items;
            GetParams = new Dictionary<string, string>();
        }

        /// <summary>
        /// These endpoint URLs are rebuilt from RemoteConfig.DomainName on every read, so a domain
        /// change applies to requests built afterwards.
        /// </summary>
        public static string TYPE_SPECIFIC_URL
        {
            get
            {
                return string.Format("{0}/poker/automation/list_goods.php", RemoteConfig.DomainName);
            }
        }

        public static string COINS_URL
        {
            get
            {
                return string.Format("{0}/poker/automation/buy_gold_actions.php", RemoteConfig.DomainName);
            }
        }

        public static string CHIPS_URL
        {
            get
            {
                return string.Format("{0}/poker/automation/buy_chips_actions.php", RemoteConfig.DomainName);
            }
        }

        public static string VIP_URL
        {
            get
            {
                return string.Format("{0}/poker/automation/buy_vip_actions.php", RemoteConfig.DomainName);
            }
        }

        public StoreItem.ItemType ItemType
        {
            get;
            private set;
        }

        public bool NewFormat
        {
            get;
            private set;
        }

        public string Url
        {
            get;
            private set;
        }

        public string[] ItemsToRequest
        {
            get;
            private set;
        }

        public Dictionary<string, string> GetParams
        {
            get;
            private set;
        }

        /// <summary>
        /// Example: VIPItemsRequest calls this with VIP_URL and ItemType.VIP, which gives GetParams
        /// {type=json} and NewFormat false.
        /// </summary>
        public static ItemRequestDesc UrlSpecificRequest(string _Url, StoreItem.ItemType _ItemType)
        {
            return new ItemRequestDesc(_Url, false, _ItemType);
        }

        /// <summary>
        /// Example: TypeSpecificRequest("chips", ...) yields GetParams {format=json, type=chips}
        /// against TYPE_SPECIFIC_URL, and the response is later parsed with the newer field names.
        /// </summary>
        public static ItemRequestDesc TypeSpecificRequest(string _Type, StoreItem.ItemType _ItemType)
        {
            ItemRequestDesc desc = new ItemRequestDesc(TYPE_SPECIFIC_URL, true, _ItemType);

            desc.AddParam("type", _Type);

            return desc;
        }

        public static ItemRequestDesc WithoutRequestDesc(string[] _ItemsToRequest)
        {
            return new ItemRequestDesc(_ItemsToRequest);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key that is already present, so each key
        /// can be added only once per request. Keys also must not repeat the fixed ones
        /// LoadPageItems adds (clientType, userID, desired_width, desired_height, platform), or the
        /// Add there throws.
        /// </summary>
        public void AddParam(string _Key, string _Value)
        {
            GetParams.Add(_Key, _Value);
        }
    }

    /// <summary>
    /// One purchasable tier as parsed from the shop response. It carries display data, price data
    /// and the flags that ParseStoreTiers derives from missing or empty fields.
    /// </summary>
    public class StoreTier : StoreItem
    {
        public StoreTier(
            string _Icon,
            string _Image,
            string _Title,
            string _Price,
            string _ItemID,
            ItemType _Type,
            string _ItemURL,
            int _BonusCur,
            int _BonusMax,
            long _Amount,
            double _Cost,
            bool _HaveBuyButton,
            string _BuyButtonTitle,
            bool _HaveDesc,
            string _CustomItemDesc,
            bool _BuyForCoins,
            int? _WaresID,
            string _PlayphoneID,
            BadgeType _BadgeTypeID,
            double _SaleLeftTime,
            Rect? _BuyButtonRect,
            Color _BackgroundColor
        )
            : base(_Icon, _Title, _Price, _ItemID, _Amount, _BadgeTypeID, _Type, _SaleLeftTime)
        {
            Image = _Image;
            // ItemID is set here as well as passed to the base constructor, because this class
            // declares its own settable ItemID.
            ItemID = _ItemID;
            ItemURL = _ItemURL;
            BonusCur = _BonusCur;
            BonusMax = _BonusMax;
            Cost = _Cost;
            HaveBuyButton = _HaveBuyButton;
            BuyButtonTitle = _BuyButtonTitle;
            HaveDesc = _HaveDesc;
            CustomItemDesc = _CustomItemDesc;
            BuyForCoins = _BuyForCoins;
            WaresID = _WaresID;
            PlayphoneID = _PlayphoneID;
            BuyButtonRect = _BuyButtonRect;
            BackgroundColor = _BackgroundColor;
        }

        public string ItemID { get; set; }
        public string ItemURL { get; set; }
		public string Image { get; private set; }
		public int BonusCur { get; set; }
		public int BonusMax { get; private set; }
		public double Cost { get; private set; }
		/// <summary>
		/// An int times a long gives a long, so large amounts do not wrap as an int would: BonusCur
		/// 3 and Amount 1000 give 3000.
		/// </summary>
		public long BonusSize { get { return BonusCur * Amount; } }

        public Product Product { get; set; }
        /// <summary>
        /// Caps BonusCur at BonusMax, with no lower bound: BonusCur 7 and BonusMax 5 give 5, and
        /// BonusCur -1 stays -1.
        /// </summary>
        public int Level { get
        {
            int level = this.BonusCur;
            if (level > this.BonusMax)
                level = this.BonusMax;

            return level;
        } }

        public Color BackgroundColor { get; private set; }

        public string BuyButtonTitle { get; private set; }

        public string CustomItemDesc { get; private set; }

        public bool BuyForCoins { get; private set; }

        public bool HaveBuyButton { get; private set; }

        public bool HaveDesc { get; private set; }

        public Rect? BuyButtonRect { get; private set; }

        public int? WaresID { get; private set; }

        public string PlayphoneID { get; private set; }
    }

    private bool m_IsInitialized;
    public bool IsInitialized
    {
        get { return m_IsInitialized; }
        protected set { m_IsInitialized = value; }
    }

    /// <summary>
    /// Has three states: null while store support is still unknown, then true or false as set by a
    /// subclass or by RequestStoreTiers. WaitForSupportedCoroutine waits only while it is null.
    /// </summary>
    private bool? m_IsSupported;
    public bool? IsSupported
    {
        get { return m_IsSupported; }
        protected set { m_IsSupported = value; }
    }

    /// <summary>
    /// Set by Purchase right before DoPurchase, so DoPurchase implementations read the recipient
    /// and the tier from these fields rather than from arguments.
    /// </summary>
    protected PlayerInfo m_Giftee;

    protected StoreTier m_Item;

    public abstract bool GiftPurchaseAvaible { get; }

    public abstract bool IsStoreInstalled { get; }

    public abstract void CompletePreviousTransactions();

    public abstract ItemRequestDesc LotteryItemsRequest { get; }
    public abstract ItemRequestDesc CoinsItemsRequest { get; }
    public abstract ItemRequestDesc ChipsItemsRequest { get; }
    public abstract string PaymentPlatform { get; }

    public static PaymentManager instance { get; set; }

    public abstract void Initialize();

    public abstract void Uninitialize();

    /// <summary>
    /// Releases subclass resources when Unity destroys the component. Uninitialize runs here
    /// whether or not Initialize ever ran.
    /// </summary>
    private void OnDestroy()
    {
        Uninitialize();
    }

    private void OnApplicationPause(bool _Pause)
    {
    }

    /// <summary>
    /// With the store installed, this waits up to the timeout for IsSupported and then loads with
    /// validation. Without the store but with a STORE_HOST, it loads by URL and skips validation.
    /// Otherwise it marks the store unsupported and fails at once. TIERS_REQUESTED is sent as soon
    /// as loading starts, before any result is known.
    /// </summary>
    public void RequestStoreTiers(
        ItemRequestDesc _Request,
        Rect _DesiredRect,
        Action<List<StoreTier>> _Success,
        Action<string> _Failure
    )
    {
        MetricsManager.instance.Send(MetricsEventType.TIERS_START_REQUEST);

        if (IsStoreInstalled)
        {
            WaitForSupported(() =>
            {
                // A timeout leaves IsSupported null, which falls into the failure branch just as
                // false does.
                if (IsSupported.HasValue && IsSupported.Value == true)
                {
                    StartCoroutine(
                        LoadPageItems(_Request, _DesiredRect, _Success, _Failure, false)
                    );

                    MetricsManager.instance.Send(MetricsEventType.TIERS_REQUESTED);
                }
                else
                {
                    MetricsManager.instance.Send(MetricsEventType.TIERS_NOT_SUPPORTED);

                    _Failure(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
                }
            });
        }
        else if (!string.IsNullOrEmpty(AppConfig.STORE_HOST))
        {
            Print.LogError("Store is not installed. Loading items by url.");
            
			StartCoroutine(
				LoadPageItems(_Request, _DesiredRect, _Success, _Failure, true)
			);

			MetricsManager.instance.Send(MetricsEventType.TIERS_REQUESTED);
        }
        else
        {
            Print.LogError("Store is not installed and STORE_HOST is empty.");
            IsSupported = false;
            _Failure(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
        }
    }

    protected abstract void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed);

    /// <summary>
    /// A null tier is ignored. For coin-priced tiers the coin balance is checked first, and if it
    /// is short nothing more happens here. Otherwise a processing overlay is shown, and the
    /// branches below close it through UIProcessing.DestroyInstance, either directly or through
    /// ProductPurchaseSuccess.
    /// </summary>
    public void Purchase(StoreTier _Item, PlayerInfo _Giftee = null)
    {
        if (_Item == null)
            return;

        bool enoughBalance = true;

        if (_Item.BuyForCoins)
            enoughBalance = GameManager.instance.IsEnoughCoins(_Item.Cost, null);

        if (enoughBalance)
        {
            UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

            Print.Log("PurchaseProduct");

            // Real-money tiers with a store ID go to the store, coin tiers go to the server as a
            // packet, and any other tier is opened as a web page.
            if (!_Item.BuyForCoins && !string.IsNullOrEmpty(_Item.ItemID))
            {
                if (!IsStoreInstalled)
                {
                    // Without an installed store, the tier's ItemURL is appended to STORE_HOST and
                    // opened. Success is then reported at once, which also closes the overlay.
                    GameManager.instance.OpenURL("https://" + AppConfig.STORE_HOST + _Item.ItemURL, true, false);
                    ProductPurchaseSuccess(_Item.ItemID);
                }
                else
                {

                    // Both fields must be set before DoPurchase, which reads them.
                    m_Giftee = _Giftee;

                    m_Item = _Item;

                    MetricsManager.instance.Send(MetricsEventType.BUY_ACTION,
                        new Dictionary<string, string> {
                            { "tier_id", m_Item.ItemID },
                            { "chips_balance", Account.instance.Info.Amount.ToString() },
                            { "gold_balance", Account.instance.Info.Gold.ToString() }
                        });

            DoPurchase();
        }
        }
            else if (_Item.BuyForCoins)
            {
                // Uses the gift recipient's ID if one was given, otherwise the player's own. All
                // three callbacks close the overlay. The first shows the bought dialog, and the
                // second shows an error dialog and logs the error.
                GameClient.instance.Send(new Network.Packets.BuyItem((_Giftee ?? Account.instance.Info).ID, _Item.ItemID, () => {
                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("STORE_BOUGHT_DIALOG_TITLE"), string.Empty, true, UIDialog.BehaviourType.HideIfHidden, true);
                }, (string _Error) => {
                    UIProcessing.DestroyInstance();
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_BUY_ITEM"), true, UIDialog.BehaviourType.HideIfHidden, false);
                    StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_ITEM");
            }, () => {
                UIProcessing.DestroyInstance();
                }));
            }
            else
            {
                Uri result;
                // ItemURL is resolved against the base address. A relative path becomes an
                // absolute address on that domain, while an absolute ItemURL replaces the base.
                if (Uri.TryCreate(new Uri(string.Format("https://base.{0}", AppConfig.AUTOMATION_DOMAIN_NAME)), _Item.ItemURL, out result))
                {
                    UIProcessing.DestroyInstance();
                    GameManager.instance.OpenURL(result.ToString(), true, false);
                }
            }
        }
    }

    protected abstract void DoPurchase();

    /// <summary>
    /// A new request object is returned on every read, so parameters added to one do not carry over
    /// into later requests.
    /// </summary>
    public ItemRequestDesc VIPItemsRequest
    {
        get
        {
            return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.VIP_URL, StoreItem.ItemType.VIP);
        }
    }

    /// <summary>
    /// Subclasses call this when a store purchase fails. It closes the overlay before raising the
    /// failure event.
    /// </summary>
    protected void ProductPurchaseFailed(string _ProductID)
    {
        UIProcessing.DestroyInstance();

        EventSink.InvokePurchaseFailed(new PurchaseEventArgs(_ProductID));
    }

    /// <summary>
    /// Closes the overlay and marks the account as having purchased, skipping that step when there
    /// is no account. It then raises the success event before tracking it.
    /// </summary>
    protected void ProductPurchaseSuccess(string _ProductID)
    {
        UIProcessing.DestroyInstance();

        if (Account.instance != null && !Account.instance.HasPurchases)
        {
            Account.instance.HasPurchases = true;
        }


        EventSink.InvokePurchaseSuccess(new PurchaseEventArgs(_ProductID));

        CoolaData.TrackEventPurchaseSuccess(_ProductID);
    }

    /// <summary>
    /// Reads a number from a non-generic dictionary. For a Dictionary a missing key reads as null,
    /// so missing, null and unparsable values all give _Default. Parsing uses the invariant
    /// culture, so "12.5" gives 12.5 whatever the device locale. A null _Obj throws.
    /// </summary>
    private float GetFloat(IDictionary _Obj, string _Key, float _Default)
    {
        float returnValue = 0f;

        object value = _Obj[_Key];
        if (value != null && float.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out returnValue))
        {
            return returnValue;
        }

        return _Default;
    }

    /// <summary>
    /// Builds tiers from the deserialized JSON array. Entries that are not objects, or that have no
    /// non-empty itemName, are skipped with a log, so the result can be shorter than the input or
    /// empty. A null input gives an empty list. Missing or unparsable numeric fields stay at 0.
    /// </summary>
    private List<StoreTier> ParseStoreTiers(IList _Items, bool _NewFormat, StoreItem.ItemType _ItemType)
    {
        var result = new List<StoreTier>();

        if (_Items == null)
        {
            Print.Log("Unable to parse store items.");
            return result;
        }

        foreach (var item in _Items)
        {
            Dictionary<string, object> obj = item as Dictionary<string, object>;
            if (obj == null)
            {
                Print.LogError("Cant parse item");
                continue;
            }

            var name = string.Empty;
            if (obj.ContainsKey("itemName"))
            {
                name = obj["itemName"] as string ?? string.Empty;
            }

            if (string.IsNullOrEmpty(name))
            {
                Print.LogError("Cant parse item");
                continue;
            }

            var picurl = string.Empty;
            var iconurl = string.Empty;
            int maxmln = 0;
            int bonusmln = 0;
            long itemamount = 0;
            double itemcost = 0;
            var itemprice = string.Empty;
            var itemid = string.Empty;
            var itemurl = string.Empty;
            var buyButtonTitle = string.Empty;
            // The buy button and description default to shown. Only a field that is present with
            // an empty string turns them off.
            var haveBuyButton = true;
            var customItemTitle = string.Empty;
            var haveDesc = true;
            var priceInCoins = 0;
            var badgeType = 0;
            int? waresID = null;
            string playphoneID = null;
            double saleLeftTime = 0;


            if (obj.ContainsKey("pic_url"))
            {
                picurl = obj["pic_url"] as string ?? string.Empty;
            }

            if (obj.ContainsKey("maxMultiplier"))
            {
                int.TryParse(obj["maxMultiplier"] as string ?? string.Empty, out maxmln);
            }

            if (obj.ContainsKey("bonusMultiplier"))
            {
                int.TryParse(obj["bonusMultiplier"] as string ?? string.Empty, out bonusmln);
            }

            // The amount is parsed as a double and then truncated, so "1500.9" gives 1500, and
            // exponent forms such as "1e6" are accepted.
            if (obj.ContainsKey("itemAmount"))
            {
                var data = obj["itemAmount"] as string ?? string.Empty;
                double temp;
                if (double.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out temp))
                {
                    itemamount = (long)temp;
                }
            }

            // The two response formats name the price and ID fields differently. In the newer
            // format itemURL fills the icon URL instead, which leaves ItemURL empty for those
            // tiers.
            if (!_NewFormat)
            {
                if (obj.ContainsKey("itemCost"))
                {
                    itemprice = obj["itemCost"] as string ?? string.Empty;
                    double.TryParse(itemprice, NumberStyles.Any, CultureInfo.InvariantCulture, out itemcost);
                }

                if (obj.ContainsKey("appstoreId"))
                {
                    itemid = obj["appstoreId"] as string ?? string.Empty;
                }

                if (obj.ContainsKey("itemURL"))
                {
                    itemurl = obj["itemURL"] as string ?? string.Empty;
                }

                if (obj.ContainsKey("iconURL"))
                {
                    iconurl = obj["iconURL"] as string ?? string.Empty;
                }
            }
            else
            {
                if (obj.ContainsKey("itemPrice"))
                {
                    itemprice = obj["itemPrice"] as string ?? string.Empty;
                    double.TryParse(itemprice, NumberStyles.Any, CultureInfo.InvariantCulture, out itemcost);
                }

                if (obj.ContainsKey("itemId"))
                {
                    itemid = obj["itemId"] as string ?? string.Empty;
                }

                if (obj.ContainsKey("itemURL"))
                {
                    iconurl = obj["itemURL"] as string ?? string.Empty;
                }
            }

            if (obj.ContainsKey("buyButtonTitle"))
            {
                // A non-string value gives a null title. Null does not equal the empty string, so
                // the button stays enabled.
                buyButtonTitle = obj["buyButtonTitle"] as string;

                if (buyButtonTitle == string.Empty)
                {
                    haveBuyButton = false;
                }
            }

            if (obj.ContainsKey("customItemTitle"))
            {
                customItemTitle = obj["customItemTitle"] as string;
                if (customItemTitle == string.Empty)
                {
                    haveDesc = false;
                }
            }

            if (obj.ContainsKey("priceInCoins"))
            {
                int.TryParse(obj["priceInCoins"] as string ?? string.Empty, out priceInCoins);
            }

            if (obj.ContainsKey("waresid"))
            {
                // The boxed value must be a double for this unboxing cast. Any other type throws,
                // and LoadPageItems catches that and reports the whole list as failed.
                waresID = (int)(double)obj["waresid"];
            }

            if (obj.ContainsKey("playphoneID"))
            {
                playphoneID = obj["playphoneID"] as string;
            }

            if (obj.ContainsKey("badgeTypeId"))
            {
                // The parsed number is cast to BadgeType further down without a range check.
                int.TryParse(obj["badgeTypeId"] as string ?? string.Empty, out badgeType);
            }

            if (obj.ContainsKey("saleLeftTime"))
            {
                double.TryParse(obj["saleLeftTime"] as string ?? string.Empty, out saleLeftTime);
            }


            // Prices are decorated for display: coin prices use the localized template, and other
            // prices get a leading dollar sign unless they already have one, so "4.99" becomes
            // "$4.99". itemcost was already parsed from the undecorated text.
            if (!string.IsNullOrEmpty(itemprice))
            {
                if (priceInCoins == 1)
                {
                    itemprice = Utility.StringFormat(Language.Get("STORE_COINS_PRICE"), itemprice);
                }
                else if (!itemprice.Contains("$"))
                {
                    itemprice = string.Format("${0}", itemprice);
                }
            }

            Rect? buyButtonRect = null;
            if (obj.ContainsKey("buyButtonRect"))
            {
                // A buyButtonRect that is not an object gives a null rect, and GetFloat then
                // throws. Missing sides default to 0.
                var rect = obj["buyButtonRect"] as IDictionary;
                buyButtonRect = new Rect(GetFloat(rect, "left", 0), GetFloat(rect, "top", 0), GetFloat(rect, "width", 0), GetFloat(rect, "height", 0));
            }

            Color color = Color.clear;
            if (obj.ContainsKey("pic_color"))
            {
                // A pic_color that is not a string is replaced by a fallback string before
                // conversion.
                color = Utility.Str2Color(obj["pic_color"] as string ?? "#00000000");
            }

            // Only a priceInCoins of exactly 1 marks the tier as bought with coins. Any other
            // value means real money.
            bool buyForCoins = priceInCoins == 1;

            result.Add(new StoreTier(iconurl, picurl, name, itemprice, itemid, _ItemType, itemurl, bonusmln, maxmln, itemamount, itemcost, haveBuyButton, buyButtonTitle, haveDesc, customItemTitle, buyForCoins, waresID, playphoneID, (StoreItem.BadgeType)badgeType, saleLeftTime, buyButtonRect, color));
        }

        return result;
    }

    /// <summary>
    /// Calls _OnComplete once IsSupported gets a value or the timeout passes, whichever comes
    /// first, so the callback has to check IsSupported itself.
    /// </summary>
    protected void WaitForSupported(Action _OnComplete)
    {
        StartCoroutine(WaitForSupportedCoroutine(_OnComplete));
    }

    private IEnumerator WaitForSupportedCoroutine(Action _OnComplete)
    {
        float seconds = Time.realtimeSinceStartup;

        // The check runs once per frame, at the end of the frame. If the object is destroyed or
        // disabled first, the coroutine stops and the callback never runs.
        while (!IsSupported.HasValue && (Time.realtimeSinceStartup - seconds < IS_SUPPORTED_WAIT_TIMEOUT))
            yield return new WaitForEndOfFrame();

        if (_OnComplete != null)
            _OnComplete();
    }

    /// <summary>
    /// With explicit item IDs, this skips the HTTP request and validates placeholder tiers.
    /// Otherwise it fetches the list from the request URL, parses it, and either validates it or
    /// passes it straight to _Success.
    /// </summary>
    private IEnumerator LoadPageItems(
        ItemRequestDesc _Request,
        Rect _DesiredRect,
        Action<List<StoreTier>> _Success,
        Action<string> _Failed,
        bool _WithoutStoreValidation
    )
    {
        if (_Request.ItemsToRequest != null && _Request.ItemsToRequest.Length > 0)
        {
            try
            {
                // The placeholders carry only the ID plus default fields. This path always
                // validates, whatever _WithoutStoreValidation says.
                ValidateStoreTiers(
                    _Request.ItemsToRequest.Select(x =>
                        new StoreTier(null, null, null, null, x, StoreItem.ItemType.None, null, 0, 0, 0, 0, true, null, true, null, default(bool), null, null, StoreItem.BadgeType.None, 0, null, new Color())
                    ).ToList(),
                    _Success,
                    _Failed
                );
            }
            catch(Exception e) {
                Print.LogException(e);
                if (_Failed != null) _Failed(e.Message);
            }
        }
        else
        {
			// The fixed query fields go first, then the request's own parameters. A duplicate key
			// makes Add throw.
			Dictionary<string, string> postData = new Dictionary<string, string>();
			postData.Add("clientType", AppConfig.CLIENT_TYPE);
			postData.Add("userID", Account.instance.ID.ToString());
			postData.Add("desired_width", _DesiredRect.width.ToString());
			postData.Add("desired_height", _DesiredRect.height.ToString());
			postData.Add("platform", PaymentPlatform);

			foreach (var entry in _Request.GetParams)
			{
				postData.Add(entry.Key, entry.Value);
			}

			List<string> postDataList = new List<string>();
			foreach (KeyValuePair<string, string> kvp in postData)
			{
				// Keys and values are joined as written, without URL escaping.
				postDataList.Add(kvp.Key + "=" + kvp.Value);
			}

            string supportedTests = string.Empty;
            if (ABTest.SupportedTests != null && ABTest.SupportedTests.Count > 0)
            {
                // Example: supported tests 3 and 7 add "&supported_tests=3,7".
                supportedTests = "&supported_tests=" + string.Join(",", ABTest.SupportedTests.Select(number => number.ToString()).ToArray());
            }

            string affectedGroups = string.Empty;
			if (Account.instance.ABTest != null && Account.instance.ABTest.AffectedGroups != null && Account.instance.ABTest.AffectedGroups.Count > 0)
			{
				affectedGroups = "&affected_test_groups=" + string.Join(",", Account.instance.ABTest.AffectedGroups.Select(number => number.ToString()).ToArray());
			}

			WWW request = null;

            // The URL is built from Url, then the common parameters from Utility.GetRequestParams,
            // then the fields above, the fixed badge and icon flags, and the test lists. The
            // callback stores the result so it can be inspected after the yield.
            yield return HttpManager.GETCoroutine(
                "shop items list",
				_Request.Url + "?" + Utility.GetRequestParams(true) + "&" + string.Join("&", postDataList.ToArray()) + "&badges_support=2&iconSet=2" + supportedTests + affectedGroups,
				(result) =>
				{
					request = result;
				},
				false
			    );

            try
            {
                // A finished request with no error text counts as success. Anything else throws to
                // the outer catch, which logs, sends TIERS_RECV_ERROR and calls _Failed.
                if (request.isDone && string.IsNullOrEmpty(request.error))
                {
                    List<StoreTier> itemsList = null;

                    try
                    {
                        // The inner catch handles parse errors, an empty list, and exceptions
                        // thrown by ValidateStoreTiers or _Success. It reports through _Failed
                        // without sending TIERS_RECV_ERROR and does not rethrow, so the outer
                        // catch does not report a second time.
                        itemsList = this.ParseStoreTiers(MiniJSON.Deserialize(request.text) as IList, _Request.NewFormat, _Request.ItemType);

                        if (itemsList == null || itemsList.Count == 0)
                        {
                            // An empty list is treated as a failure even though the server
                            // answered.
                            throw new Exception(Language.Get("ERROR_ITEMS_NOT_FOUND"));
                        }
                        else
                        {
                            MetricsManager.instance.Send(MetricsEventType.TIERS_RECV_OK, new Dictionary<string, string> {
                                { "count", itemsList.Count.ToString() }
                            });

                            if (!_WithoutStoreValidation) {
                                ValidateStoreTiers(itemsList, _Success, _Failed);
                                
                            }
                            else if (_Success != null)
                                _Success(itemsList);
                        }
                    }
                    catch(Exception e) {
                        Print.LogError(e.Message);
                        if (_Failed != null) _Failed(e.Message);
                    }
                    
               }
                else
                {
                    throw new Exception(Language.Get("ERROR_CANT_ACCESS_TO_STORE"));
                }

            }
            catch(Exception e) {
                Print.LogException(e);

                MetricsManager.instance.Send(MetricsEventType.TIERS_RECV_ERROR, new Dictionary<string, string> {
                    { "text", e.Message }
                });

                if (_Failed != null) _Failed(e.Message);
            }
        }
    }
}
