using System;
using System.Collections.Generic;
using Adventize;
using SponsorPay;

/// <summary>
/// Free chips and coins: rewarded video from the video providers (Tapjoy, Fyber) and the offer wall
/// (Adventize). A provider takes part only when its app id is set in the project. The store asks for
/// free offers; a page gets a free item only when a provider or the wall really has an offer.
/// </summary>
public class OffersManager
{
	public static OffersManager instance { get; private set; }

	public static bool IsSupportOfferwall
	{
		get { return !string.IsNullOrEmpty(AppConfig.ADVENTIZE_APP_ID); }
	}

	public static bool IsSupportVideoOffers
	{
		get { return !string.IsNullOrEmpty(AppConfig.TAPJOY_APP_ID) || !string.IsNullOrEmpty(AppConfig.FYBER_APP_ID); }
	}

	/// <summary>
	/// Whether the last request for this kind of item found an offer (store badge, quest jump).
	/// </summary>
	public static bool HasOffers(StoreItem.ItemType _Type)
	{
		return instance != null && instance.m_HasOffers.Contains(_Type);
	}

	/// <summary>
	/// Called at login: makes the manager for this user.
	/// </summary>
	public static void SetUserID(ulong _UserID)
	{
		if (!IsSupportOfferwall && !IsSupportVideoOffers)
			return;

		if (instance == null)
			instance = new OffersManager();
		Print.Log(string.Format("OffersManager: user {0}", _UserID));
	}

	/// <summary>
	/// Asks the providers the item names, in its priority order, until one has a video.
	/// </summary>
	public static void RequestVideoOffers(FreeItem _Item, Action _Success, Action _Fail)
	{
		if (instance == null)
		{
			if (_Fail != null) _Fail();
			return;
		}
		instance.RequestVideo(instance.ProvidersFor(_Item), 0, _Item, _Success, _Fail);
	}

	/// <summary>
	/// Plays the video of the provider that has one; _Refresh runs when it is watched (the server
	/// credits the reward).
	/// </summary>
	public static void ShowVideoOffer(FreeItem _Item, Action _Refresh)
	{
		VideoProvider provider = instance == null ? null : instance.ProvidersFor(_Item).Find(p => p.VideoAvailable);
		if (provider == null)
		{
			UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("MAIN_FLOATING_FREE_CHIPS"), Language.Get("NO_OFFERS_AVAILABLE_TEXT"));
			return;
		}
		provider.ShowVideo(_Refresh);
	}

	public static void ShowOfferwall(FreeItem _Item)
	{
		UIDialogOfferWall.Instantiate();
	}

	/// <summary>
	/// The free items of a store page: one item for the page when a video or the offer wall has an
	/// offer, none otherwise.
	/// </summary>
	public void RequestFreeOffers(Action<List<StoreItem>> _Success, Action<string> _Fail, StoreItem.ItemType _Type)
	{
		string id = _Type == StoreItem.ItemType.Coins ? "FREE_ITEM_COINS" : "FREE_ITEM_CHIPS";

		Action<bool> checkWall = (bool _Video) =>
		{
			Action<bool> done = (bool _Wall) =>
			{
				var items = new List<StoreItem>();
				if (_Video || _Wall)
				{
					m_HasOffers.Add(_Type);
					items.Add(new FreeItem(null, Language.Get("MAIN_FLOATING_FREE_CHIPS"), string.Empty, id, _Type,
						_Video, 0, 0, 0, new Dictionary<string, Dictionary<string, string>>(), string.Empty, _Wall, 0, string.Empty));
				}
				else
				{
					m_HasOffers.Remove(_Type);
				}
				if (_Success != null) _Success(items);
			};

			if (IsSupportOfferwall)
				AdventizeSDK.GetOffers((OfferWallItem[] _Offers) => done(_Offers != null && _Offers.Length > 0), () => done(false));
			else
				done(false);
		};

		if (IsSupportVideoOffers)
			RequestVideo(m_Providers, 0, null, () => checkWall(true), () => checkWall(false));
		else
			checkWall(false);
	}

	public void Uninitialize()
	{
		foreach (VideoProvider provider in m_Providers)
			provider.Uninitialize();
		m_Providers.Clear();
		m_HasOffers.Clear();
		if (instance == this)
			instance = null;
	}

	private OffersManager()
	{
		if (!string.IsNullOrEmpty(AppConfig.TAPJOY_APP_ID))
			m_Providers.Add(new TapjoyVideoProvider());
		if (!string.IsNullOrEmpty(AppConfig.FYBER_APP_ID))
			m_Providers.Add(new FyberVideoProvider(new SponsorPayPlugin()));
	}

	// The item's providers in its priority order ("tapjoy,fyber"); all providers when it names none.
	private List<VideoProvider> ProvidersFor(FreeItem _Item)
	{
		if (_Item == null || string.IsNullOrEmpty(_Item.VideoOfferPriority))
			return m_Providers;

		var result = new List<VideoProvider>();
		foreach (string id in _Item.VideoOfferPriority.Split(','))
		{
			VideoProvider provider = m_Providers.Find(p => p.ProviderId == id.Trim());
			if (provider != null && !result.Contains(provider))
				result.Add(provider);
		}
		return result;
	}

	private void RequestVideo(List<VideoProvider> _Providers, int _Index, FreeItem _Item, Action _Success, Action _Fail)
	{
		if (_Index >= _Providers.Count)
		{
			if (_Fail != null) _Fail();
			return;
		}

		VideoProvider provider = _Providers[_Index];
		Dictionary<string, string> parameters = null;
		if (_Item != null && _Item.VideoProviders != null)
			_Item.VideoProviders.TryGetValue(provider.ProviderId, out parameters);

		provider.RequestVideo(parameters ?? new Dictionary<string, string>(), _Success, () => RequestVideo(_Providers, _Index + 1, _Item, _Success, _Fail));
	}

	private readonly List<VideoProvider> m_Providers = new List<VideoProvider>();
	private readonly HashSet<StoreItem.ItemType> m_HasOffers = new HashSet<StoreItem.ItemType>();
}
