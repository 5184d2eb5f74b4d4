using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Textures packed at run time into atlas textures. A texture is scaled down to its order's
/// maximum width and placed with a one-pixel transparent border; when no atlas has room the atlas
/// grows (doubling up to AtlasSize, if GrowUpBehaviour), a new atlas is opened (if
/// NewAtlasBehaviour), or sprites are evicted, lowest UIAtlasRect priority first (never those on
/// screen or listed by FreeableSprites). What still does not fit is reported as failed.
/// </summary>
public abstract class UIRuntimeAtlas : MonoBehaviour
{
	private const int PADDING = 1;
	private const int MIN_ATLAS_SIZE = 256;

	/// <summary>
	/// A texture to pack for a sprite; Clean releases the texture once its pixels are copied.
	/// </summary>
	public class TexturePackOrder
	{
		public string Key { get; private set; }
		public Texture2D Tex { get; private set; }
		public UIAtlasRect Img { get; private set; }
		public int MaxSize { get; private set; }
		public Action<Texture2D> Clean { get; private set; }

		public TexturePackOrder(string _Key, Texture2D _Tex, UIAtlasRect _Img, int _MaxSize, Action<Texture2D> _Clean)
		{
			Key = _Key;
			Tex = _Tex;
			Img = _Img;
			MaxSize = _MaxSize;
			Clean = _Clean;
		}

		// For textures made at run time.
		public static void Destroy(Texture2D _Texture)
		{
			if (_Texture != null)
				UnityEngine.Object.Destroy(_Texture);
		}

		// For textures loaded from Resources.
		public static void Unload(Texture2D _Texture)
		{
			if (_Texture != null)
				Resources.UnloadAsset(_Texture);
		}
	}

	/// <summary>
	/// One atlas texture and the packer of its area.
	/// </summary>
	protected class AtlasEntry
	{
		public UIAtlas Atlas;
		public RectanglePacker Packer;
	}

	protected Dictionary<string, UIAtlasRect> m_Sprites = new Dictionary<string, UIAtlasRect>();
	protected List<AtlasEntry> m_AtlasList = new List<AtlasEntry>();

	private bool m_Initialized;

	protected abstract int AtlasSize { get; }

	protected abstract bool GrowUpBehaviour { get; }

	protected abstract bool NewAtlasBehaviour { get; }

	protected abstract void OnImageLoaded(TexturePackOrder _Item, bool _Failed);

	protected abstract void OnImageClear();

	/// <summary>
	/// Sprites the atlas must keep when it evicts (may contain nulls).
	/// </summary>
	protected abstract IEnumerable<UIAtlasRect> FreeableSprites();

	protected abstract RectanglePacker CrtRectanglePacker(int _Width, int _Height);

	/// <summary>
	/// Bytes held by the atlas textures (4 per pixel).
	/// </summary>
	public int TotalAtlasSize
	{
		get
		{
			int total = 0;
			foreach (AtlasEntry entry in m_AtlasList)
				if (entry.Atlas.Texture != null)
					total += entry.Atlas.Texture.width * entry.Atlas.Texture.height * 4;
			return total;
		}
	}

	protected void Awake()
	{
		Init();
	}

	// Pending work is handled once a frame, after the scripts' Update.
	private void LateUpdate()
	{
		UpdateQueue();
	}

	public void Init()
	{
		if (m_Initialized)
			return;
		m_Initialized = true;
		if (m_AtlasList.Count == 0)
			AddAtlas(InitialSize(0, 0));
		DoInit();
	}

	protected virtual void DoInit() { }

	protected virtual void UpdateQueue() { }

	/// <summary>
	/// Drops every atlas (their sprites become invalid) and starts again with one empty atlas.
	/// </summary>
	public void RemoveAllAtlases()
	{
		foreach (UIAtlasRect sprite in m_Sprites.Values)
		{
			if (sprite == null || sprite.Atlas == null)
				continue;
			sprite.Atlas = null;
			sprite.Packer = null;
			sprite.Valid = false;
		}
		foreach (AtlasEntry entry in m_AtlasList)
			if (entry.Atlas.Texture != null)
				UnityEngine.Object.Destroy(entry.Atlas.Texture);
		m_AtlasList.Clear();
		AddAtlas(InitialSize(0, 0));
	}

