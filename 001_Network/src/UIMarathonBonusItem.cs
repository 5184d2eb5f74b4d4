/*
 * Builds and animates one day tile of a daily-bonus marathon, which shows an icon, an amount, a
 * description and a top badge holding either the day number or a live countdown. The static Create
 * makes the node, and the instance Create lays out every child, keeping the badge, flag, white
 * frame, glow and clickable button hidden, then starts two coroutines. AnimateContent reveals the
 * hidden parts in turn (background, badge, flag), while TickTack counts m_LeftTime down once a
 * second, refreshes the badge text and calls the expiry callback. The item flags IsAdv, IsCurrent
 * and IsPrevious, checked in that priority, pick the styles and texts throughout.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;


public class UIMarathonBonusItem : UINode
{	
	private MarathonBonusItem m_Item = null;
	/// <summary>
	/// Local countdown in seconds, seeded from the item; TickTack decrements this copy, while the
	/// animation choices keep reading m_Item.LeftTime.
	/// </summary>
	private double m_LeftTime = 0;
	
	/// <summary>
	/// Clickable copy of the tile that only current items get; it stays hidden until AnimateBg
	/// shows it, and only its click runs m_Action.
	/// </summary>
	private UIButton m_AnimatedButton = null;
	private UINode m_WhiteFrame = null;
	private UINode m_GlowFrame = null;
	
	private UINode m_Description = null;
	
	private UIImage m_BadgeImage = null;
	private UIText m_BadgeText = null;
	
	private UIImage m_FlagImage = null;
	private UIText m_FlagText = null;
	
	private float m_StartAnimationDelay = 0f;
	/// <summary>
	/// When true, every reveal coroutine shows its part at once, with no delay, sound or tweening.
	/// </summary>
	private bool m_ForceAnimationDelay = false;
	
	private Action m_Action = null;
	private Action m_TimeExpiredAction = null;
	
	private SoundStore m_SoundStore = null;
	
	public UIMarathonBonusItem(){}
	
	public static UIMarathonBonusItem Create(
		UINode _Group, 
		string _ID, 
		Rect _Rect, 
		MarathonBonusItem _Item, 
		Action _Action, 
		Action _TimeExpiredAction, 
		SoundStore _SoundStore, 
		float _StartAnimationDelay = 0f, 
		bool _ForceAnimation = false)
	{
		UIMarathonBonusItem _Result = UITools.CreateObject<UIMarathonBonusItem>(_Group, _ID);
		_Result.Create(_Rect, _Item, _Action, _TimeExpiredAction, _StartAnimationDelay, _ForceAnimation, _SoundStore);
		return _Result;
	}
	
	public UINode BackGlow{
		get{return m_GlowFrame;}
	}
	
	public UINode FlagText{
		get{return m_FlagText;}
	}
	
	public UINode FlagImage{
		get{return m_FlagImage;}
	}
	
	/// <summary>
	/// Checked right after TickTack's decrement, so it turns true on the tick that takes m_LeftTime
	/// to zero or below.
	/// </summary>
	bool TimerExpired {
		get{ return (m_LeftTime <= 0); }
	}
	
	/// <summary>
	/// The first matching flag wins, so an item that is both advertised and current gets the yellow
	/// style.
	/// </summary>
	UIStyle ItemStyle{
		get{
			if (m_Item.IsAdv)		return UIRender.GetStyle("marathon_item_yellow");
			if (m_Item.IsCurrent)	return UIRender.GetStyle("marathon_item_green");
			if (m_Item.IsPrevious)	return UIRender.GetStyle("marathon_item_gray");
			return UIRender.GetStyle("marathon_item_blue");
		}
	}
	
	UIStyle BadgeBgStyle{
		get{
			if (m_Item.IsAdv)		return UIRender.GetStyle("marathon_badge_purple");
			if (m_Item.IsCurrent)	return UIRender.GetStyle("marathon_badge_red");
			if (m_Item.IsPrevious)	return UIRender.GetStyle("marathon_badge_gray");
			// Future days that still have a countdown get yellow; other future days get blue.
			if (m_Item.LeftTime>0)	return UIRender.GetStyle("marathon_badge_yellow");
			return UIRender.GetStyle("marathon_badge_blue");
		}
	}
	
	string TopText{
		get{
			if (m_Item.IsAdv)	return Language.Get("DAILY_BONUS_MARAPHON_GET_BONUS_EVERY_DAY");
			if (m_Item.IsCurrent) return DayNumberText;
			// Hours is only the hour part of the span; for example m_LeftTime 3725 gives 01:02:05.
			if (!m_Item.IsPrevious && m_LeftTime>0) { 
				var timeSpan = System.TimeSpan.FromSeconds(m_LeftTime);
				return string.Format("{0:00}:{1:00}:{2:00}",
							timeSpan.Hours,
							timeSpan.Minutes,
							timeSpan.Seconds);
			}
			return DayNumberText;
		}	
	}
	
	string DayNumberText{
		get{
			return Utility.StringFormat(Language.Get("DAILY_BONUS_MARAPHON_DAY"),m_Item.DayNumber.ToString().ToUpperInvariant());
		}
	}
	
	string Amount
	{
		get{
			if(m_Item != null)
			{
				// CaptionBig is passed both as the lookup key and as the default text.
				string defaultText = m_Item.CaptionBig;
				return Language.Get(m_Item.CaptionBig, "DAILY_BONUS", true, defaultText);
			}
			else
			{
				return string.Empty;
			}
		}
	}
	
	string Description{
		get{
			if (m_Item.IsAdv)		return string.Empty;
			if (m_Item.IsPrevious)	return Language.Get("DAILY_BONUS_MARAPHON_COLLECTED");
			// The key is built from the upper-cased item type, so a type of coins looks up
			// DAILY_BONUS_MARAPHON_ITEM_COINS.
			if(m_Item != null) {return Language.Get(Utility.StringFormat("DAILY_BONUS_MARAPHON_ITEM_{0}", m_Item.Type.ToUpperInvariant()));}
			else {return string.Empty;}

		}
	}

	void Create(
		Rect _Rect, 
		MarathonBonusItem _Item, 
		Action _Action, 
		Action _TimeExpiredAction, 
		float _StartAnimationDelay, 
		bool _ForceAnimation, 
		SoundStore _SoundStore
	){
		// Must run first so Rect and RectInLCS are set before any child rect is derived from them.
		base.Create(_Rect);
		
		m_Item					= _Item;
		m_LeftTime				= m_Item.LeftTime;
		m_StartAnimationDelay	= _StartAnimationDelay;
		m_ForceAnimationDelay	= _ForceAnimation;
		m_Action				= _Action;
		m_SoundStore			= _SoundStore;
		m_TimeExpiredAction		= _TimeExpiredAction;
		
		var topOffset		= 60f;	// top badge height
		var topOffsetUpDown	= 4f;	// offset for badge vert position
		if (AppConfig.IS_HD) topOffsetUpDown = 2f; 
		
		var bottomLabelHeight= 50f;	// height of the bottom description label
		
		
		// Children placed at -topY sit above the tile top, by 9 units normally and 7 in HD; the
		// flag shifts left by topYWithRardian, 10 or 8.
		var topY			= topOffsetUpDown + 5f; // padding it little bit 
		var topYWithRardian = topOffsetUpDown + 6f;
		
		// Base tile, drawn blue for the current day so the green animated button can fade in over
		// it; IgnoreEvents keeps it from reacting, and its click action is empty.
		UIButton.Create(this, "content", new Rect(0, 0, Rect.width, Rect.height), true, true, false, "", (_GroupNode)=>CreateIcon(_GroupNode, _Rect, bottomLabelHeight), m_Item.IsCurrent? UIRender.GetStyle("marathon_item_blue"):ItemStyle, ()=>{}, UIButtonHoverModificator.AppearingEffect, UIRender.GetStyle("marathon_button_item_shine")).IgnoreEvents = true;
	
		if (m_Item.IsCurrent || (m_Item.LeftTime > 0)) {
			var topStyle = UIRender.GetStyle("marathon_badge_blue");
			// Height is the wrapped text height plus the style's top and bottom borders, never
			// less than topOffset (60).
			var calcHeight = topStyle.CalcHeight(DayNumberText, Rect.width - 20f, true) + topStyle.Border.top + topStyle.Border.bottom;
			
			var topLabel = UILabel.Create(this, "top_label", new Rect(10, -topY, Rect.width - 20f, Mathf.Max(calcHeight, topOffset)), DayNumberText, topStyle);
		}
		
		
		
		
		if (m_Item.IsCurrent) {
			var whiteFrameStyle = UIRender.GetStyle("marathon_white_frame");
			m_WhiteFrame = UIFrame.Create(this, "white_frame", 
				whiteFrameStyle.AddPaddingToRect(RectInLCS, UIStyleStateType.Normal),
				whiteFrameStyle
				);
			
			m_WhiteFrame.gameObject.SetActive(false);
			
			var greenFrameStyle = UIRender.GetStyle("marathon_frame_glow");
			var offset = 20f;
			// The pivot is centred on the tile and its image is shifted back by half its size and
			// widened by 20 on each side, so scaling the pivot in AnimateGlow grows the glow about
			// the tile centre.
			m_GlowFrame = UINode.Create(this, "glow_pivot", new Rect(RectInLCS.x + RectInLCS.width*0.5f, RectInLCS.y + RectInLCS.height*0.5f, RectInLCS.width, RectInLCS.height));
			UIImage.Create(
					m_GlowFrame, 
					"glow_frame", 
					new Rect(m_GlowFrame.RectInLCS.x - m_GlowFrame.RectInLCS.width * 0.5f - offset, m_GlowFrame.RectInLCS.y - m_GlowFrame.RectInLCS.height * 0.5f - offset, m_GlowFrame.RectInLCS.width + offset * 2, m_GlowFrame.RectInLCS.height + offset * 2 ),
					greenFrameStyle
				);
			m_GlowFrame.gameObject.SetActive(false);
			
			// Reuses the child name content; unlike the base tile, this button uses ItemStyle and
			// invokes m_Action on click.
			m_AnimatedButton = UIButton.Create(this, "content", RectInLCS, true, true, false, "", (_GroupNode)=>CreateIcon(_GroupNode, _Rect, bottomLabelHeight), ItemStyle, ()=>{
				if (m_Action != null)
					m_Action();
			}, UIButtonHoverModificator.AppearingEffect, UIRender.GetStyle("marathon_button_shine"));
			
			m_AnimatedButton.gameObject.SetActive(false);
		}

		var topBagdeStyle	= BadgeBgStyle;
		var topBadgeRect	= topBagdeStyle.CalcHeight(TopText, Rect.width - 20f, true) + topBagdeStyle.Border.top + topBagdeStyle.Border.bottom;
		// Badge image and text share one rect and stay hidden until AnimateBadge reveals them.
		m_BadgeImage		= UIImage.Create(this, "top_image", new Rect(10, -topY, Rect.width - 20f, Mathf.Max(topBadgeRect, topOffset)), BadgeBgStyle);
		m_BadgeText			= UIText.Create(this, "top_text", new Rect(10, -topY, Rect.width - 20f, Mathf.Max(topBadgeRect, topOffset)), TopText, BadgeBgStyle);
		
		m_BadgeImage.gameObject.SetActive(false);
		m_BadgeText.gameObject.SetActive(false);
		
		m_Description = UIText.Create(this, "description", new Rect(0, _Rect.height - 60f, _Rect.width, 40f), Description, m_Item.IsPrevious? UIRender.GetStyle("marathon_gray_amount_description_text") : UIRender.GetStyle("marathon_amount_description_text"));

		
		if (m_Item.IsCurrent) {
			// The flag takes the description's place (y at Rect.height - 60), and AnimateFlag
			// hides the description when it shows the flag.
			m_FlagImage = UIImage.Create(this, "flag", new Rect(-topYWithRardian, Rect.height - 60f, Rect.width, 56f), UIRender.GetStyle("marathon_flag"));
			m_FlagText  = UIText.Create(this, "flag_text", new Rect(m_FlagImage.Rect.x + 30, m_FlagImage.Rect.y + 7, m_FlagImage.Rect.width - 50f, m_FlagImage.Rect.height - 20), Language.Get("DAILY_BONUS_MARAPHON_GET_YOUR_DAY"), UIRender.GetStyle("marathon_flag"));
			m_FlagImage.IgnoreEvents = true;
			m_FlagImage.gameObject.SetActive(false);
			m_FlagText.gameObject.SetActive(false);
		}
		// Advertised items show no amount.
		if(!m_Item.IsAdv)
		{
			UIText.Create(this, "amount", new Rect(0, _Rect.height - 110f, _Rect.width, 40f), Amount,  m_Item.IsPrevious ? UIRender.GetStyle("marathon_amount_gray_text") : UIRender.GetStyle("marathon_amount_text"));
		}
		// Both coroutines start after every child exists; TickTack runs its first step at once, so
		// the badge already shows LeftTime minus one second.
		StartCoroutine(AnimateContent());
		StartCoroutine(TickTack());
	}
	
	/// <summary>
	/// Icons are parented to this node rather than _Node, and are centred using _Rect.
	/// </summary>
	void CreateIcon(UINode _Node, Rect _Rect, float _LabelHeight) {
		

		if (m_Item.IsAdv) {
			UIImage.Create(
				this, 
				"adv_icon", 
				new Rect(5f, _LabelHeight - 20f, Rect.width - 10f, Rect.height - _LabelHeight), 
				UIRender.GetStyle("marathon_adv_icon"));
		} else {
			UIStyle style = null;
			Rect positionRect = new Rect();
			if(m_Item.IsGift || m_Item.IsProperty)
			{
				// Gifts and properties take their icon from the shop entry; if none is found the
				// error is logged, style stays null and no icon is drawn.
				ShopItem shopItem = ShopManager.instance.GetItemByTypeID(m_Item.Id);
				if(shopItem == null) {
					Print.LogError("Couldn't get shopItem for gift: " + m_Item.Id);
				}
				else
				{
					style = AtlasManager.Instance.PrefetchStoreItemIcon(shopItem.Icon);
				}
				int imgSize = 120;
				// Centred horizontally: on a tile 200 wide the 120 icon starts at x 40.
				positionRect = new Rect((_Rect.width - imgSize ) * 0.5f, 50f, imgSize,imgSize);
			}
			else 
			{
				style = AtlasManager.Instance.PrefetchDailyBonusIcon(m_Item.Id);
				int imgSize = 150;
				positionRect = new Rect((_Rect.width - imgSize ) * 0.5f, 40f, imgSize,imgSize);
			}
			if (style != null)
			{
				var iconNode = UIWebImage.Create(
					this, 
					"icon", 
					positionRect, 
					style);
				iconNode.IgnoreEvents = true;
				if (m_Item.IsPrevious) {
					// Collected days show the icon at 40% of its alpha.
					iconNode.Color =new Color(iconNode.Color.r, iconNode.Color.g, iconNode.Color.b, iconNode.Color.a * 0.4f );
				}
			}
		}
	}
	
	/// <summary>
	/// The start delay applies only to non-forced, non-collected items that are current or counting
	/// down.
	/// </summary>
	IEnumerator AnimateContent() {
		if (m_ForceAnimationDelay == false)
			if (m_Item.IsPrevious == false)
				if(m_Item.IsCurrent || (m_Item.LeftTime > 0))
					yield return new WaitForSeconds(m_StartAnimationDelay);
		

		// The background runs in parallel, while badge and then flag are awaited in turn; for
		// non-current items AnimateBg and AnimateFlag exit at once, since their nodes exist only
		// for current items.
		StartCoroutine( AnimateBg(m_ForceAnimationDelay || !m_Item.IsCurrent ));
		yield return new WaitForSeconds(0.1f);
		// The badge appears without animation for forced or collected items and for future items
		// with less than one second left.
		yield return StartCoroutine( AnimateBadge(m_ForceAnimationDelay || m_Item.IsPrevious || (!m_Item.IsCurrent && (m_Item.LeftTime< 1))));
		yield return StartCoroutine( AnimateFlag(m_ForceAnimationDelay || !m_Item.IsCurrent ));

	}

	IEnumerator TickTack()
	{
		// Example: LeftTime 2.5 reads 1.5, then 0.5, then -0.5, when the expiry callback runs once
		// and the loop ends.
		while (m_LeftTime > 0 && m_Item.IsPrevious == false) {
			m_LeftTime -= 1;
			if (m_BadgeText.IsNotNULL()) {
				m_BadgeText.Text = TopText;
			}
			if(TimerExpired && m_TimeExpiredAction != null)
			{
				m_TimeExpiredAction();
			}
			yield return new WaitForSeconds(1);
		}
	}	
	
	IEnumerator AnimateBg(bool _ForceAnimation = false, float _StartDelay = 0) {
		if (m_AnimatedButton.IsNULL()) yield break;
		
		// Clicks stay blocked until the fade-in finishes.
		m_AnimatedButton.IgnoreEvents = true;
		
		if (_ForceAnimation == false) {
			yield return new WaitForSeconds(_StartDelay);
		} else {
			m_AnimatedButton.IgnoreEvents = false;
			m_AnimatedButton.gameObject.SetActive(true);
			yield break;
		}
		// Starts nearly transparent and fades to full alpha over one second while AnimateGlow runs
		// alongside.
		m_AnimatedButton.Color = new Color(m_AnimatedButton.Color.r, m_AnimatedButton.Color.g, m_AnimatedButton.Color.b, 0.1f);
		
		
		
		m_AnimatedButton.gameObject.SetActive(true);
		
		StartCoroutine(AnimateGlow(_ForceAnimation));
		
		yield return StartCoroutine(Coroutines.ColorLerp(m_AnimatedButton, m_AnimatedButton.Color, new Color(m_AnimatedButton.Color.r, m_AnimatedButton.Color.g, m_AnimatedButton.Color.b, 1), 1f));
		
		m_AnimatedButton.IgnoreEvents = false;
	}
	
	IEnumerator AnimateGlow(bool _ForceAnimation = false, float _StartDelay = 0) {
		if (_ForceAnimation)
			yield break;
		
		if (m_Item.IsCurrent && m_WhiteFrame.IsNotNULL()) {
			m_WhiteFrame.gameObject.SetActive(true);
		}
		// A 0.04 second fade to zero alpha makes the white frame a brief flash.
		yield return StartCoroutine(Coroutines.ColorLerp(m_WhiteFrame, m_WhiteFrame.Color, new Color(m_WhiteFrame.Color.r, m_WhiteFrame.Color.g, m_WhiteFrame.Color.b, 0), 0.04f));
		yield return new WaitForSeconds(0.1f);
		if (m_GlowFrame.IsNotNULL() ) {	
			m_GlowFrame.gameObject.SetActive(true);
		}
		// The glow fades from 0.3 to 0 alpha over 0.9 seconds while scaling from 1 to 1.3 over one
		// second, and is hidden afterwards.
		StartCoroutine(Coroutines.ColorLerp(m_GlowFrame, new Color(m_GlowFrame.Color.r, m_GlowFrame.Color.g, m_GlowFrame.Color.b, 0.3f), new Color(m_GlowFrame.Color.r, m_GlowFrame.Color.g, m_GlowFrame.Color.b, 0f), 0.9f));
		yield return  StartCoroutine(Coroutines.ScaleLerp(m_GlowFrame.transform, new Vector3(1f,1f,1f), new Vector3(1.3f,1.3f,1.3f), 1f));
		if (m_GlowFrame.IsNotNULL() ) {	
			m_GlowFrame.gameObject.SetActive(false);
		}
	}

	IEnumerator AnimateFlag(bool _ForceAnimation = false, float _StartDelay = 0) {
		if (m_FlagImage.IsNULL() || m_FlagText.IsNULL())
			yield break;
		if (_ForceAnimation) {
			m_FlagImage.gameObject.SetActive(true);
			m_FlagText.gameObject.SetActive(true);
			m_Description.gameObject.SetActive(false);
			yield break;
		}
		yield return new WaitForSeconds(_StartDelay);
		m_Description.gameObject.SetActive(false);
		m_FlagImage.gameObject.SetActive(true);
		// The flag unrolls horizontally from 10% width in 0.12 seconds, then the text appears and
		// an elastic ease settles it from 106% width.
		yield return StartCoroutine(Coroutines.ScaleLerp(m_FlagImage.transform, new Vector3(0.1f, 1, 1), new Vector3(1, 1, 1), 0.12f));
		m_FlagText.gameObject.SetActive(true);
		yield return StartCoroutine(Coroutines.ScaleEaseOutElastic(m_FlagImage.transform, new Vector3(1.06f, 1, 1), m_FlagImage.transform.localScale, 0.52f));
	}
	
	IEnumerator AnimateBadge(bool _ForceAnimation = false, float _StartDelay = 0) {
		if (m_BadgeText.IsNULL() || m_BadgeImage.IsNULL()) {
			yield break;
		}
		if (_ForceAnimation == false) {
			yield return new WaitForSeconds(_StartDelay);
		} else {
			m_BadgeImage.gameObject.SetActive(true);
			m_BadgeText.gameObject.SetActive(true);
			yield break;
		}
		// One sound plays for the current day and another for a day still counting down; any other
		// day reveals silently.
		if (m_SoundStore != null && m_Item != null) {
			if(m_Item.IsCurrent)
			{
				m_SoundStore.PlaySfx("prize_fly",-1, true);
			}
			else if(m_Item.LeftTime > 0)
			{
				m_SoundStore.PlaySfx("touch_probe",-1, true);
			}
		}
		m_BadgeImage.gameObject.SetActive(true);
		m_BadgeText.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.1f);
		// Stretches the badge vertically to 112%, then eases elastically from 118% back to normal.
		yield return StartCoroutine(Coroutines.ScaleLerp(m_BadgeImage.transform, new Vector3(1, 1, 1), new Vector3(1, 1.12f, 1), 0.1f));
		yield return StartCoroutine(Coroutines.ScaleEaseOutElastic(m_BadgeImage.transform, new Vector3(1f, 1.18f, 1), new Vector3(1f, 1f, 1f), 0.56f));
	}
	
}
