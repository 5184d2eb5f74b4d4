/*
 * Builds a banner that advertises either a video reward or an offerwall reward for one FreeItem.
 * It picks a compact stacked layout or a wide side-by-side layout from the node's aspect ratio.
 * Create stores the item and starts CreateAndUpdate, which clears the node and shows a loader. For
 * video offers it then asks OffersManager for offers, with CreateBanner as the success path and
 * CreateUnavailable as the failure path; offerwall banners go straight to CreateBanner.
 * CreateBanner removes the loader, draws the multiplier flags for video offers, then hands off to
 * one of three layout builders whose button runs ShowOffer.
 */
using UnityEngine;
using System;

// little banner that describe the offerwal reward
public class UIOfferBanner : UINode
{
    #region variables
    /// <summary>
    /// Width-to-height ratio at or above which the wide layout is used. A 600x200 banner (ratio 3)
    /// is wide; a 400x200 one (ratio 2) is compact.
    /// </summary>
    private const float ASPECT = 3f;

    /// <summary>
    /// Shared by all banners. DoEnable raises it and DoDisable lowers it, so it counts enabled
    /// instances and backs IsOpened.
    /// </summary>
    private static int m_Enabled = 0;

    private bool m_IsVideoOffer;
    private bool m_IsAvialable;
    private UINode m_Loader;
    private UIStyle m_ChipsImage;
    private FreeItem m_Item;
    /// <summary>
    /// Handed to ShowVideoOffer. It defaults to CreateAndUpdate, which rebuilds this banner from
    /// the loader stage.
    /// </summary>
    private Action m_RefreshPage;
    #endregion

    #region methods
    public static UIOfferBanner Create(UINode _Group, string _Name, Rect _Rect, FreeItem _Item, bool _IsVideoOffer, Action _RefeshPage = null)
    {
        var _Node = UITools.CreateObject<UIOfferBanner>(_Group, _Name);
        _Node.Create(_Rect, _Item, _IsVideoOffer, _RefeshPage);
        return (_Node);
    }

    // check the node aspect
    private bool IsLarge
    {
        get { return RectInLCS.width / RectInLCS.height >= ASPECT; }
    }

    /// <summary>
    /// Height of the reward amount label: a third of the banner in the wide layout and height/4.5
    /// in the compact one, e.g. 40 for a 180-high compact banner.
    /// </summary>
    private float RewardHeight
    {
        get { return RectInLCS.height / (IsLarge ? 3f : 4.5f); }
    }

    private float TextHeight
    {
        get { return RectInLCS.height / 10f; }
    }

    /// <summary>
    /// Side of each multiplier flag square, capped at 60. A 180-high banner gives 40; a 360-high
    /// one would give 80 and is capped to 60. The compact layout also starts its content at this
    /// offset, below the flag row.
    /// </summary>
    private float CoeffSize
    {
        get { return Mathf.Min(RectInLCS.height / 4.5f, 60f); }
    }

    private float ButtonWidth
    {
        get { return RectInLCS.width / (IsLarge ? 4f : 2f); }
    }

    /// <summary>
    /// Capped at 50, so a 160-high banner gets 40 and anything 200 or taller gets 50.
    /// </summary>
    private float ButtonHeight
    {
        get { return Mathf.Min(RectInLCS.height / 4f, 50f); }
    }


    private float ImageWidth
    {
        get { return IsLarge ? RectInLCS.width / 5f : RectInLCS.width / 3f; }
    }

    /// <summary>
    /// Since TextHeight is a tenth of the height, this is 0.8 of the height minus 20; a 200-high
    /// banner gets a 140-high image.
    /// </summary>
    private float ImageHeight
    {
        get { return RectInLCS.height - 2f * TextHeight - 20f; }
    }

    private float LoaderSize
    {
        get { return RectInLCS.height / 4f; }
    }
    #endregion

    #region properties
    /// <summary>
    /// True while at least one banner is enabled.
    /// </summary>
    public static bool IsOpened { get { return (m_Enabled > 0); } }
    #endregion

    #region interface