	/// <summary>
	/// Empties the atlases and lets the owner know (OnImageClear), so it can bake again what it needs.
	/// </summary>
	public void ClearImagesFromMemory()
	{
		RemoveAllAtlases();
		OnImageClear();
	}

	/// <summary>
	/// Packs the orders now, the tallest first (rows and anchors fill better).
	/// </summary>
	public void PackQueue(List<TexturePackOrder> _Orders)
	{
		List<TexturePackOrder> orders = new List<TexturePackOrder>(_Orders);
		orders.Sort((_A, _B) => (_B.Tex != null ? _B.Tex.height : 0).CompareTo(_A.Tex != null ? _A.Tex.height : 0));
		foreach (TexturePackOrder order in orders)
			Pack(order);
	}

	public void FlushImmidiate(TexturePackOrder _Order)
	{
		Pack(_Order);
	}

	private void Pack(TexturePackOrder _Order)
	{
		if (_Order == null)
			return;
		Init();
		bool packed = _Order.Tex != null && _Order.Img != null && PackTexture(_Order);
		if (_Order.Clean != null && _Order.Tex != null)
			_Order.Clean(_Order.Tex);
		if (packed)
			_Order.Img.Valid = true;
		else if (_Order.Img != null && _Order.Img.Atlas == null)
			_Order.Img.Valid = false;
		OnImageLoaded(_Order, !packed);
	}

	private bool PackTexture(TexturePackOrder _Order)
	{
		Color32[] pixels;
		int width, height;
		Scaled(_Order.Tex, _Order.MaxSize, out pixels, out width, out height);
		int w = width + PADDING * 2;
		int h = height + PADDING * 2;
		if (width <= 0 || height <= 0 || w > AtlasSize || h > AtlasSize)
		{
			Print.LogError("[UIRuntimeAtlas] Texture doesn't fit into an atlas: " + _Order.Key);
			return false;
		}

		UIAtlasRect img = _Order.Img;
		if (img.Packer != null)
			img.Packer.RemoveRect(img.AtlasRectId);
		img.Packer = null;
		img.Atlas = null;

		AtlasEntry entry;
		int id = Place(w, h, out entry);
		if (id < 0)
			return false;

		Rect place = entry.Packer.GetRect(id);
		Texture2D texture = (Texture2D)entry.Atlas.Texture;
		texture.SetPixels32((int)place.x + PADDING, (int)place.y + PADDING, width, height, pixels);
		texture.Apply();

		img.Atlas = entry.Atlas;
		img.Packer = entry.Packer;
		img.AtlasRectId = id;
		img.UVs = entry.Atlas.FromPixelRect(new Rect(place.x + PADDING, place.y + PADDING, width, height));
		// Art from Resources carries the suffix set it was loaded with; anything else (web images)
		// gets the empty set, since style states compare it.
		if (img.SuffixSet == null)
			img.SuffixSet = new UISuffixSet(UISuffix.None);
		return true;
	}

	// Room for w x h: existing atlases, then growing one, a new atlas, and last eviction.
	private int Place(int _Width, int _Height, out AtlasEntry _Entry)
	{
		foreach (AtlasEntry entry in m_AtlasList)
		{
			int id = TryInsert(entry, _Width, _Height);
			if (id >= 0)
			{
				_Entry = entry;
				return id;
			}
		}
		if (GrowUpBehaviour)
		{
			foreach (AtlasEntry entry in m_AtlasList)
			{
				while (entry.Atlas.Texture.width < AtlasSize && Grow(entry))
				{
					int id = TryInsert(entry, _Width, _Height);
					if (id >= 0)
					{
						_Entry = entry;
						return id;
					}
				}
			}
		}
		if (NewAtlasBehaviour)
		{
			AtlasEntry entry = AddAtlas(InitialSize(_Width, _Height));
			int id = TryInsert(entry, _Width, _Height);
			if (id >= 0)
			{
				_Entry = entry;
				return id;
			}
		}
		foreach (UIAtlasRect victim in EvictionOrder())
		{
			foreach (AtlasEntry entry in m_AtlasList)
			{
				if (entry.Atlas != victim.Atlas)
					continue;
				victim.PurgeFromAtlas();
				victim.Atlas = null;
				victim.Packer = null;
				int id = TryInsert(entry, _Width, _Height);
				if (id >= 0)
				{
					_Entry = entry;
					return id;
				}
				break;
			}
		}
		_Entry = null;
		return -1;
	}

