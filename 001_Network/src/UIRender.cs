using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The UI's runtime: the global skin, the registered root nodes ("groups") ordered by UIPriority,
/// the input pump that turns the engine's touches, mouse and keys into UIEvents each frame, the
/// hot/focus control ids, the draw order, and the shared materials, font metrics and clip texture.
/// </summary>
public class UIRender : MonoBehaviour
{
	#region Types

	/// <summary>
	/// Vertical metrics of a font as fractions of the font size in pixels: the line height, the
	/// shift from the line top to where glyphs are placed, and the font's own correction of it.
	/// </summary>
	public class FontMetrics
	{
		private readonly float m_LineHeight;
		private readonly float m_LineShift;
		private readonly float m_MagicShift;

		public FontMetrics(float _LineHeight, float _LineShift, float _MagicShift)
		{
			m_LineHeight = _LineHeight;
			m_LineShift = _LineShift;
			m_MagicShift = _MagicShift;
		}

		/// <summary>
		/// Measured from the glyph box of 'H' at a large size, so the ratios are exact enough.
		/// </summary>
		public static FontMetrics Measure(Font _Font)
		{
			const int size = 100;
			CharacterInfo info;
			if (!_Font.GetCharacterInfo('H', out info, size, FontStyle.Normal))
				return new FontMetrics(1f, 0.5f, 0f);
			float glyphHeight = Mathf.Abs(info.vert.height) / size;
			float lineHeight = Mathf.Max(1f, glyphHeight);
			return new FontMetrics(lineHeight, lineHeight * 0.5f, -info.vert.y / size);
		}

		public float GetLineHeight(int _FontSizePP)
		{
			return Mathf.Ceil(_FontSizePP * m_LineHeight);
		}

		public float GetLineShift(int _FontSizePP)
		{
			return _FontSizePP * m_LineShift;
		}

		public float GetMagicShift(int _FontSizePP)
		{
			return _FontSizePP * m_MagicShift;
		}
	}

	private class Group
	{
		public UINode Root;
		public UIPriority Priority;
		public int Order;
	}

	#endregion Types

	#region Constants

	// The global skin when none was set on the component.
	private const string DEFAULT_SKIN_PATH = "Skins/Main";
	private const int CLIP_TEXTURE_SIZE = 64;
	// World z between groups and between nodes in draw order (higher z is drawn later, on top).
	private const float GROUP_Z_STEP = 100f;
	private const float NODE_Z_STEP = 0.01f;

	#endregion Constants

	#region Variables

	private static UIRender m_Instance;

	[SerializeField]
	private UISkin m_Skin;

	private static readonly List<Group> m_Groups = new List<Group>();
	private static int m_GroupOrder;

	private static readonly List<UIMaterial> m_Materials = new List<UIMaterial>();

	private static readonly Dictionary<Font, FontMetrics> m_FontMetrics = new Dictionary<Font, FontMetrics>();
	private static readonly Dictionary<Font, Texture> m_FontTextures = new Dictionary<Font, Texture>();
	private static readonly Dictionary<string, Font> m_Fonts = new Dictionary<string, Font>();
	private static Font m_GlyphFont;
	// The style whose text look stands in for the styles the skin lacks.
	private const string DEFAULT_STYLE = "default";

	private static Texture2D m_TexClip;

	private static KeyCode[] m_KeyCodes;

	// The tracked finger, and the mouse's last position in UI points.
	private int m_FingerId = int.MinValue;
	private Vector2 m_MousePosition;
	private bool m_SecondFinger;

	#endregion Variables

	#region Events

	public static event Action OnUpdateScreen;

	public static event Action<Font> OnUpdateFontTexture;

	#endregion Events

	#region Properties

	public static UIRender instance { get { return m_Instance; } }

	public static int HotControl
	{
		get { return UINode.HotControlID; }
		set { UINode.HotControlID = value; }
	}

	public static int FocusControl
	{
		get { return UINode.FocusControlID; }
		set { UINode.FocusControlID = value; }
	}

	/// <summary>
	/// Mask texture for clipping by texture: opaque inside, a transparent one-texel border.
	/// </summary>
	public static Texture2D TexClip
	{
		get
		{
			if (m_TexClip == null)
			{
				m_TexClip = new Texture2D(CLIP_TEXTURE_SIZE, CLIP_TEXTURE_SIZE, TextureFormat.ARGB32, false);
				m_TexClip.name = "UIClipTexture";
				m_TexClip.wrapMode = TextureWrapMode.Clamp;
				int last = CLIP_TEXTURE_SIZE - 1;
				for (int y = 0; y < CLIP_TEXTURE_SIZE; y++)
					for (int x = 0; x < CLIP_TEXTURE_SIZE; x++)
						m_TexClip.SetPixel(x, y, (x == 0 || y == 0 || x == last || y == last) ? Color.clear : Color.white);
				m_TexClip.Apply();
			}
			return m_TexClip;
		}
	}