    public void Create(Rect _Rect, FreeItem _Item, bool _IsVideoOffer, Action _RefeshPage)
    {
        base.Create(_Rect);
        m_Item = _Item;
        // A null argument falls back to CreateAndUpdate, so ShowOffer always has a refresh action
        // to pass on.
        m_RefreshPage = (_RefeshPage == null) ? CreateAndUpdate : _RefeshPage;
        m_IsVideoOffer = _IsVideoOffer;
        // The icon is fetched once here and reused by the image node of every layout, including
        // the unavailable view.
        m_ChipsImage = AtlasManager.Instance.PrefetchGenericImage(m_Item.Icon, WebImageScale.DOUBLE);

        CreateAndUpdate();
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        m_Enabled++;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        m_Enabled--;
    }

    
    private void CreateAndUpdate()
    {
        // Returns early when the node reports null. CreateAndUpdate is also reachable through
        // m_RefreshPage, outside Create.
        if (this.IsNULL())
            return;

        // Clearing first lets this run again without stacking a second background, loader or
        // layout.
        RemoveAllNodes();
        UIImage.Create(this, "background", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("offer_banner_background"));

        m_Loader = UILoader.Create(this, "loader", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), Language.Get("PLEASE_WAIT"), UIRender.GetStyle("offer_banner_loader"), UIRender.GetStyle("offer_banner_total_text"), 36f);