	// Packed sprites that may go, lowest priority first; on-screen and kept sprites never.
	private List<UIAtlasRect> EvictionOrder()
	{
		HashSet<UIAtlasRect> kept = new HashSet<UIAtlasRect>();
		foreach (UIAtlasRect sprite in FreeableSprites())
			if (sprite != null)
				kept.Add(sprite);
		List<UIAtlasRect> victims = new List<UIAtlasRect>();
		foreach (UIAtlasRect sprite in m_Sprites.Values)
			if (sprite != null && sprite.Valid && sprite.Packer != null && !kept.Contains(sprite) && !victims.Contains(sprite) &&
			    sprite.GetPriority() != UIAtlasRect.Priority.OnScreen)
				victims.Add(sprite);
		victims.Sort((_A, _B) => ((int)_A.GetPriority()).CompareTo((int)_B.GetPriority()));
		return victims;
	}

	// The packer may place outside the texture (rows are unbounded); such a place counts as no room.
	private int TryInsert(AtlasEntry _Entry, int _Width, int _Height)
	{
		int id = _Entry.Packer.Insert(_Width, _Height);
		if (id < 0)
			return -1;
		Rect place = _Entry.Packer.GetRect(id);
		if (place.xMax > _Entry.Atlas.Texture.width || place.yMax > _Entry.Atlas.Texture.height)
		{
			_Entry.Packer.RemoveRect(id);
			return -1;
		}
		return id;
	}

	private int InitialSize(int _Width, int _Height)
	{
		if (!GrowUpBehaviour)
			return AtlasSize;
		int size = Mathf.Min(MIN_ATLAS_SIZE, AtlasSize);
		while (size < AtlasSize && (size < _Width || size < _Height))
			size *= 2;
		return size;
	}

	private AtlasEntry AddAtlas(int _Size)
	{
		Texture2D texture = new Texture2D(_Size, _Size, TextureFormat.ARGB32, false);
		texture.name = GetType().Name + " atlas " + m_AtlasList.Count;
		texture.wrapMode = TextureWrapMode.Clamp;
		AtlasEntry entry = new AtlasEntry { Atlas = new UIAtlas { Texture = texture }, Packer = CrtRectanglePacker(_Size, _Size) };
		m_AtlasList.Add(entry);
		return entry;
	}

