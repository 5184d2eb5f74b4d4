/*
 * Keeps a runtime atlas of UI sprites whose textures come either from bundled Resources or from
 * the web through a file cache. Register records a callback under a key and creates a placeholder
 * UIAtlasRect. When the rect is on screen or a size is requested, a texture load starts: resource
 * textures go straight into m_TryBakeQueue, while web images wait in m_LoadImageQueue until Update
 * starts a LoadImage coroutine, which later adds the decoded texture to m_TryBakeQueue.
 * UpdateQueue packs the waiting textures, and OnImageLoaded passes the packed rect to every
 * request registered under that key. The Prefetch methods build UIStyles that carry an
 * ImageRequest for one kind of image source.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Collections;
using UnityEngine;

using AltLinq;

using The31.Extensions;

public class AbstractAtlasManager : UIRuntimeAtlas, IUIRepackagingAtlas
{
	/// <summary>
	/// Update starts another queued web load only while m_CoroutinesNum, the count of running
	/// LoadImage coroutines, is below this limit.
	/// </summary>
	private const int LOAD_IMAGES_THREAD_MAX_NUM = 10;
	/// <summary>
	/// Minimum number of seconds between two non-forced Defragmentation runs.
	/// </summary>
	private const float FORCE_DEFRAGMENTATION_DELAY = 60f;
	
	/// <summary>
	/// One callback's subscription to a key. It remembers the last sprite it delivered, so the same
	/// sprite is not delivered twice, and the last valid sprite, so a placeholder cannot replace a
	/// real image.
	/// </summary>
	private class SpriteRequest
	{
		/// <summary>
		/// True until the first Fulfill. FreeableSprites uses it to put on-screen sprites with a
		/// request that has never been served first.
		/// </summary>
		public bool NewBorn { get; private set; }
		
		private Action<UIAtlasRect> m_Callback;

		private UIAtlasRect m_LastValidSprite;
		private UIAtlasRect m_PrevFullfiledSprite;

		public void FullFillDefaultSprite(UIAtlasRect _Sprite)
		{
			// Skips the placeholder when this request already holds a different sprite that is
			// still valid. Example: a loaded avatar keeps showing when the default style's sprite
			// arrives later.
			if (m_LastValidSprite != null && m_LastValidSprite != _Sprite && m_LastValidSprite.Valid)
			{
				return;
			}
			Fulfill(_Sprite);
		}

		public void Fulfill(UIAtlasRect _Sprite)
		{
			// A sprite equal to the one delivered last time is not passed to the callback again.
			if (m_PrevFullfiledSprite == _Sprite)
			{
				return;
			}
			m_PrevFullfiledSprite = _Sprite;

			NewBorn = false;

			if (!_Sprite.Valid)
			{
				m_LastValidSprite = null;
			}
			else
			{
				m_LastValidSprite = _Sprite;
			}

			if (m_Callback != null)
			{
				m_Callback(_Sprite);
			}
		}

		/// <summary>
		/// Unregister uses this to remove requests by their callback.
		/// </summary>
		public bool CompareCallbacks (Action<UIAtlasRect> _Callback)
		{
			return _Callback == m_Callback;
		}

		public SpriteRequest(Action<UIAtlasRect> _Callback)
		{
			m_Callback = _Callback;
			NewBorn = true;
		}
	}

	/// <summary>
	/// Registry entry for one key: the ImageRequest (null for resource sprites), the placeholder
	/// sprite once it arrives, and every subscribed request.
	/// </summary>
	private class RegisterRequest
	{
		public ImageRequest ImageRequest { get; set; }
		public UIAtlasRect DefaultSprite;

		public List<SpriteRequest> SpriteRequestList = new List<AbstractAtlasManager.SpriteRequest>();

		public void OnDefaultSpriteUpdate(UIAtlasRect _Sprite)
		{
			DefaultSprite = _Sprite;
			// Iterates over a copy because a callback may Register or Unregister while the loop is
			// running, which changes SpriteRequestList.
			List<SpriteRequest> requestListCopy = new List<AbstractAtlasManager.SpriteRequest>(SpriteRequestList);
			foreach (var listItem in requestListCopy)
			{
				listItem.FullFillDefaultSprite(_Sprite);
			}
		}
	}

	/// <summary>
	/// A loaded texture waiting to be packed, with the cleanup to run on it and the scale to pack
	/// it at.
	/// </summary>
	private class BakeTexture
	{
		public Texture2D Tex { get; private set; }
		public Action<Texture2D> Clean { get; private set; }
		public float Scale { get; set; }

		public BakeTexture(Texture2D _Tex, Action<Texture2D> _Clean, float _Scale)
		{
			Tex = _Tex;
			Clean = _Clean;
			Scale = _Scale;
		}
	}

	private UIStyle m_DefaultAvatar;

	/// <summary>
	/// Registrations keyed by MakeKey: the ImageKey for web images, the sprite name otherwise.
	/// </summary>
	private Dictionary<string, RegisterRequest> m_Registry = new Dictionary<string, RegisterRequest>();
	/// <summary>
	/// Maps each callback to the request list of the key it was most recently registered under;
	/// Unregister relies on this map.
	/// </summary>
	private Dictionary<Action<UIAtlasRect>, List<SpriteRequest>> m_CallbacksMap = new Dictionary<Action<UIAtlasRect>, List<SpriteRequest>>();

	/// <summary>
	/// Web loads that have not started yet, keyed by image key; each value starts the coroutine
	/// when Update runs it.
	/// </summary>
	private Dictionary<string, Action> m_LoadImageQueue = new Dictionary<string, Action>();
	/// <summary>
	/// Keys whose texture load is deferred to the next UpdateQueue.
	/// </summary>
	private Queue<string> m_StartLoadTextureQuque = new Queue<string>();
	/// <summary>
	/// Textures that are ready to be packed, keyed by sprite key.
	/// </summary>
	private Dictionary<string, BakeTexture> m_TryBakeQueue = new Dictionary<string, BakeTexture>();

	private int m_CoroutinesNum;
	/// <summary>
	/// Image keys with a web load in progress. A key leaves the set when its texture reaches the
	/// bake queue, or at Defragmentation if the load failed.
	/// </summary>
	private HashSet<string> m_CoroutineSet = new HashSet<string>();
	/// <summary>
	/// Keys whose web load ended without a texture. They stay in m_CoroutineSet, which blocks any
	/// new load for them, until Defragmentation releases them.
	/// </summary>
	private HashSet<string> m_FailedCoroutines = new HashSet<string>();

	private float m_LastDefragmentationTime;

	public AbstractAtlasManager() : base() {}
	
	//-----------------------------------------------------------------
	// API
	//

	private static string AVATAR_SOURCE = "http://resource.{0}/poker/data/avatars/{1}.png";
	private static string ACHIEVEMENT_SOURCE = "http://resource.{0}/poker/data/achievements/{1}.png";
	private static string STORE_GROUP_SOURCE = "http://resource.{0}/poker/data/gifts/{1}.png";
	private static string STORE_ITEM_SOURCE = "http://resource.{0}/poker/data/gifts/{1}.png";
	private static string DAILY_BONUS_SOURCE = "http://resource.{0}/poker/data/dailybonus/{1}.png";
	private static string QUESTS_SOURCE = "http://resource.{0}/poker/data/quests/{1}.png";
	private static string GAME_ICONS_SOURCE = "http://resource.{0}/poker/data/gameicons/{1}.png";
	private static string HD_SUFFIX = "_hd";
	private static string QD_SUFFIX = "_qd";

	/// <summary>
	/// Drops all atlases and releases failed web keys so they can be loaded again. A non-forced
	/// call is skipped within 60 seconds of the last run: after a run at 100 s, an unforced call at
	/// 130 s returns at once and one at 170 s runs.
	/// </summary>
	public void Defragmentation(Boolean _Force = true)
	{
		if (!_Force && Time.realtimeSinceStartup - m_LastDefragmentationTime < FORCE_DEFRAGMENTATION_DELAY)
		{
			return;
		}
		m_LastDefragmentationTime = Time.realtimeSinceStartup;
		RemoveAllAtlases();
		foreach (string coroutineKey in m_FailedCoroutines)
		{
			if (m_CoroutineSet.Contains(coroutineKey))
			{
				m_CoroutineSet.Remove(coroutineKey);
			}
		}
		m_FailedCoroutines.Clear();
		ClearImagesFromMemory();
	}

	/// <summary>
	/// Runs a forced defragmentation and then forgets all registrations. Entries in m_CallbacksMap
	/// still point at the old request lists.
	/// </summary>
	public void ClearRegistry()
	{
		Defragmentation(true);
		m_Registry.Clear();
	}

	/// <summary>
	/// Returns null for an empty key or a key with no rect. The rect it returns may still be
	/// invalid, meaning not yet baked.
	/// </summary>
	public UIAtlasRect GetLoadedSprite(string _SpriteName, ImageRequest _Request)
	{
		string key = MakeKey(_SpriteName, _Request);
		if (String.IsNullOrEmpty(key))
		{
			return null;
		}
		if (!SpriteIsLoaded(key))
		{
			return null;
		}
		return m_Sprites[key];
	}

	/// <summary>
	/// Adds a request and creates the rect if needed. An invalid rect is baked now only when a size
	/// is requested or the rect is on screen. Otherwise the callback gets the current rect right
	/// away, even if invalid, and the rect's priority handler starts the bake once it comes on
	/// screen.
	/// </summary>
	public void Register(string _SpriteName, UIScaleMode _ScaleMode, ImageRequest _Request, Action<UIAtlasRect> _UpdateCallback, bool _SizeRequest = false)
	{
		string key = MakeKey(_SpriteName, _Request);

		if (String.IsNullOrEmpty(key))
		{
			return;
		}

		if (!m_Registry.ContainsKey(key))
		{
			m_Registry.Add(key, new RegisterRequest () {ImageRequest = _Request});
		}

		SpriteRequest spriteRequest = new SpriteRequest(_UpdateCallback);

		m_Registry[key].SpriteRequestList.Add(spriteRequest);
		// Overwrites any earlier mapping for this callback, so one callback tracks only its latest
		// key.
		m_CallbacksMap[_UpdateCallback] = m_Registry[key].SpriteRequestList;		

		InitSprite(key, _ScaleMode);

		UIAtlasRect m_Sprite = GetSprite(key);

		if (!m_Sprite.Valid && (_SizeRequest || m_Sprite.GetPriority() == UIAtlasRect.Priority.OnScreen))
		{
			// With a size request, the SpriteRequest is passed so the texture loads in this call.
			// Without it, the key is only queued for UpdateQueue.
			BakeSprite(m_Sprite, _SizeRequest ? spriteRequest : null);
		}
		else
		{
			spriteRequest.Fulfill(m_Sprite);
		}
	}

	/// <summary>
	/// Removes every request holding this callback from the mapped list. A callback that was never
	/// registered is ignored.
	/// </summary>
	public void Unregister(Action<UIAtlasRect> _UpdateCallback)
	{
		if (m_CallbacksMap.ContainsKey(_UpdateCallback))
		{
			if (m_CallbacksMap[_UpdateCallback] != null)
			{
				m_CallbacksMap[_UpdateCallback].RemoveAll(_SpriteRequest => _SpriteRequest.CompareCallbacks(_UpdateCallback));
			}
			m_CallbacksMap.Remove(_UpdateCallback);
		}
	}

	public UISuffixSet GetCurrentSuffixes()
	{
		// SD is always included; Retina is added on HD builds and VIP when the account enables the
		// VIP skin.
		UISuffix suffisesFlags = UISuffix.None;
		if (AppConfig.IS_HD)
		{
			suffisesFlags |= UISuffix.Retina;
		}
		suffisesFlags |= UISuffix.SD;

		if (Account.instance != null && Account.instance.EnableVipSkin)
		{
			suffisesFlags |= UISuffix.VIP;
		}

		return new UISuffixSet(suffisesFlags);
	}

	//-----------------------------------------------------------------
	// UIRuntimeAtlas implementation
	//

	protected override int AtlasSize { get { return 2048; } }

	protected override bool GrowUpBehaviour { get { return true; } }

	protected override bool NewAtlasBehaviour { get { return true; } }

	protected override void UpdateQueue ()
	{
		// Loops until both queues are empty, because loading resource sprites fills m_TryBakeQueue
		// within the same pass and packing can queue more keys.
		while (m_TryBakeQueue.Count > 0 || m_StartLoadTextureQuque.Count > 0)
		{
			while (m_StartLoadTextureQuque.Count > 0)
			{
				string m_sSpriteToBake = m_StartLoadTextureQuque.Dequeue();
				// Keys that no longer have any subscriber are dropped without loading.
				if (m_Registry.ContainsKey(m_sSpriteToBake) && m_Registry[m_sSpriteToBake].SpriteRequestList.Count > 0)
				{
					StartLoadTextureAndBake(m_sSpriteToBake, null);
				}
			}
			while (m_TryBakeQueue.Count > 0)
			{
				// A scale of about 1 passes int.MaxValue as the size. Any other scale passes the
				// scaled width: Scale 0.5 on a 512-pixel texture gives 256.
				List<TexturePackOrder> m_TempTexturesPackOrder = new List<TexturePackOrder>(m_TryBakeQueue.Select(
					p => new TexturePackOrder(p.Key, p.Value.Tex, GetSprite (p.Key), !Mathf.Approximately(p.Value.Scale, 1) ? Mathf.RoundToInt(p.Value.Scale * p.Value.Tex.width) : int.MaxValue, p.Value.Clean)));
				// Cleared before packing, so textures added during PackQueue are handled in the
				// next pass of the loop.
				m_TryBakeQueue.Clear();
				PackQueue(m_TempTexturesPackOrder);
			}
		}

		CacheManager.UpdateCacheQueue();

		base.UpdateQueue();
	}	

	private void Update()
	{
		// Runs queued loads in dictionary order. StartCoroutine runs LoadImage up to its first
		// yield, so m_CoroutinesNum goes up before this check is made again. An action that finds
		// its key already busy starts nothing, but it is still removed from the queue.
		while (m_LoadImageQueue.Count > 0 && m_CoroutinesNum < LOAD_IMAGES_THREAD_MAX_NUM)
		{
			Action action = m_LoadImageQueue.Values.FirstOrDefault();
			string key = m_LoadImageQueue.Keys.FirstOrDefault();
			if (m_LoadImageQueue.ContainsKey(key))
			{
				m_LoadImageQueue.Remove(key);
			}
			if (action != null)
			{
				action();
			}
		}
	}

	/// <summary>
	/// Each pause or resume notification forces a defragmentation.
	/// </summary>
	private void OnApplicationPause(bool _Pause)
	{
		Defragmentation(true);
	}	

	private String MakeKey(string _SpriteName, ImageRequest _Request)
	{
		return _Request != null ? _Request.ImageKey : _SpriteName;
	}

	private void BakeSprite(UIAtlasRect _Sprite, SpriteRequest _SpriteRequest)
	{
		// Finds the rect's key by searching m_Sprites; a rect that is not in the map gets no bake.
		String key = GetSpriteKey(_Sprite);
		if (String.IsNullOrEmpty(key))
		{
			return;
		}
		// With no request, the key is queued once, and the load waits for UpdateQueue.
		if (_SpriteRequest == null)
		{
			if (!m_StartLoadTextureQuque.Contains(key))
			{
				m_StartLoadTextureQuque.Enqueue(key);
			}
			return;
		}

		// If a texture is already waiting to be packed, the rect is delivered now; otherwise the
		// texture is loaded in this call.
		Texture2D tex = TexFromQueue(key);
		if (tex == null)
		{
			StartLoadTextureAndBake(key, _SpriteRequest);
			return;
		}

		_SpriteRequest.Fulfill(_Sprite);
	}

	private Texture2D TexFromQueue(string _Key)
	{
		return m_TryBakeQueue.ContainsKey(_Key) ? m_TryBakeQueue[_Key].Tex : null;
	}

	private String GetSpriteKey(UIAtlasRect _Sprite)
	{
		// Linear search over all sprites; returns null when the rect is absent.
		return m_Sprites.Where(entry => entry.Value == _Sprite).Select(entry => entry.Key).FirstOrDefault();
	}

	private void D(String _Str)
	{
		Print.LogError(String.Format("[AtlasManager] {0}", _Str));
	}

	protected override void DoInit()
	{
		// Default avatar style, which PrefetchAvatar passes as the fallback image.
		m_DefaultAvatar = UIRender.GetStyle("default_avatar");
	}

	/// <summary>
	/// True only when the key is in none of the four load stages. This keeps a second web load from
	/// starting for the same key.
	/// </summary>
	private bool KeyIsNOTInQueues(string _Key)
	{
		return 
			!m_StartLoadTextureQuque.Contains(_Key) &&
			!m_TryBakeQueue.ContainsKey(_Key) && 
			!m_CoroutineSet.Contains(_Key) &&
			!m_LoadImageQueue.ContainsKey(_Key); 
	}

	/// <summary>
	/// Handles two cases. A resource sprite (no ImageRequest) is loaded from Resources, or reused
	/// from the bake queue, sized, and queued for packing. A web sprite whose style names an image
	/// first gets that image registered as its placeholder. Then, for a deferred call only, its
	/// download is queued if the key is not already being loaded.
	/// </summary>
	private void StartLoadTextureAndBake(String _SpriteName, SpriteRequest _SpriteRequest)
	{
		bool needFulfill = _SpriteRequest != null;

		ImageRequest imageRequest = m_Registry.ContainsKey(_SpriteName) ? m_Registry[_SpriteName].ImageRequest : null;

		BakeTexture texture = null;
		bool queued = m_TryBakeQueue.ContainsKey(_SpriteName);

		if (imageRequest == null)
		{
			texture = !queued ? LoadSpriteTex(_SpriteName) : m_TryBakeQueue[_SpriteName];
		}
		
		// Taken as default
		if (imageRequest != null && imageRequest.Style != null && !String.IsNullOrEmpty(imageRequest.Style.StateNormal.ImageName))
		{
			if (!needFulfill)
			{
				// The placeholder is registered without an ImageRequest, so its key is the image
				// name. Its sprite reaches all subscribers through OnDefaultSpriteUpdate.
				Register(imageRequest.Style.StateNormal.ImageName, GetSprite(_SpriteName).ScaleMode, null, m_Registry[_SpriteName].OnDefaultSpriteUpdate);
			}
			else
			{
				// Size request set, so the placeholder loads in this call and is delivered to this
				// one request.
				Register(imageRequest.Style.StateNormal.ImageName, GetSprite(_SpriteName).ScaleMode, null, _SpriteRequest.Fulfill, true);
			}
		}

		if (imageRequest == null)
		{
			UIAtlasRect tempSprite = GetSprite(_SpriteName);
			
			if (tempSprite == null)
			{
				Print.LogError("sprite is null!");
				return;
			}
			
			if (texture != null && texture.Tex != null)
			{
				// A texture already waiting to be packed was sized when it was loaded.
				if (tempSprite != null && !queued)
				{
					// Example: Scale 0.5 and a 1024x512 texture give PixelSize 512x256, and a rect
					// Scale of 2 set from a retina name becomes 1.
					float scale = texture.Scale;
					tempSprite.Scale *= scale;
					tempSprite.PixelSize = new UISize(scale * texture.Tex.width, scale * texture.Tex.height);
				}
				
				if (!needFulfill)
				{
					m_TryBakeQueue[_SpriteName] = texture;
				}
				else
				{
					m_TryBakeQueue[_SpriteName] = texture;
					_SpriteRequest.Fulfill(tempSprite);
				}
			}
			else
			{
				// No texture was found, so the rect is marked invalid with zero size.
				tempSprite.PixelSize = new UISize(0, 0);
				tempSprite.Valid = false;
				if (needFulfill)
				{
					_SpriteRequest.Fulfill(null);
				}
			}
		}

		// Only deferred calls queue a download; a direct request for a web image gets just the
		// placeholder.
		if (imageRequest != null && _SpriteRequest == null && KeyIsNOTInQueues(imageRequest.ImageKey))
		{
			m_LoadImageQueue.Add(imageRequest.ImageKey, 
				() => 
				{
					// Checked again at start time, because the key may have entered another stage
					// while it waited in the queue.
					if (KeyIsNOTInQueues(imageRequest.ImageKey))
					{
						 m_CoroutineSet.Add(imageRequest.ImageKey);
					StartCoroutine(LoadImage(imageRequest.ImageKey, new Image(imageRequest.Style), imageRequest.Url, imageRequest.WebImageScale, imageRequest.AsReadable, imageRequest.DataHash, imageRequest.RemoteHashRequered, int.MaxValue, imageRequest.ClearUrl,null,imageRequest.IgnoreProxy));
					}
				});
		}
	}

	private List<SpriteRequest> GetRequestsForSprite(string _SpriteKey)
	{
		// Has a side effect: a missing key gets an empty registry entry. The list returned is a
		// copy.
		if (!m_Registry.ContainsKey(_SpriteKey))
		{
			m_Registry[_SpriteKey] = new RegisterRequest();
		}
		return new List<SpriteRequest>(m_Registry[_SpriteKey].SpriteRequestList);
	}

	private float GetScaleByName(string _Name)
	{
		if (string.IsNullOrEmpty(_Name))
		{
			return 1;
		}
		
		// Names carrying the retina suffix written with "@" are treated as double-density art.
		if (_Name.Contains(ExtensionSuffix.ToFilenameSuffix(UISuffix.Retina, "@")))
		{
			return 2;
		}
		return 1;
	}

	private void InitSprite(String _Name, UIScaleMode _ScaleMode)
	{
		if (String.IsNullOrEmpty(_Name))
		{
			return;
		}

		// Creates the rect only once. Its priority handler queues a bake when an invalid rect
		// comes on screen; this is how sprites registered off screen get loaded later.
		if (!SpriteIsLoaded(_Name))
		{
			UIAtlasRect sprite = new UIAtlasRect(_ScaleMode);

			sprite.OnPriorityChanged += _Sprite =>
			{
				if (_Sprite.GetPriority() == UIAtlasRect.Priority.OnScreen && !_Sprite.Valid)
				{
					BakeSprite(_Sprite, null);
				}
			};

			m_Sprites[_Name] = sprite;
		}
	}

	private UIAtlasRect GetSprite (String _Name)
	{
		if (String.IsNullOrEmpty(_Name))
		{
			return null;
		}

		// A key used before InitSprite gets a ScaleToFit rect and an error log.
		if (!SpriteIsLoaded(_Name))
		{
			Print.LogError("Try to GetSprite before it was inited: " + _Name);
			InitSprite(_Name, UIScaleMode.ScaleToFit);
		}

		return m_Sprites[_Name];
	}
	
	private Boolean SpriteIsLoaded (String _Name)
	{
		return !String.IsNullOrEmpty(_Name) && m_Sprites.ContainsKey(_Name) && m_Sprites[_Name] != null;
	}

	private Boolean SpriteIsBaked (String _Name)
	{
		return SpriteIsLoaded(_Name) && GetSprite(_Name).Valid;
	}

	private BakeTexture LoadSpriteTex(string _Name)
	{
		UISuffixSet currentSuffixes = GetCurrentSuffixes();
		
		// Tries suffix sets in the order DowngradedVersionsForSprites yields them, using the path
		// "Atlases/" plus the name plus the suffixes. The first match wins.
		foreach (UISuffixSet altSuffixSet in currentSuffixes.DowngradedVersionsForSprites())
		{
			string requestKey = "Atlases/" + _Name + altSuffixSet.ToString();
			
			Texture2D texture;
			TextureFormat format;
			Action<Texture2D> cleanUp;
			
			if (LoadTexture(requestKey, out texture, out format, out cleanUp))
			{
				{
					UIAtlasRect sprite = GetSprite(_Name);
					if (sprite != null)
					{
						sprite.SuffixSet = currentSuffixes;
						sprite.Scale = GetScaleByName(requestKey);
						sprite.Format = format;
					}
				}
				
				// Scale is the UI scale factor, halved for retina art and capped at 1. With factor
				// 1 and a retina texture, Scale is 0.5.
				BakeTexture result = new BakeTexture(texture, cleanUp, Mathf.Min((UICamera.scaleFactor.ToValue() / (altSuffixSet.HasRetina ? 2 : 1)), 1));
				
				if (result.Scale * Mathf.Max(texture.width, texture.height) > AtlasSize)
				{
					// Example: Scale 1 and a texture 4096 pixels wide give 0.5 × 2048 / 4096 =
					// 0.25, so it is packed 1024 pixels wide.
					result.Scale = 0.5f * (AtlasSize / Mathf.Max((result.Scale * texture.width), result.Scale * texture.height));
					Print.LogError("Achtung! Texture size is much more that max atlas size! " + _Name);
				}
				return result;
			}
		}
		
		Print.LogError("Couldn't find resource: " + _Name);
		return null;
	}

	private bool LoadTexture(string _FileName, out Texture2D _Texture, out TextureFormat _Format, out Action<Texture2D> _Clean)
	{
		_Texture = null;
		_Clean = null;
		_Format = TextureFormat.ARGB32;

		UnityEngine.Object asset = Resources.Load(_FileName);

		if (asset == null)
		{
			return false;
		}

		if (asset is TextAsset)
		{
			// The 2x2 size is only a starting point; LoadImage resizes the texture to the decoded
			// image.
			_Texture = new Texture2D(2, 2, TextureFormat.RGB24, false);

			if (_Texture.LoadImage((asset as TextAsset).bytes))
			{
				_Format = (asset as TextAsset).bytes.GetImageFormat();
				// A texture decoded from bytes is destroyed after packing. A Texture2D asset gets
				// Unload as its cleanup instead.
				_Clean = UIRuntimeAtlas.TexturePackOrder.Destroy;
				Resources.UnloadAsset(asset);
				return true;
			}

		}
		else if (asset is Texture2D)
		{
			_Texture = asset as Texture2D;
			_Format = _Texture.format;
			_Clean = UIRuntimeAtlas.TexturePackOrder.Unload;
			return true;
		}

		return false;
	}

	protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
	{
		// On failure, images are cleared from memory. On success, every request under the key
		// receives the packed rect.
		if (_Failed)
		{
			ClearImagesFromMemory();
			return;
		}

		FulfillSprite(_Item.Key, _Item.Img);
	}

	private void FulfillSprite(string _Key, UIAtlasRect _Sprite)
	{
		List<SpriteRequest> requestListCopy = new List<AbstractAtlasManager.SpriteRequest>(GetRequestsForSprite(_Key));
		foreach (SpriteRequest rq in requestListCopy)
		{
			if (rq != null)
			{
				rq.Fulfill(_Sprite);
			}
		}
	}

	protected override void OnImageClear()
	{
		// After the base clears its images, every subscriber receives its key's current rect.
		foreach (String key in m_Sprites.Keys)
		{
			if (SpriteIsLoaded(key))
			{
				List<SpriteRequest> requestListCopy = new List<AbstractAtlasManager.SpriteRequest>(GetRequestsForSprite(key));
				foreach (SpriteRequest rq in requestListCopy)
				{
					if (rq != null)
					{
						rq.Fulfill(GetSprite(key));
					}
				}
			}
		}

		// Pending loads are discarded. Web loads already running are still tracked in
		// m_CoroutineSet and will add their textures when they finish.
		m_TryBakeQueue.Clear();
		m_StartLoadTextureQuque.Clear();

		m_LoadImageQueue.Clear();

		// Every rect is queued again. UpdateQueue then loads only the keys that still have
		// subscribers.
		List<UIAtlasRect> m_ReBakeQueue = new List<UIAtlasRect>(m_Sprites.Values);
		foreach (UIAtlasRect sprite in m_ReBakeQueue)
		{
			BakeSprite(sprite, null);
		}
	}

	/// <summary>
	/// Yields on-screen sprites. Those with a request not yet served come first, and the second
	/// loop yields every on-screen sprite again, including the ones already yielded.
	/// </summary>
	protected override IEnumerable<UIAtlasRect> FreeableSprites()
	{
		//Highest
		foreach (var listEntry in m_Sprites.Where(entry => entry.Value.GetPriority() == UIAtlasRect.Priority.OnScreen &&
		                                          m_Registry.ContainsKey(entry.Key) && m_Registry[entry.Key].SpriteRequestList.Where(r => r != null).Any(r => r.NewBorn)))
		{
			yield return listEntry.Value;
		}
		//General
		foreach (var listEntry in m_Sprites.Where(entry => entry.Value.GetPriority() == UIAtlasRect.Priority.OnScreen))
		{
			yield return listEntry.Value;
		}
	}

	protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
	{
		return new ArevaloRectanglePacker(_Width, _Height);
	}

	//-----------------------------------------------------------------------
	// IUIRepackagingAtlas
	//

	public RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker)
	{
		// Repacking needs an ArevaloRectanglePacker as the source; any other packer logs an error
		// and returns null.
		ArevaloRectanglePacker srcAsACS = _SourcePacker as ArevaloRectanglePacker;
		if (srcAsACS != null)
		{
			return new ArevaloRectanglePacker(_Width, _Height, srcAsACS);
		}
		Print.LogError("Expected ArevaloRectanglePacker!");
		return null;
	}

	//-----------------------------------------------------------------------
	// Generic texture loading
	//

	public void LoadTexture(String _Url, bool _Readable, Action<string> _Fail, Action<Texture2D> _Success)
	{
		HttpManager.GET("load texture from web", _Url, 
		response => 
		{
			// A response counts as failed when it has an error, has no texture, or holds Unity's
			// default image.
			bool failed = IsFailed(response);

			if (failed)
			{
				if (_Fail != null)
				{
					// The fail callback gets the error text, or an empty string when there is
					// none.
					_Fail(!string.IsNullOrEmpty(response.error) ? response.error : string.Empty);
				}
			}
			else if (_Success != null)
			{
				_Success(_Readable ? response.texture : response.textureNonReadable);
			}

		}, false);
	}

	public void LoadTextureOrGetFromCache(ImageRequest _Request, Action<Texture2D> _Callback)
	{
		// With no URL, the callback gets null right away. Otherwise the texture goes to the
		// callback instead of the atlas.
		if (String.IsNullOrEmpty(_Request.Url))
		{
			if (_Callback != null)
			{
				_Callback(null);
			}
			return;
		}
		StartCoroutine(LoadImage(_Request.ImageKey, new Image(_Request.Style), _Request.Url, _Request.WebImageScale, _Request.AsReadable, _Request.DataHash, _Request.RemoteHashRequered,  int.MaxValue, _Request.ClearUrl, _Callback,_Request.IgnoreProxy));
	}

	private IEnumerator LoadImage(string _Key, Image _Image, string _Path, WebImageScale _WebImageScale, Boolean _AsReadable, String _DataHash, Boolean _RemoteHashRequired, int _MaxWidth, bool _ClearUrl, Action<Texture2D> _OnSuccess = null, bool _IgnoreProxy = false)
	{
		++m_CoroutinesNum;

		// Loads only when a data hash exists or no remote hash is required; otherwise only the
		// counter goes up and down.
		if (!String.IsNullOrEmpty(_DataHash) ||  !_RemoteHashRequired)
		{
			string sourcePath = _Path;
			// Check for HD.
			if (_WebImageScale == WebImageScale.DOUBLE)
			{
				AddSuffix(ref _Path, AbstractAtlasManager.QD_SUFFIX);
			}
			else
			{
				RemoveSuffix(ref _Path, AbstractAtlasManager.QD_SUFFIX);

				if (_WebImageScale == WebImageScale.NORMAL)
				{
					AddSuffix(ref _Path, AbstractAtlasManager.HD_SUFFIX);
				}
				else
				{
					RemoveSuffix(ref _Path, AbstractAtlasManager.HD_SUFFIX);
				}
			}
			
			// The cache key is the hash code of the adjusted path followed by the data hash. For
			// example, hash -123 and data hash "abc" give "-123abc".
			string cacheKey = _Path.GetHashCode() + (String.IsNullOrEmpty(_DataHash) ? String.Empty : _DataHash);
			string cacheUrl = CacheManager.GetCachedFileUrl(cacheKey);

			// Unless _ClearUrl is set, a "hash" query parameter with a random value is added to
			// the remote URL.
			string remoteUrl = _ClearUrl ? _Path : UrlProcessor.AddParam(_Path, "hash", Utility.RandomHash());
			
			bool loadDataFromTheFSCache = cacheUrl != null;
			
			if (loadDataFromTheFSCache)
			{
				_Path = cacheUrl;
			}

			string finalUrl = cacheUrl ?? remoteUrl;

			bool failed = false;

			byte[] imageBytes = null;

			WWW asset = null;

			if (loadDataFromTheFSCache)
			{
				CacheManager.LoadFileRequest request = new CacheManager.LoadFileRequest(finalUrl);
				CacheManager.LoadCachedImageData(request);
				// Waits frame by frame until the cache read completes.
				while (!request.Ready)
				{
					yield return new WaitForEndOfFrame();
				}
				imageBytes = request.Data;
				failed = !request.Result;
			}
			else
			{
				yield return HttpManager.GETCoroutine("load texture from web", finalUrl, _response => asset = _response, _IgnoreProxy);
				failed = IsFailed(asset);
			}

			bool canDowngradeDefinition = _WebImageScale != WebImageScale.HALF;

			// Enters when the load succeeded or the scale is already HALF, so no further downgrade
			// is possible.
			if (!failed || !canDowngradeDefinition)
			{
				bool texLoadedSuccesfully = false;
				if (!failed)
				{
					Texture2D texture = null;
					TextureFormat targetFormat = TextureFormat.ARGB32;
					
					if (loadDataFromTheFSCache)
					{
						texture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
						texture.LoadImage(imageBytes);
						targetFormat = imageBytes.GetImageFormat();
					}
					else
					{
						texture = _AsReadable ? asset.texture : asset.textureNonReadable;
						targetFormat = asset.bytes.GetImageFormat();
					}
					
					texture.mipMapBias = 0;
					
					if (texture != null)
					{
						// Only web downloads are written to the cache, together with the data
						// hash.
						if (cacheUrl == null)
						{
							CacheManager.PushCacheInQueue(cacheKey, asset.bytes, _DataHash);
						}

						if (Print.Enabled)
						{
							Print.Log(String.Format("Image loaded from: {0}, DataHash: {1}, cacheUrl: {2}, _RemoteHashRequired: {3}", finalUrl, _DataHash, cacheUrl, _RemoteHashRequired));
						}

						if (_OnSuccess != null)
						{
							_OnSuccess(texture);
							texLoadedSuccesfully = true;
						}
						else
						{
							// Atlas path: the rect takes the image's pixel size, format and UI
							// scale (0.5 for HALF, 2 for DOUBLE, 1 for NORMAL). The key then
							// leaves m_CoroutineSet, and the texture is queued for packing at
							// scale 1.
							UIAtlasRect sprite = GetSprite(_Key);
							if (sprite != null)
							{
								sprite.PixelSize = new UISize(texture.width, texture.height);
								sprite.Format = targetFormat;
							}
							
							texture.wrapMode = TextureWrapMode.Clamp;
							
							if (sprite != null)
							{
								sprite.Scale = WebScaleToUIScale(_WebImageScale);
							}

							texLoadedSuccesfully = true;
							if (m_CoroutineSet.Contains(_Key))
							{
								m_CoroutineSet.Remove(_Key);
							}
							else
							{
								Print.LogError("AtlasManager coroutine set has not key in set: " + _Key);
							}
							m_TryBakeQueue[_Key] = new BakeTexture(texture, TexturePackOrder.Destroy, 1);
						}
					}
				}

				// A failed cache read removes the cache entry and retries from the original path
				// at the same scale.
				if (failed && cacheUrl != null)
				{
					CacheManager.RemoveFromLocalCache(cacheKey);
					StartCoroutine(LoadImage(_Key, _Image, sourcePath, _WebImageScale, _AsReadable, _DataHash, _RemoteHashRequired, _MaxWidth, _ClearUrl, _OnSuccess, _IgnoreProxy));
				}
				else if (failed && canDowngradeDefinition && cacheUrl == null)
				{
					StartCoroutine(LoadImage(_Key, _Image, _Path, Downgrade(_WebImageScale), _AsReadable, _DataHash, _RemoteHashRequired, _MaxWidth, _ClearUrl, _OnSuccess, _IgnoreProxy));
				}
				else if (!texLoadedSuccesfully)
				{
					// Once every option is used up, the key is recorded as failed.
					if (!m_FailedCoroutines.Contains(_Key))
					{
						m_FailedCoroutines.Add(_Key);
					}
					else
					{
						Print.LogError("AtlasManager m_FailedCoroutines already contain key: " + _Key);
					}
				}
			}
			else if (cacheUrl != null)
			{
				CacheManager.RemoveFromLocalCache(cacheKey);
				StartCoroutine(LoadImage(_Key, _Image, sourcePath, _WebImageScale, _AsReadable, _DataHash, _RemoteHashRequired, _MaxWidth, _ClearUrl, _OnSuccess, _IgnoreProxy));
			}
			else
			{
				StartCoroutine(LoadImage(_Key, _Image, _Path, Downgrade(_WebImageScale), _AsReadable, _DataHash, _RemoteHashRequired, _MaxWidth, _ClearUrl, _OnSuccess, _IgnoreProxy));
			}
		}

		// Decremented after all yields, including when a retry has been started.
		--m_CoroutinesNum;
	}

	/// <summary>
	/// DOUBLE steps down to NORMAL and NORMAL to HALF; HALF stays HALF.
	/// </summary>
	private WebImageScale Downgrade (WebImageScale _Src)
	{
		switch (_Src)
		{
			case WebImageScale.DOUBLE:
			{
				return WebImageScale.NORMAL;
			}
			case WebImageScale.NORMAL:
			{
				return WebImageScale.HALF;
			}
			default:
			{
				return _Src;
			}
		}
	}

	private bool IsFailed(WWW _asset)
	{
		if (!String.IsNullOrEmpty(_asset.error))
		{
			return true;
		}
		if (_asset.texture == null)
		{
			return true;
		}
		return Utility.IsDefaultUnityImage(_asset.texture);
	}

	private void AddSuffix(ref string _Path, string _Suffix)
	{
		// Inserts before the first ".png". Nothing changes when there is none or when it is at
		// position 0: "x.png" with "_hd" becomes "x_hd.png".
		int extLocation = _Path.IndexOf(".png");
		if (extLocation > 0)
		{
			_Path = _Path.Insert(extLocation, _Suffix);
		}
	}

	private void RemoveSuffix(ref string _Path, string _Suffix)
	{
		// Removes the suffix only where it comes directly before ".png".
		int suffixLocation = _Path.IndexOf(_Suffix + ".png");
		if (suffixLocation > 0)
		{
			_Path = _Path.Remove(suffixLocation, _Suffix.Length);
		}
	}

	private float WebScaleToUIScale(WebImageScale _WebScale)
	{
		switch (_WebScale)
		{
		case WebImageScale.HALF:
			return 0.5f;
		case WebImageScale.DOUBLE:
			return 2;
		default:
			return 1;
		}
	}

	private WebImageScale GetTargetWebImageScale()
	{
		// DOUBLE for the 2x scale factor, NORMAL when the camera is at least 800 wide, otherwise
		// HALF. A width of 640 at 1x gives HALF.
		if (UICamera.scaleFactor == UIScaleFactor.is2X)
		{
			return WebImageScale.DOUBLE;
		}
		if (NeedHD())
		{
			return WebImageScale.NORMAL;
		}
		return WebImageScale.HALF;
	}

	private bool NeedHD()
	{
		return UICamera.width >= 800;
	}

	//UI manager
	
	private UIStyle Request2Style(ImageRequest _Request)
	{
		// The request travels in the normal state's SpriteRequest, drawn scale-to-fit with a
		// 1-pixel border and centered.
		return new UIStyle(UIStyle.none)
		{
			StateNormal =
				{
					SpriteRequest = _Request,
					ScaleMode = UIScaleMode.ScaleToFit,
				},
				Border = new RectOffset(1, 1, 1, 1),
				Alignment = TextAnchor.MiddleCenter
		};
	}

	//External UI Elements - Avatars, icons, logos, etc
	public UIStyle PrefetchAdBanner(String _Url)
	{
		// The URL is used as given, at the scale GetTargetWebImageScale picks for the screen.
		return Request2Style(new ImageRequest(
			_Url, 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue, 
			false,
			false
			));
	}
	
	public UIStyle PrefetchAvatar(UInt64 _ID, String _DataHash)
	{
		// Unlike the other prefetches, it passes m_DefaultAvatar and the data hash and sets the
		// sixth argument to true. This is the combination under which LoadImage skips an avatar
		// with an empty hash.
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.AVATAR_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), 
			GetTargetWebImageScale(), 
			m_DefaultAvatar, 
			false, 
			_DataHash, 
			true, 
			int.MaxValue, 
			false,
			false
			));
	}

	public UIStyle PrefetchGameIcon(UInt64 _ID)
	{
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.GAME_ICONS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue, 
			false,
			false
			));
	}
	
	public UIStyle PrefetchAchievementIcon(UInt64 _ID)
	{
		// The numeric ID is formatted as a decimal string for the name.
		return PrefetchAchievementIcon(_ID.ToString());
	}
	
	public UIStyle PrefetchAchievementIcon(String _Name)
	{
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.ACHIEVEMENT_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Name), 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue, 
			false,
			false
			));
	}

	public UIStyle PrefetchGenericImage(String _Url, WebImageScale _Definition, Boolean _AsReadable, int _MaxWidth = int.MaxValue, bool _ClearUrl = false, bool _IgnoreProxy = false)
	{
		return Request2Style(new ImageRequest(_Url, _Definition, null, _AsReadable, null, false, _MaxWidth, _ClearUrl, _IgnoreProxy));
	}
	
	public UIStyle PrefetchGenericImage(String _Url, WebImageScale _Definition, int _MaxWidth = int.MaxValue)
	{
		// Non-readable variant with default URL and proxy flags.
		return PrefetchGenericImage(_Url, _Definition, false, _MaxWidth);
	}
	
	public UIStyle PrefetchStoreGroupIcon(String _ID)
	{
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.STORE_GROUP_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue, 
			false,
			false
			));
	}
	
	public UIStyle PrefetchStoreItemIcon(String _ID)
	{
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.STORE_ITEM_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue,
			false,
			false
			));
	}

	public UIStyle PrefetchDailyBonusIcon(String _ID)
	{
		// Goes through PrefetchGenericImage, which builds the same non-readable request without a
		// hash.
		return PrefetchGenericImage(
			String.Format(AbstractAtlasManager.DAILY_BONUS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), 
			GetTargetWebImageScale(), 
			int.MaxValue
			);
	}
	
	public UIStyle PrefetchQuestIcon(int _TypeId)
	{
		return Request2Style(new ImageRequest(
			String.Format(AbstractAtlasManager.QUESTS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _TypeId.ToString()), 
			GetTargetWebImageScale(), 
			null, 
			false, 
			null, 
			false, 
			int.MaxValue, 
			false,
			false
			));
	}
}
