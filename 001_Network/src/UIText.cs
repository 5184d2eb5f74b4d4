/*
 * Renders a string as a mesh of font glyph quads and emoji quads on its game object. Setting Text
 * or RenderedText calls UpdateMesh. UpdateMesh releases materials and rebuilds the quad lists
 * through a chain: lines, then symbols, then characters or emoji. It adds MeshFilter and
 * MeshRenderer on demand, allocates one material per quad kind, and generates the mesh from the
 * draw passes built by GetConfigs. When no quads come out, both components are destroyed. Screen
 * updates, font texture rebuilds and emoji atlas rebuilds rerun the layout without re-splitting
 * lines. The last two are subscribed only while quads of the matching kind exist.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[UIPool.PoolType]
public class UIText : UINode, IText
{
  //////////////////////////////////////////////////////////////////////////////
  // constant
  //////////////////////////////////////////////////////////////////////////////

  private static Color SHADOW_COLOR = new Color(0f, 0f, 0f, 0.5f);
  /// <summary>
  /// Shadow displacement in pixels; GetConfigs converts it to UI units through UICamera.pixelSize.
  /// </summary>
  private static Vector2 SHADOW_OFFSET = new Vector2(0f, 1f);

  //////////////////////////////////////////////////////////////////////////////
  // locals
  //////////////////////////////////////////////////////////////////////////////

  private bool m_HasFontCallback = false;
  /// <summary>
  /// Record whether UpdateFontTexture and UpdateEmojiTexture are subscribed, so UpdateMesh adds or
  /// removes each handler exactly once.
  /// </summary>
  private bool m_HasEmojiCallback = false;
  /// <summary>
  /// The style given at creation; m_Style is either this same object or, when FitText is set, the
  /// fitted style returned by GetFitStyle.
  /// </summary>
  private UIStyle m_Original;
  private UIStyle m_Style;

  /// <summary>
  /// Area of the laid-out text in local coordinates; used for the red gizmo and for the touch hit
  /// test.
  /// </summary>
  private Rect m_Bounding;
  private string m_Text;
  private UIString m_UIText;

  /// <summary>
  /// Color buffer passed by reference to UIMesh on every generate and recolor.
  /// </summary>
  private Color[] m_Colors = null;
  private List<UIQuad> m_MainSprites = null;
  private List<UIQuad> m_EmojiSprites = null;
  private UIMaterial m_MainMaterialDescr = null;
  private UIMaterial m_EmojiMaterialDescr = null;
  private MeshFilter m_MeshFilter = null;
  private MeshRenderer m_MeshRenderer = null;
  private UIStyleStateType m_State = UIStyleStateType.Normal;
  /// <summary>
  /// Passed to UIString whenever Text is assigned, so it must be set before the first assignment.
  /// </summary>
  private int? m_MaxLength = null;

  /// <summary>
  /// Guards UpdateMesh against re-entry while a rebuild is in progress.
  /// </summary>
  private bool m_UpdateMeshRunning = false;

  /// <summary>
  /// Cached wrapped and RTL-processed lines, reused when UpdateMesh runs without re-splitting.
  /// </summary>
  private UIString[] m_Lines;

  /// <summary>
  /// When set, every quad is built with Vector2.right instead of Vector2.zero as its third
  /// argument.
  /// </summary>
  private bool m_DisablePP = false;

  //////////////////////////////////////////////////////////////////////////////
  // public static methods
  //////////////////////////////////////////////////////////////////////////////

  public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
  {
    var text = UITools.CreateObject<UIText>(_Group, _ID);

    text.Create(_Rect, _Text, UIStyleStateType.Normal, _Style, _UseMetaText, _MaxLength);

    return text;
  }

  /// <summary>
  /// Same as the other overload, but the initial style state is chosen by the caller.
  /// </summary>
  public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
  {
    var text = UITools.CreateObject<UIText>(_Group, _ID);

    text.Create(_Rect, _Text, _State, _Style, _UseMetaText, _MaxLength);

    return text;
  }

  //////////////////////////////////////////////////////////////////////////////
  // public methods
  //////////////////////////////////////////////////////////////////////////////

  public UIString RenderedText
  {
    get
    {
      return m_UIText;
    }

    set
    {
      // Takes an already prepared UIString and rebuilds without an equality check, even if the
      // text is the same.
      m_UIText = value;
      m_Text = m_UIText.ToString();

      UpdateMesh(true);
    }
  }

  public string Text
  {
    get
    {
      return m_Text;
    }

    set
    {
      // Skips the rebuild when the text is unchanged; m_Text starts as null, so assigning null on
      // creation builds nothing.
      if (m_Text == value)
      {
        return;
      }

      m_Text = value;
      // The text is wrapped with the length limit and its symbols combined before layout.
      m_UIText = new UIString(m_Text, m_MaxLength, true).CombineSymbols();

      UpdateMesh(true);
    }
  }

  public UIStyleStateType State
  {
    get
    {
      return m_State;
    }

    set
    {
      var prev = m_State;

      m_State = value;

      // Only the color mask can differ between states, so a state change recolors vertices without
      // rebuilding geometry, and only when the mask actually changes.
      if (m_Style != null && m_Style.GetColorMask(prev) != m_Style.GetColorMask(m_State))
      {
        UpdateMeshColor();
      }
    }
  }

  bool HasSprites
  {
    get
    {
      return m_MainSprites != null && m_MainSprites.Count > 0;
    }
  }

  bool HasEmojiSprites
  {
    get
    {
      return m_EmojiSprites != null && m_EmojiSprites.Count > 0;
    }
  }

  public UIStyle TextStyle
  {
    get
    {
      return m_Style;
    }
  }

  public Rect Bounding
  {
    get
    {
      return m_Bounding;
    }
  }

  public bool UseMetaText
  {
    get
    {
      return false;
    }
  }

  public override UIEventType SupportEvents
  {
    get
    {
      // Adds TouchDown so OnProcessEvent receives presses for the bounding hit test.
      return base.SupportEvents | UIEventType.TouchDown;
    }
  }

  //////////////////////////////////////////////////////////////////////////////
  // protected methods
  //////////////////////////////////////////////////////////////////////////////

  protected virtual void OnWillRenderObject()
  {
    // Both material descriptors are applied before each render of this object; either may be null
    // when that quad kind is absent.
    if (m_MainMaterialDescr != null)
    {
      m_MainMaterialDescr.Apply();
    }

    if (m_EmojiMaterialDescr != null)
    {
      m_EmojiMaterialDescr.Apply();
    }
  }

  protected override void OnDrawGizmosSelected()
  {
    base.OnDrawGizmosSelected();

    Gizmos.color = Color.red;

    // Red outline is the laid-out text bounds; the green one below is the padded rect shifted by
    // the style's content offset.
    Vector3 l_tl = transform.TransformPoint(new Vector3(Bounding.xMin, Bounding.yMin, 0));
    Vector3 l_bl = transform.TransformPoint(new Vector3(Bounding.xMin, Bounding.yMax, 0));
    Vector3 l_br = transform.TransformPoint(new Vector3(Bounding.xMax, Bounding.yMax, 0));
    Vector3 l_tr = transform.TransformPoint(new Vector3(Bounding.xMax, Bounding.yMin, 0));

    Gizmos.DrawLine(l_tl, l_bl);
    Gizmos.DrawLine(l_bl, l_br);
    Gizmos.DrawLine(l_br, l_tr);
    Gizmos.DrawLine(l_tr, l_tl);

    if (m_Original != null)
    {
      var rect = m_Original.Padding.Remove(RectInLCS);

      rect.x += m_Original.ContentOffset.x;
      rect.y += m_Original.ContentOffset.y;

      Gizmos.color = Color.green;

      Vector3 tl = transform.TransformPoint(new Vector3(rect.xMin, rect.yMin, 0));
      Vector3 bl = transform.TransformPoint(new Vector3(rect.xMin, rect.yMax, 0));
      Vector3 br = transform.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0));
      Vector3 tr = transform.TransformPoint(new Vector3(rect.xMax, rect.yMin, 0));

      Gizmos.DrawLine(tl, bl);
      Gizmos.DrawLine(bl, br);
      Gizmos.DrawLine(br, tr);
      Gizmos.DrawLine(tr, tl);
    }
  }

  protected override void DoAwake()
  {
    base.DoAwake();

    HasMeshes = true;
  }

  protected override void DoDestroy()
  {
    base.DoDestroy();

    // Undoes the subscription made in Create.
    UIRender.OnUpdateScreen -= UpdateScreen;

    if (m_MeshFilter != null && m_MeshFilter.mesh != null)
    {
      m_MeshFilter.mesh.Clear();
    }

    UnloadMaterials();

    // The sprite lists are checked here to decide on unsubscribing, so they are cleared only
    // afterwards.
    if (HasSprites)
    {
      UIRender.OnUpdateFontTexture -= UpdateFontTexture;
    }

    if (HasEmojiSprites)
    {
      SingleAtlas.textureRebuild -= UpdateEmojiTexture;
    }

    m_MainSprites = null;
    m_EmojiSprites = null;
  }

  public override void UpdateColor(Color _ColorParent)
  {
    base.UpdateColor(_ColorParent);

    // Parent color changes reach vertex colors and renderer visibility without a relayout.
    UpdateMeshColor();
  }

  public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
  {
    base.AttachAttribute(_TypeID, _Attribute);

    // Materials are built from GetAttributes(), so a new attribute requires reallocating them.
    UnloadMaterials();
    LoadMaterials();
  }

  protected override void UpdateSizes(Rect _Prev, Rect _New)
  {
    base.UpdateSizes(_Prev, _New);

    // A size change alters the wrap width, so lines are split again.
    UpdateMesh(true);
  }

  public override void OnProcessEvent(UIEvent _Event)
  {
    if (_Event.ClearType == UIEventType.TouchDown)
    {
      var local = _Event.GetLocalPosition(transform);

      // Hot and focus control are taken only when the press lands inside the text bounds; every
      // event still reaches the base handler.
      if (m_Bounding.Contains(local))
      {
        SetHotControlAndFocusControl();
      }
    }

    base.OnProcessEvent(_Event);
  }

  public List<UIQuad> GetSprites()
  {
    var sprites = new List<UIQuad>();

    if (HasSprites)
    {
      sprites.AddRange(m_MainSprites);
    }

    if (HasEmojiSprites)
    {
      sprites.AddRange(m_EmojiSprites);
    }

    // Merges both quad kinds in character order; Nullable.Compare places quads with no character
    // position before all others.
    sprites.Sort((_Q1, _Q2) => Nullable.Compare(_Q1.CharacterPosition(), _Q2.CharacterPosition()));

    return sprites;
  }

  public static Rect ComputeBounding(Rect _Rect, UIString[] _Lines, UIStyle _Style)
  {
    var size = _Style.CalcSize(_Lines);

    // The measured text size is placed inside the rect by the style alignment, then moved by the
    // content offset.
    return new Rect(
      UITools.GetHorzOffset(_Rect, size.x, _Style.Alignment) + _Style.ContentOffset.x,
      UITools.GetVertOffset(_Rect, size.y, _Style.Alignment) + _Style.ContentOffset.y,
      size.x,
      size.y);
  }

  public static Rect ComputeBounding(Rect _Rect, string _Text, UIStyle _Style)
  {
    // Splits with no length limit, at the rect's width.
    return ComputeBounding(_Rect, _Style.SplitText(new UIString(_Text, null, true), _Rect.width), _Style);
  }

  public static UIString[] RevertLines(UIString[] _Lines)
  {
    var reverter = new RtlTextReverter();

    reverter.Process(_Lines);

    return reverter.GetResult();
  }

  public void DisablePixelPerfect()
  {
    // One-way switch; once set it stays set, and repeated calls do nothing.
    if (m_DisablePP)
    {
      return;
    }

    m_DisablePP = true;

    UpdateMesh(true);
  }

  void Create(Rect _Rect, string _Text, UIStyleStateType _State, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
  {
    Create(_Rect);

    // These fields must be set before Text is assigned, because the setter runs UpdateMesh, which
    // reads the style and the length limit.
    m_State = _State;
    m_Original = _Style;
    m_Style = m_Original;
    m_MaxLength = _MaxLength;

    Text = _Text;

    UIRender.OnUpdateScreen += UpdateScreen;
  }

  void UpdateScreen()
  {
    UpdateMesh(false);
  }

  void UpdateMeshColor()
  {
    // Only vertex colors change here. The renderer is also switched off while the final alpha is
    // approximately zero and back on once it is not.
    if (m_MeshFilter != null && m_MeshFilter.mesh != null)
    {
      UIMesh.UpdateColor(m_MeshFilter.mesh, GetConfigs(), ref m_Colors);
    }

    if (m_MeshRenderer != null)
    {
      var color = GetObjectColor();

      if (m_MeshRenderer.enabled && Mathf.Approximately(color.a, 0))
      {
        m_MeshRenderer.enabled = false;
      }
      else
        if (!m_MeshRenderer.enabled && !Mathf.Approximately(color.a, 0))
        {
          m_MeshRenderer.enabled = true;
        }
    }
  }

  void LoadMaterials()
  {
    // Adds one material per quad kind, main first and emoji second, matching the mesh indices
    // GetConfigs assigns.
    if (m_Style != null && m_Style != UIStyle.none && m_Style.Font != null && m_MeshRenderer != null)
    {
      var materials = new List<Material>();

      if (HasSprites)
      {
        m_MainMaterialDescr = UIRender.AllocMaterial(new UISimpleMaterial(UIShaderType.Font, m_Style.Font.material.mainTexture, GetAttributes()));
        materials.Add(m_MainMaterialDescr.Material);
      }

      if (HasEmojiSprites)
      {        
        m_EmojiMaterialDescr = UIRender.AllocMaterial(new UISimpleMaterial(UIShaderType.Blend, Emoji.instance.TextureForMaterial, GetAttributes()));
        materials.Add(m_EmojiMaterialDescr.Material);
      }

      m_MeshRenderer.sharedMaterials = materials.ToArray(); 
    }
  }

  void UnloadMaterials()
  {
    if (m_MainMaterialDescr != null)
    {
      UIRender.DeallocMaterial(m_MainMaterialDescr);
    }

    m_MainMaterialDescr = null;

    if (m_EmojiMaterialDescr != null)
    {
      UIRender.DeallocMaterial(m_EmojiMaterialDescr);
    }

    m_EmojiMaterialDescr = null;
  }

  void UpdateFontTexture(Font _Font)
  {
    // Only rebuilds when the rebuilt texture belongs to this text's original font.
    if (m_Original != null && m_Original.Font == _Font)
    {
      UpdateMesh(false);
    }
  }

  void UpdateEmojiTexture()
  {
    UpdateMesh(false);
  }

  void UpdateMesh(bool _RebuildString)
  {
    // Skips work once the node reports itself as null, since the mesh components can no longer be
    // touched.
    if (ExtensionUINode.IsNULL(this))
    {
      return;
    }

    if (m_UpdateMeshRunning)
    {
      return;
    }

    m_UpdateMeshRunning = true;

    var del_obj = true;
    // Materials are released up front; LoadMaterials later allocates only the kinds the new quad
    // lists still need.
    UnloadMaterials();

    if (m_UIText != null && m_Original != null && m_Original != UIStyle.none && m_Original.Font != null) 
    {
      BuildSprites(_RebuildString);

      // Mesh components are created lazily, only once there is something to draw.
      if (HasSprites || HasEmojiSprites)
      {
        del_obj = false;

        if (m_MeshFilter == null)
        {
          m_MeshFilter = gameObject.AddComponent<MeshFilter>();
        }

        if (m_MeshRenderer == null)
        {
          m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        LoadMaterials();

        if (m_MeshRenderer != null)
        {
          var color = GetObjectColor();

          if (m_MeshRenderer.enabled && Mathf.Approximately(color.a, 0))
          {
            m_MeshRenderer.enabled = false;
          }
          else
            if (!m_MeshRenderer.enabled && !Mathf.Approximately(color.a, 0))
            {
              m_MeshRenderer.enabled = true;
            }
        }

        // Writes all passes from GetConfigs into the shared mesh and logs the resulting vertex
        // count.
        var size = UIMesh.Generate(m_MeshFilter.mesh, UIReflectType.None, GetConfigs(), ref m_Colors);

        UITools.LogMeshVertices(GetType(), size);
      }
    }

    // Nothing to draw: the lists are reset to empty, and the components are removed unless the
    // object is already being destroyed.
    if (del_obj)
    {
      m_MainSprites = new List<UIQuad>();
      m_EmojiSprites = new List<UIQuad>();

      if (!Destroying)
      {
        if (m_MeshFilter != null)
        {
          DestroyImmediate(m_MeshFilter);
        }

        if (m_MeshRenderer != null)
        {
          DestroyImmediate(m_MeshRenderer);
        }
      }
    }

    // Font texture rebuilds are followed only while glyph quads exist; emoji atlas rebuilds
    // likewise only while emoji quads exist.
    if (!m_HasFontCallback && HasSprites)
    {
      UIRender.OnUpdateFontTexture += UpdateFontTexture;
      m_HasFontCallback = true;
    }
    else
      if (m_HasFontCallback && !HasSprites)
      {
        UIRender.OnUpdateFontTexture -= UpdateFontTexture;
        m_HasFontCallback = false;
      }

    if (!m_HasEmojiCallback && HasEmojiSprites)
    {
      SingleAtlas.textureRebuild += UpdateEmojiTexture;
      m_HasEmojiCallback = true;
    }
    else
      if (m_HasEmojiCallback && !HasEmojiSprites)
      {
        SingleAtlas.textureRebuild -= UpdateEmojiTexture;
        m_HasEmojiCallback = false;
      }

    m_UpdateMeshRunning = false;
  }

  void BuildSprites(bool _RebuildLines)
  {
    m_MainSprites = new List<UIQuad>();
    m_EmojiSprites = new List<UIQuad>();

    // Empty text leaves both lists empty, which makes UpdateMesh remove the mesh components.
    if (m_UIText.Length == 0)
    {
      return;
    }

    BuildSprites(m_MainSprites, m_EmojiSprites, _RebuildLines);  
  }

  void BuildSprites(List<UIQuad> _MainSprites, List<UIQuad> _EmojiSprites, bool _RebuildLines)
  {
    var padding = m_Original.Padding.Remove(RectInLCS);

    if (m_Lines == null || _RebuildLines)
    {
      // Relayout path. Pick the fitted or original style, then truncate or wrap at the padded
      // width, then reorder right-to-left runs.
      if (m_Original.FitText)
      {
        m_Style = m_Original.GetFitStyle(m_UIText, padding.width, padding.height);
      }
      else
      {
        m_Style = m_Original;
      }

      var lines = m_Style.WrapStyle == UIStyle.WrapStyles.Hide ? m_Style.TruncateText(m_UIText, padding.width) : m_Style.SplitText(m_UIText, padding.width);

      m_Lines = RevertLines(lines);
    }
    else
    {
      // Reuse path. Lines are kept, but the symbols are requested again and the fitted style is
      // recomputed from the existing lines.
      if (m_Original.FitText)
      {
        m_Original.RequestSymbols(m_UIText);
        m_Style = m_Original.GetFitStyle(m_Lines, padding.width, padding.height);
      }

      m_Style.RequestSymbols(m_UIText);
    }

    // The bounds must be known before the quads are built, because each line is aligned within
    // them.
    m_Bounding = ComputeBounding(padding, m_Lines, m_Style);
    BuildSpritesForText(m_Lines, _MainSprites, _EmojiSprites);  
  }

  void BuildSpritesForText(UIString[] _Lines, List<UIQuad> _MainSprites, List<UIQuad> _EmojiSprites)
  {
    // Lines stack downward by their height: with a line height of 20, three lines start at
    // bounding y, y+20 and y+40.
    var offset = new Vector2(0, m_Bounding.y);

    for (int i = 0; i < _Lines.Length; ++i)
    {
      var line_size = BuildSpritesForLine(_MainSprites, _EmojiSprites, _Lines[i], offset, i);
      offset.y += line_size.y;
    }
  }

  Vector2 BuildSpritesForLine(List<UIQuad> _MainList, List<UIQuad> _EmojiList, UIString _Text, Vector2 _Offset, int _LineIndex)
  {
    float line_height;
    float magic_shift;

    var font_metrics = UIRender.GetFontMetrics(m_Style.Font);

    // Without font metrics, the line height is the font size in pixels converted to UI units, and
    // the baseline shift is half of that.
    if (font_metrics == null)
    {
      line_height = m_Style.FontSizePP / UICamera.pixelSize;
      magic_shift = m_Style.FontSizePP / UICamera.pixelSize * 0.5f;
    }
    else
    {
      line_height = (font_metrics.GetLineHeight(m_Style.FontSizePP)) / UICamera.pixelSize;

      magic_shift = (font_metrics.GetLineShift(m_Style.FontSizePP) - font_metrics.GetMagicShift(m_Style.FontSizePP)) / UICamera.pixelSize;
    }

    // Starts with the line height and zero width; each symbol adds only its advance to x.
    var size = new Vector2(0, line_height);

    var main_sprites = new List<UIQuad>();
    var emoji_sprites = new List<UIQuad>();

    foreach (var symbol in _Text.CharHunks)
    {
      size += BuildSpritesForSymbol(main_sprites, emoji_sprites, symbol, _Offset, size, magic_shift, _LineIndex);
    }

    // A line's width is known only after all its symbols are built, so quads go to temporary lists
    // and are shifted for alignment afterwards.
    var hshift = UITools.GetHorzOffset(m_Bounding, size.x, m_Style.Alignment);

    foreach (var quad in main_sprites)
    {
      quad.Position = new Rect(hshift + quad.Position.x, quad.Position.y, quad.Position.width, quad.Position.height);

      _MainList.Add(quad);
    }

    foreach (var quad in emoji_sprites)
    {
      quad.Position = new Rect(hshift + quad.Position.x, quad.Position.y, quad.Position.width, quad.Position.height);

      _EmojiList.Add(quad);
    }

    return size;
  }

  Vector2 BuildSpritesForSymbol(List<UIQuad> _MainList, List<UIQuad> _EmojiList, CharHunk _Symbol, Vector2 _Offset, Vector2 _LineSize, float _LineShift, int _LineIndex)
  {
    if (_Symbol.IsEmoji)
    {
      var meta = string.Empty;

      // Each emoji hunk becomes a single quad with empty metadata.
      return BuildSpriteForEmoji(_EmojiList, _Symbol, _Offset, _LineSize, meta);
    }


    // An empty non-emoji hunk is logged and takes no space.
    if (_Symbol.Hunk.Length == 0)
    {
      Print.LogError("Char string is empty!");
      return Vector2.zero;
    }

    var size = new Vector2();
    // Glyph hunks are shifted vertically using glyph metrics instead of the font's line shift.
    var meta_trigger = _Symbol.IsGlyph;

    foreach (char ch in _Symbol.Hunk)
    {
      // Passing _LineSize + size starts each character after the ones already placed in this hunk.
      size += BuildSpriteForChar(_MainList, ch, _Offset, _LineSize + size, _LineShift, _LineIndex, meta_trigger);
    }

    return size;
  }
  //////////////////////////////////////////////////////////////////////////////


  Vector2 BuildSpriteForEmoji(List<UIQuad> _EmojiList, CharHunk _EmojiSymbol, Vector2 _Offset, Vector2 _LineSize, string _MetaData)
  {
    var sprite = Emoji.instance.GetSprite(_EmojiSymbol.Hunk);

    // An emoji missing from the atlas draws nothing and takes no width.
    if (sprite == null)
    {
      return Vector2.zero;
    }

    // Emoji are squares of FontSize at the line's top offset, with no baseline shift.
    var pos = new Rect(_Offset.x + _LineSize.x, _Offset.y, m_Style.FontSize, m_Style.FontSize);

    var quad = new UIQuad(pos, sprite.UVs, m_DisablePP ? Vector2.right : Vector2.zero, false, _MetaData);

    _EmojiList.Add(quad);

    return new Vector2(pos.width, 0);
  }

  Vector2 BuildSpriteForChar(List<UIQuad> _MainList, char _Character, Vector2 _Offset, Vector2 _LineSize, float _LineShift, int _LineIndex, bool _IsGlyph)
  {
    CharacterInfo info;
    // Converts font pixel metrics into UI units.
    var pixel_unit = 1.0f / UICamera.pixelSize;

    if (m_Style.GetCharacterInfo(_Character, out info)) 
    {
      // x adds the line's advance so far and the glyph's horizontal bearing; y subtracts the
      // glyph's vertical bearing before the baseline shift.
      var x = _Offset.x + _LineSize.x + info.vert.x * pixel_unit;
      var y = _Offset.y - info.vert.y * pixel_unit;

      if (_IsGlyph)
      {
        var glyph_metrics = UIRender.GetGlyphMetrics();
        y += (glyph_metrics.GetLineShift(m_Style.FontSizePP) - glyph_metrics.GetMagicShift(m_Style.FontSizePP)) / UICamera.pixelSize;
      }
      else
      {
        y += _LineShift;
      }

      // The height is negative, so the rect extends from y in the opposite direction.
      var pos = new Rect(x, y, info.vert.width * pixel_unit, -info.vert.height * pixel_unit);

      var quad = new UIQuad(pos, info.uv, m_DisablePP ? Vector2.right : Vector2.zero, info.flipped, string.Empty);

      _MainList.Add(quad);

      // The pen moves by the glyph's advance width, not by its quad width.
      return new Vector2(info.width * pixel_unit, 0);
    }

    // Characters the style cannot resolve take no space.
    return Vector2.zero;
  }

  Color GetObjectColor()
  {
    // Final node color times the state mask times the font color; callers use only its alpha to
    // toggle the renderer.
    var color = GetColorFinal();

    if (m_Style != null)
    {
      color *= m_Style.GetColorMask(m_State);
    }

    if (m_Original != null)
    {
      color *= m_Original.FontColor;
    }

    return color;
  }

  List<UIMesh.Config> GetConfigs()
  {
    var style_color = GetColorFinal() * (m_Style != null ? m_Style.GetColorMask(m_State) : Color.white);
    // font_color keeps the combined alpha but forces RGB to white, so emoji keep their own colors
    // and only fade.
    var font_color = style_color * m_Original.FontColor;

    font_color.r = 1f;
    font_color.g = 1f;
    font_color.b = 1f;

    // The shadow is SHADOW_COLOR with its alpha scaled by the combined alpha, so it fades together
    // with the text.
    var shadow_color = SHADOW_COLOR * new Color(1f, 1f, 1f, style_color.a * m_Original.FontColor.a);
    // Scaled to pixels, passed through Ceil, then scaled back to UI units.
    var shadow_offset = (SHADOW_OFFSET * UICamera.pixelSize).Ceil() / UICamera.pixelSize;

    var configs = new List<UIMesh.Config>();
    var mesh = 0;

    if (HasSprites)
    {
      // Shadow passes reuse the glyph quads on the same mesh index and are listed before the main
      // pass; ShadowUp uses the negated offset.
      if (m_Style.TextEffect == UITextEffect.Shadow)
      {
        configs.Add(new UIMesh.Config 
          { 
            Sprites = m_MainSprites,
            Color = shadow_color,
            PosOffs = shadow_offset,
            Mesh = mesh,
          });
      }

      if (m_Style.TextEffect == UITextEffect.ShadowUp)
      {
        configs.Add(new UIMesh.Config 
          { 
            Sprites = m_MainSprites, 
            Color = shadow_color, 
            PosOffs = -shadow_offset, 
            Mesh = mesh, 
          });
      }

      configs.Add(new UIMesh.Config 
        { 
          Sprites = m_MainSprites,
          Color = style_color * m_Original.FontColor,
          Mesh = mesh,
        });

      // Glyphs take mesh 0 when present, and emoji take the next index, matching the material
      // order from LoadMaterials.
      ++mesh;
    }

    if (HasEmojiSprites)
    {
      configs.Add(new UIMesh.Config 
        { 
          Sprites = m_EmojiSprites,
          Color = font_color,
          Mesh = mesh,
        });
      ++mesh;
    }

    return configs;
  }
}