	/// <summary>
	/// Doubles an atlas. Its sprites keep their pixels; a repackaging atlas keeps their places
	/// (the packer is seeded from the old one), others are placed again. Sprites that moved are
	/// reported through Valid (off and on again), so their users rebuild.
	/// </summary>
	private bool Grow(AtlasEntry _Entry)
	{
		Texture2D old = (Texture2D)_Entry.Atlas.Texture;
		int size = Mathf.Min(old.width * 2, AtlasSize);
		Texture2D texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
		texture.name = old.name;
		texture.wrapMode = TextureWrapMode.Clamp;
		Color32[] oldPixels = old.GetPixels32();

		List<UIAtlasRect> sprites = new List<UIAtlasRect>();
		foreach (UIAtlasRect sprite in m_Sprites.Values)
			if (sprite != null && sprite.Atlas == _Entry.Atlas && sprite.Packer == _Entry.Packer && !sprites.Contains(sprite))
				sprites.Add(sprite);

		IUIRepackagingAtlas repackaging = this as IUIRepackagingAtlas;
		RectanglePacker packer = repackaging != null ? repackaging.CrtRectanglePacker(size, size, _Entry.Packer) : null;
		if (packer != null)
		{
			texture.SetPixels32(0, 0, old.width, old.height, oldPixels);
			foreach (UIAtlasRect sprite in sprites)
				sprite.Packer = packer;
		}
		else
		{
			packer = CrtRectanglePacker(size, size);
			sprites.Sort((_A, _B) => _B.GetPixelRect().height.CompareTo(_A.GetPixelRect().height));
			foreach (UIAtlasRect sprite in sprites)
			{
				Rect from = _Entry.Packer.GetRect(sprite.AtlasRectId);
				int id = packer.Insert((int)from.width, (int)from.height);
				Rect to = packer.GetRect(id);
				if (id < 0 || to.xMax > size || to.yMax > size)
				{
					Print.LogError("[UIRuntimeAtlas] Growing an atlas failed");
					UnityEngine.Object.Destroy(texture);
					return false;
				}
				texture.SetPixels32((int)to.x, (int)to.y, (int)from.width, (int)from.height, Block(oldPixels, old.width, from));
				sprite.Packer = packer;
				sprite.AtlasRectId = id;
			}
		}
		texture.Apply();

		Rect[] pixelRects = new Rect[sprites.Count];
		for (int i = 0; i < sprites.Count; i++)
		{
			Rect place = sprites[i].Packer.GetRect(sprites[i].AtlasRectId);
			pixelRects[i] = new Rect(place.x + PADDING, place.y + PADDING, place.width - PADDING * 2, place.height - PADDING * 2);
		}
		_Entry.Atlas.Texture = texture;
		_Entry.Packer = packer;
		UnityEngine.Object.Destroy(old);
		for (int i = 0; i < sprites.Count; i++)
		{
			sprites[i].UVs = _Entry.Atlas.FromPixelRect(pixelRects[i]);
			if (sprites[i].Valid)
			{
				sprites[i].Valid = false;
				sprites[i].Valid = true;
			}
		}
		return true;
	}

	private static Color32[] Block(Color32[] _Pixels, int _Stride, Rect _Rect)
	{
		int x0 = (int)_Rect.x, y0 = (int)_Rect.y, w = (int)_Rect.width, h = (int)_Rect.height;
		Color32[] block = new Color32[w * h];
		for (int y = 0; y < h; y++)
			Array.Copy(_Pixels, (y0 + y) * _Stride + x0, block, y * w, w);
		return block;
	}

	// The texture's pixels at most _MaxWidth wide (aspect kept, bilinear when scaled down).
	private static void Scaled(Texture2D _Texture, int _MaxWidth, out Color32[] _Pixels, out int _Width, out int _Height)
	{
		Color32[] source = _Texture.GetPixels32();
		int sw = _Texture.width, sh = _Texture.height;
		if (_MaxWidth <= 0 || _MaxWidth >= sw)
		{
			_Pixels = source;
			_Width = sw;
			_Height = sh;
			return;
		}
		_Width = _MaxWidth;
		_Height = Mathf.Max(1, Mathf.RoundToInt(sh * (float)_MaxWidth / sw));
		_Pixels = new Color32[_Width * _Height];
		for (int y = 0; y < _Height; y++)
		{
			float fy = Mathf.Clamp((y + 0.5f) * sh / _Height - 0.5f, 0f, sh - 1);
			int y1 = (int)fy, y2 = Mathf.Min(y1 + 1, sh - 1);
			for (int x = 0; x < _Width; x++)
			{
				float fx = Mathf.Clamp((x + 0.5f) * sw / _Width - 0.5f, 0f, sw - 1);
				int x1 = (int)fx, x2 = Mathf.Min(x1 + 1, sw - 1);
				Color top = Color.Lerp(source[y2 * sw + x1], source[y2 * sw + x2], fx - x1);
				Color bottom = Color.Lerp(source[y1 * sw + x1], source[y1 * sw + x2], fx - x1);
				_Pixels[y * _Width + x] = Color.Lerp(bottom, top, fy - y1);
			}
		}
	}
}