        // Only video offers wait on OffersManager. The loader stays until CreateBanner or
        // CreateUnavailable removes it.
        if (m_IsVideoOffer==true)
            OffersManager.RequestVideoOffers(m_Item, CreateBanner, CreateUnavailable);
        else
            CreateBanner();        
    }
 
    private void CreateBanner()
    {
        // Same guard as CreateAndUpdate, because this also runs as the success callback handed to
        // RequestVideoOffers.
        if (this.IsNULL())
            return;

        RemoveLoader();

        if (m_IsVideoOffer == true)
        {
            float _HSpace = CoeffSize / 7f;
            // Centers a row of N flags with N-1 gaps of CoeffSize/7. With CoeffSize 42, gap 6 and
            // N 3 the row is 138 wide, so on a 300-wide banner it starts at 81.
            float _x0 = (RectInLCS.width - (m_Item.VideoRewardMaxMultiplier * CoeffSize) - ((m_Item.VideoRewardMaxMultiplier - 1) * _HSpace)) / 2f;
            for (int i = 0; i < m_Item.VideoRewardMaxMultiplier; i++)
            {
                bool _IsActualMultiplier = (m_Item.VideoRewardMultiplier == i + 1);
                // Appends "_actual" for the flag matching the current multiplier and "_one" for
                // the first flag. With multiplier 2, flag 0 uses "offer_banner_flag_one" and flag
                // 1 uses "offer_banner_flag_actual".
                string _Style = "offer_banner_flag" + (_IsActualMultiplier == true ?"_actual":string.Empty) + ((i == 0) ? "_one" : string.Empty);
                UILabel.Create(this, "coeff", new Rect(_x0 + (CoeffSize + _HSpace) * i, 0f, CoeffSize, CoeffSize), "x" + (i + 1), UIRender.GetStyle(_Style));
            }
        }

        // Aspect decides first. Every compact banner uses the stacked layout; only wide banners
        // are split into video and offerwall layouts.
        if (IsLarge == false)
            CreateSmallBanner();
        else if (m_IsVideoOffer == true)
            CreateLargeVideoBanner();
        else
            CreateLargeOfferBanner();        
    }

    private void CreateSmallBanner()
    {
        // Content starts below the flag row. Offerwall banners have no flags but keep the same
        // starting point.
        float _YOffset = CoeffSize;

        // Localization key built from the item type, e.g. a type printing as "Gold" gives
        // "STORE_GOLD_PAGE". The same key also feeds the button caption.
        string _StoreName = "STORE_" + m_Item.Type.ToString().ToUpper() + "_PAGE";

        if (m_IsVideoOffer == false)
        {
            // The "get up to" line goes one text row above the reward, inside the band the flags
            // take on a video banner, and the offset is restored afterwards.
            _YOffset -= TextHeight;
            UILabel.Create(this, "get", new Rect(0f, _YOffset, RectInLCS.width, TextHeight), Language.Get("OFFER_GET_UP_TO"), UIRender.GetStyle("offer_banner_reward"));
            _YOffset += TextHeight;
        }

        // Video banners show the per-view amount and offerwall banners the maximum offerwall
        // reward, both through the item's price format.
        var _AmountText = Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_IsVideoOffer ? m_Item.VideoRewardAmount : m_Item.OfferwalMaxReward));

        UILabel.Create(this, "value", new Rect(0f, _YOffset, RectInLCS.width, RewardHeight), m_IsVideoOffer ? Utility.StringFormat (Language.Get("OFFERWALL_GET_AMOUNT"), _AmountText):_AmountText, UIRender.GetStyle("offer_banner_reward"));
        _YOffset += RewardHeight;

        // Offerwall text gets two rows, but the offset advances by only one here. The
        // unconditional advance after the total label covers the second row, so the button lands
        // at the same height for both kinds.
        UILabel.Create(this, "text", new Rect(0f, _YOffset, RectInLCS.width, m_IsVideoOffer == false ? TextHeight * 2f : TextHeight), m_IsVideoOffer == false ? Utility.StringFormat(Language.Get("OFFER_BANNER_TEXT"), Language.Get(_StoreName)) : Language.Get("OFFER_BANNER_TEXT_VIDEO"), UIRender.GetStyle("offer_banner_text"));
        _YOffset += TextHeight;    

        // The total is the multiplier times the per-view amount, e.g. 3 x 100 shows 300.
        if (m_IsVideoOffer == true)
            UILabel.Create(this, "total", new Rect(0f, _YOffset, RectInLCS.width, TextHeight), Utility.StringFormat(Language.Get("STORE_TOTAL"), Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardMultiplier * m_Item.VideoRewardAmount))), UIRender.GetStyle("offer_banner_total_text"));
        _YOffset += TextHeight;
        // A quarter of the reward height separates the text block from the horizontally centered
        // button.
        _YOffset += RewardHeight / 4;

        float _Width = ButtonWidth;
        float _Height = ButtonHeight;

        UIButton.Create(this, "buy_button", new Rect((RectInLCS.width - _Width) / 2f, _YOffset, _Width, _Height), true, true, true, m_IsVideoOffer == true ?Language.Get("OFFER_WATCH_VIDEO"): Utility.StringFormat(Language.Get("OFFERWALL_GET"), Language.Get(_StoreName).ToLower()), UIRender.GetStyle("offer_banner_watch_button"), ShowOffer, UIButtonHoverModificator.AppearingEffect);
    }

    private void CreateLargeVideoBanner()
    {        
        // Starts one text row above the point that centers the reward label vertically, so the
        // heading and the amount sit together around the middle.
        float _YOffset = (RectInLCS.height - RewardHeight) / 2f - TextHeight;
        // Formatting with an empty amount and then trimming leaves only the surrounding words of
        // the OFFERWALL_GET_AMOUNT template as a heading.
        UILabel.Create(this, "Get", new Rect(RectInLCS.width / 3f, _YOffset, RectInLCS.width/3, TextHeight), Utility.StringFormat(Language.Get("OFFERWALL_GET_AMOUNT"), string.Empty).Trim()  , UIRender.GetStyle("offer_banner_reward"));
        _YOffset += TextHeight;
        UILabel.Create(this, "Value", new Rect(RectInLCS.width / 3f, _YOffset, RectInLCS.width / 3, RewardHeight), Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardAmount)), UIRender.GetStyle("offer_banner_reward"));
        _YOffset += RewardHeight + 20f;
        UILabel.Create(this, "text", new Rect(RectInLCS.width / 3f, _YOffset, RectInLCS.width / 3f, TextHeight), Language.Get("OFFER_BANNER_TEXT_VIDEO"), UIRender.GetStyle("offer_banner_text"));
        _YOffset += TextHeight;
        UILabel.Create(this, "total", new Rect(RectInLCS.width / 3f, _YOffset, RectInLCS.width / 3f, TextHeight), Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.VideoRewardMultiplier * m_Item.VideoRewardAmount)), UIRender.GetStyle("offer_banner_total_text"));

        _YOffset = (RectInLCS.height - ButtonHeight) / 2f;
        // The wide video layout works in thirds: the image is right-aligned against the first
        // third line, the labels fill the middle third, and the button starts at two thirds.
        float _XOffset = RectInLCS.width* 2 / 3f;
        UIButton.Create(this, "buy_button", new Rect(_XOffset, _YOffset, ButtonWidth, ButtonHeight), true, true, true, Language.Get("OFFER_WATCH_VIDEO"), UIRender.GetStyle("offer_banner_watch_button"), ShowOffer, UIButtonHoverModificator.AppearingEffect);

        _XOffset = RectInLCS.width / 3f - ImageWidth;
        _YOffset = (RectInLCS.height - ImageHeight) / 2f;

        UIWebImage.Create(this, "image", new Rect(_XOffset, _YOffset, ImageWidth, ImageHeight), m_ChipsImage);

    }

    private void CreateLargeOfferBanner()
    {
        // The image is centered horizontally. The reward labels sit to its left and the button to
        // its right, each kept 20 away by _Padding.
        float _XOffset = (RectInLCS.width - ImageWidth) / 2f;
        float _YOffset = TextHeight;

        string _StoreName = "STORE_" + m_Item.Type.ToString().ToUpper() + "_PAGE";

        UIWebImage.Create(this, "image", new Rect(_XOffset, (RectInLCS.height - ImageHeight) / 2f, ImageWidth, ImageHeight), m_ChipsImage);

        var _RewardStyle = new UIStyle(UIRender.GetStyle("offer_banner_reward"));
        // Right alignment makes both labels end at the padding before the image's left edge.
        _RewardStyle.Alignment = TextAnchor.MiddleRight;
        float _Padding = 20f;

        _YOffset = (RectInLCS.height - TextHeight - RewardHeight) / 2f;
        UILabel.Create(this, "Get", new Rect(0, _YOffset, (RectInLCS.width - ImageWidth) / 2f - _Padding, TextHeight), Language.Get("OFFER_GET_UP_TO").ToUpper(), _RewardStyle);
        _YOffset += TextHeight;
        UILabel.Create(this, "value", new Rect(0, _YOffset, (RectInLCS.width - ImageWidth) / 2f - _Padding, RewardHeight), Utility.StringFormat(m_Item.GetStorePriceFormat(), Utility.ToDisplayCurrencyString(m_Item.OfferwalMaxReward)) + "!", _RewardStyle);

        // The image bottom is at (height+ImageHeight)/2, so this is the midpoint between it and
        // the banner bottom, minus half a row to center the line. Height 200 and image 140 give
        // 185-10=175.
        _YOffset = (3f * RectInLCS.height + ImageHeight) / 4f - TextHeight / 2f;
        string _Text = Utility.StringFormat(Language.Get("OFFER_BANNER_TEXT"), Language.Get(_StoreName));
        // Line breaks in the localized text become spaces, so it fits the single row below the
        // image.
        _Text = _Text.Replace("\r", string.Empty).Replace("\n", " ");
        UILabel.Create(this, "text_big", new Rect(0f, _YOffset, RectInLCS.width, TextHeight), _Text, UIRender.GetStyle("offer_banner_text"));

        _YOffset = RectInLCS.height / 3f;
        _XOffset = (RectInLCS.width + ImageWidth) / 2f + _Padding;
        UIButton.Create(this, "buy_button", new Rect(_XOffset, _YOffset, ButtonWidth, ButtonHeight), true, true, true, Utility.StringFormat(Language.Get("OFFERWALL_GET"), Language.Get(_StoreName).ToLower()), UIRender.GetStyle("offer_banner_watch_button"), ShowOffer, UIButtonHoverModificator.AppearingEffect);
    }


    private void CreateUnavailable()
    {
        if (this.IsNULL())
            return;

        RemoveLoader();

        // Horizontal margin kept on both sides of the image-and-text group.
        int _XOffset = 10;

        var _Style = new UIStyle(UIRender.GetStyle("offer_banner_text"));
        _Style.Alignment = TextAnchor.MiddleLeft;
        _Style.WrapStyle = UIStyle.WrapStyles.Wrap;

        string _Text = string.Format ("{0}\n{1}", m_IsVideoOffer==true? Language.Get("OFFER_VIDEOS_UNAVAILABLE"):Language.Get("NO_OFFERS_AVAILABLE_TEXT"), Language.Get("OFFER_COMEBACK_LATER"));
        // The text is as wide as it measures, but never wider than the space left beside the
        // image. A 600-wide compact banner has a 200-wide image, leaving 380, so a 250-wide text
        // keeps 250.
        float _TextWidth = Mathf.Min(RectInLCS.width - 2f * _XOffset - ImageWidth, _Style.CalcWidth(_Text));
        float _TotalWidth = _TextWidth + ImageWidth;

        // Centers image plus text within the margins. With those numbers the group is 450 wide and
        // starts at 10+(580-450)/2=75, and the text follows at 275.
        UIWebImage.Create(this, "image", new Rect(_XOffset + (RectInLCS.width - 2 * _XOffset - _TotalWidth) * .5f, (RectInLCS.height - ImageHeight) / 2f, ImageWidth, ImageHeight), m_ChipsImage);
        UILabel.Create(this, "text", new Rect(_XOffset + (RectInLCS.width - 2 * _XOffset - _TotalWidth) * .5f + ImageWidth, 0, _TextWidth, RectInLCS.height), _Text, _Style);
    }

    private void RemoveLoader()
    {
        // Clearing the field makes a later call a no-op; both the banner path and the unavailable
        // path call this.
        if (m_Loader.IsNotNULL())
        {
            m_Loader.Remove();
            m_Loader = null;
        }
    }

    private void ShowOffer()
    {
        // Video offers pass the refresh action along; offerwall offers are shown with the item
        // only.
        if (m_IsVideoOffer == true)
            OffersManager.ShowVideoOffer(m_Item, m_RefreshPage);
        else
            OffersManager.ShowOfferwall(m_Item);
    }
    #endregion

}