	/// <summary>
	/// Bytes held by the textures of the fonts the skins use.
	/// </summary>
	public static int TotalFontSize
	{
		get
		{
			int total = 0;
			foreach (Font font in m_FontTextures.Keys)
			{
				Texture texture = font != null ? font.material.mainTexture : null;
				if (texture != null)
					total += texture.width * texture.height * 4;
			}
			return total;
		}
	}

	#endregion Properties

	#region Unity

	private void Awake()
	{
		m_Instance = this;
		LoadSkin();
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	private void Update()
	{
		PumpEvents();
	}

	private void LateUpdate()
	{
		CheckFontTextures();
		UIClipArea.Begin();
		UpdateDrawOrder();
		UIClipArea.End();
	}

	#endregion Unity

	#region Init and skins

	/// <summary>
	/// Called after UICamera.instance.Init(): makes sure the global skin is ready and starts with
	/// no hot or focus control.
	/// </summary>
	public void Init()
	{
		LoadSkin();
		HotControl = 0;
		FocusControl = 0;
	}

	private void LoadSkin()
	{
		if (m_Skin == null)
		{
			m_Skin = (UISkin)Resources.Load(DEFAULT_SKIN_PATH, typeof(UISkin));
			if (m_Skin == null)
			{
				Print.LogError("Can't load the global skin from '" + DEFAULT_SKIN_PATH + "'");
				return;
			}
			ValidateSkin(m_Skin, false);
		}
	}

	/// <summary>
	/// Style of the global skin (or of a skin validated into it); an unknown name gives
	/// UIStyle.none and one error in the log.
	/// </summary>
	public static UIStyle GetStyle(string _Name)
	{
		UISkin skin = m_Instance != null ? m_Instance.m_Skin : null;
		UIStyle style = skin != null ? skin.FindStyle(_Name) : null;
		if (style != null)
			return style;
		if (_Name == null || skin == null)
			return UIStyle.none;
		// A style the skin lacks draws no art; it gets the skin's default text look so its text still shows.
		Print.LogWarning("UIRender: no style '" + _Name + "' in the skin, drawn plain");
		style = new UIStyle { Name = _Name };
		UIStyle basis = skin.FindStyle(DEFAULT_STYLE);
		if (basis != null)
		{
			style.Font = basis.Font;
			style.FontSize = basis.FontSize;
		}
		ValidateStyle(style);
		skin.Styles.Add(style);
		return style;
	}

	/// <summary>
	/// Prepares a loaded skin: every style gets its four states, fonts of the same name become one
	/// shared Font (tracked for metrics and texture rebuilds). With _AddToGlobal the skin's styles
	/// the global skin lacks are also served by GetStyle.
	/// </summary>
	public static void ValidateSkin(UISkin _Skin, bool _AddToGlobal = true)
	{
		if (_Skin == null)
			return;
		foreach (UIStyle style in _Skin.Styles)
		{
			if (style != null)
				ValidateStyle(style);
		}
		if (_AddToGlobal && m_Instance != null && m_Instance.m_Skin != null && m_Instance.m_Skin != _Skin)
		{
			foreach (UIStyle style in _Skin.Styles)
				if (style != null && m_Instance.m_Skin.FindStyle(style.Name) == null)
					m_Instance.m_Skin.Styles.Add(style);
		}
	}

	private static void ValidateStyle(UIStyle _Style)
	{
		if (_Style.StateNormal == null) _Style.StateNormal = new UIStyleState();
		if (_Style.StateActive == null) _Style.StateActive = new UIStyleState();
		if (_Style.StateHover == null) _Style.StateHover = new UIStyleState();
		if (_Style.StateFocused == null) _Style.StateFocused = new UIStyleState();
		if (_Style.Border == null) _Style.Border = new RectOffset();
		if (_Style.Padding == null) _Style.Padding = new RectOffset();
		if (_Style.Font != null)
			_Style.Font = ShareFont(_Style.Font);
	}

	private static Font ShareFont(Font _Font)
	{
		Font shared;
		string key = _Font.name ?? string.Empty;
		if (!m_Fonts.TryGetValue(key, out shared) || shared == null)
		{
			shared = _Font;
			m_Fonts[key] = shared;
			m_FontTextures[shared] = shared.material.mainTexture;
		}
		return shared;
	}

	#endregion Init and skins

	#region Fonts

	public static FontMetrics GetFontMetrics(Font _Font)
	{
		if (_Font == null)
			return null;
		FontMetrics metrics;
		if (!m_FontMetrics.TryGetValue(_Font, out metrics))
		{
			metrics = FontMetrics.Measure(_Font);
			m_FontMetrics[_Font] = metrics;
		}
		return metrics;
	}

	/// <summary>
	/// Metrics of the glyph (icon) font: glyphs sit centred on the line like text.
	/// </summary>
	public static FontMetrics GetGlyphMetrics()
	{
		if (m_GlyphFont == null)
			m_GlyphFont = ShareFont(new Font("Glyphs"));
		return GetFontMetrics(m_GlyphFont);
	}

	// A dynamic font whose texture was replaced since the last frame has been rebuilt.
	private static void CheckFontTextures()
	{
		List<Font> rebuilt = null;
		foreach (KeyValuePair<Font, Texture> pair in m_FontTextures)
		{
			if (pair.Key != null && pair.Key.material.mainTexture != pair.Value)
			{
				if (rebuilt == null)
					rebuilt = new List<Font>();
				rebuilt.Add(pair.Key);
			}
		}
		if (rebuilt == null)
			return;
		foreach (Font font in rebuilt)
		{
			m_FontTextures[font] = font.material.mainTexture;
			m_FontMetrics.Remove(font);
			if (OnUpdateFontTexture != null)
				OnUpdateFontTexture(font);
		}
	}

	#endregion Fonts

	#region Screen

	/// <summary>
	/// Called by UICamera when the screen size or pixel size changed.
	/// </summary>
	internal static void UpdateScreen()
	{
		if (OnUpdateScreen != null)
			OnUpdateScreen();
	}

	#endregion Screen

	#region Materials

	/// <summary>
	/// Returns an equal material already in use (one more reference) or keeps the given one.
	/// </summary>
	public static UIMaterial AllocMaterial(UIMaterial _Material)
	{
		if (_Material == null)
			return null;
		foreach (UIMaterial material in m_Materials)
		{
			if (material.IsSame(_Material))
			{
				material.References++;
				return material;
			}
		}
		m_Materials.Add(_Material);
		return _Material;
	}

	public static void DeallocMaterial(UIMaterial _Material)
	{
		if (_Material == null || !m_Materials.Contains(_Material))
			return;
		_Material.References--;
		if (_Material.References <= 0)
		{
			m_Materials.Remove(_Material);
			if (_Material.Material != null)
				Destroy(_Material.Material);
		}
	}

	#endregion Materials

	#region Groups

	/// <summary>
	/// A root node takes part in drawing and input at its priority; registering again updates it.
	/// The viewport is the screen the group covers (always the whole UICamera.viewPort here).
	/// </summary>
	public static void RegisterGroup(UINode _Root, Rect _ViewPort, UIPriority _Priority)
	{
		if (ExtensionUINode.IsNULL(_Root))
			return;
		Group group = FindGroup(_Root);
		if (group == null)
		{
			group = new Group { Root = _Root };
			m_Groups.Add(group);
		}
		group.Priority = _Priority;
		group.Order = ++m_GroupOrder;
		UINode.AddGroup(_Root, _Priority);
	}

	public static void UnregisterGroup(UINode _Root)
	{
		m_Groups.RemoveAll(_Group => ReferenceEquals(_Group.Root, _Root));
		UINode.RemoveGroup(_Root);
	}

	private static Group FindGroup(UINode _Root)
	{
		foreach (Group group in m_Groups)
			if (ReferenceEquals(group.Root, _Root))
				return group;
		return null;
	}

	// Live groups, top-most first (higher priority, then later registered); destroyed roots are dropped.
	private static List<Group> GetGroupsTopFirst()
	{
		m_Groups.RemoveAll(_Group => ExtensionUINode.IsNULL(_Group.Root));
		List<Group> groups = new List<Group>(m_Groups);
		groups.Sort((_A, _B) => _A.Priority != _B.Priority ? ((int)_B.Priority).CompareTo((int)_A.Priority) : _B.Order.CompareTo(_A.Order));
		return groups;
	}

	private static bool IsOtherGroupRoot(UINode _Node, Group _Group)
	{
		return !ReferenceEquals(_Node, _Group.Root) && FindGroup(_Node) != null;
	}

	#endregion Groups

	#region Draw order

	// Bottom-most first: groups by priority, then each tree parent before children, children in
	// creation order; each node is placed one step nearer the camera than the one drawn before.
	private static void UpdateDrawOrder()
	{
		List<Group> groups = GetGroupsTopFirst();
		for (int i = groups.Count - 1, index = 0; i >= 0; i--, index++)
		{
			UINode root = groups[i].Root;
			Transform parent = root.transform.parent;
			float z = (index + 1) * GROUP_Z_STEP;
			PlaceNode(root, groups[i], parent != null ? parent.position.z : 0f, ref z);
		}
	}

	private static void PlaceNode(UINode _Node, Group _Group, float _ParentZ, ref float _Z)
	{
		Vector3 local = _Node.transform.localPosition;
		float z = _Z;
		if (local.z != z - _ParentZ)
			_Node.transform.localPosition = new Vector3(local.x, local.y, z - _ParentZ);
		_Z += NODE_Z_STEP;
		foreach (UINode child in _Node.GetChilds())
			if (ExtensionUINode.IsNotNULL(child) && !IsOtherGroupRoot(child, _Group))
				PlaceNode(child, _Group, z, ref _Z);
	}

	#endregion Draw order

	#region Events

	/// <summary>
	/// Dry run: dispatches _Type with the Check flag at a point in UI points; handlers only claim
	/// the controls, so the node that would take the event is left in HotControl (0 if none).
	/// </summary>
	public void Check(Vector2 _Position, UIEventType _Type)
	{
		UINode.CheckGroups(_Position, _Type);
	}

	// Screen pixels (origin bottom-left) to UI points (origin top-left).
	private static Vector2 ScreenToUI(Vector2 _Screen)
	{
		return new Vector2(_Screen.x / UICamera.pixelSize, UICamera.height - _Screen.y / UICamera.pixelSize);
	}

	// This frame's input as events, sent through the groups (UINode.SendEvent) top-most first.
	private void PumpEvents()
	{
		bool escapeTaken = false;
		// Only a keyboard that exists takes keys (UIKeyboard.Instance would create one).
		UIKeyboard keyboard = UIKeyboard.Existing;
		if (keyboard != null)
			escapeTaken = keyboard.ProcessInput();

		if (Input.touchCount > 0)
			PumpTouches();
		else
			PumpMouse();

		if (!Input.anyKeyDown)
			return;
		if (m_KeyCodes == null)
			m_KeyCodes = (KeyCode[])Enum.GetValues(typeof(KeyCode));
		foreach (KeyCode key in m_KeyCodes)
		{
			// Escape is also the Android back key; the open keyboard may have taken it.
			if (key == KeyCode.None || !Input.GetKeyDown(key) || (key == KeyCode.Escape && escapeTaken))
				continue;
			UINode.SendEvent(new UIEvent(UIEventType.Input, key));
		}
	}

	private void PumpTouches()
	{
		Touch[] touches = Input.touches;
		Touch primary = touches[0];
		bool found = false;
		foreach (Touch touch in touches)
		{
			if (touch.fingerId == m_FingerId)
			{
				primary = touch;
				found = true;
				break;
			}
		}
		if (!found)
			m_FingerId = primary.fingerId;

		Vector2 position = ScreenToUI(primary.position);
		switch (primary.phase)
		{
		case TouchPhase.Began:
			UINode.SendEvent(new UIEvent(UIEventType.TouchDown, position));
			break;
		case TouchPhase.Moved:
			UINode.SendEvent(new UIEvent(UIEventType.TouchMove, position));
			break;
		case TouchPhase.Ended:
		case TouchPhase.Canceled:
			m_FingerId = int.MinValue;
			UINode.SendEvent(new UIEvent(UIEventType.TouchUp, position));
			break;
		}

		// Two fingers: a second finger landing is a tap, both moving is a swipe (at their middle).
		if (touches.Length >= 2)
		{
			Vector2 middle = ScreenToUI((touches[0].position + touches[1].position) * 0.5f);
			if (!m_SecondFinger && (touches[0].phase == TouchPhase.Began || touches[1].phase == TouchPhase.Began))
			{
				m_SecondFinger = true;
				UINode.SendEvent(new UIEvent(UIEventType.TwoFingerTap, middle));
			}
			else if (touches[0].phase == TouchPhase.Moved && touches[1].phase == TouchPhase.Moved)
			{
				UINode.SendEvent(new UIEvent(UIEventType.TwoFingerSwipe, middle));
			}
		}
		else
		{
			m_SecondFinger = false;
		}
	}

	// The left button is a finger; moves count only while it is held.
	private void PumpMouse()
	{
		Vector2 position = ScreenToUI(Input.mousePosition);
		bool moved = position != m_MousePosition;
		m_MousePosition = position;
		if (Input.GetMouseButtonDown(0))
			UINode.SendEvent(new UIEvent(UIEventType.TouchDown, position));
		else if (Input.GetMouseButton(0) && moved)
			UINode.SendEvent(new UIEvent(UIEventType.TouchMove, position));
		if (Input.GetMouseButtonUp(0))
			UINode.SendEvent(new UIEvent(UIEventType.TouchUp, position));
	}

	#endregion Events
}
