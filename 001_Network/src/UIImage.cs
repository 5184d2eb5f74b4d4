/*
 * Draws one sprite from a texture atlas as a mesh on this node's game object and lets touch-downs
 * on it take hot control and focus. Create stores the style and state and calls UpdateSprite,
 * which registers OnSpriteUpdate with AtlasManager. When OnSpriteUpdate receives a sprite, it
 * links it through the Sprite property, which keeps the atlas rect's link, enabled and on-screen
 * counters balanced. For a valid sprite it then calls BuildMesh, which sizes the drawn rect, adds
 * MeshFilter and MeshRenderer on demand, allocates a material and fills the mesh as a nine-slice,
 * repeated tiles or mirrored tiles. Vertex colours and source UVs are kept in fields, so colour
 * and UV updates can rewrite the mesh without rebuilding its geometry. Style or state changes,
 * size changes and screen updates for pixel-perfect styles lead to a rebuild, and DoDestroy undoes
 * the subscriptions, the material and the counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[UIPool.PoolType]
public class UIImage : UINode
{
  /// <summary>
  /// Smallest size in units left for the stretched middle of a nine-slice; when the scaled borders
  /// plus this exceed the drawn rect, the borders are shrunk proportionally.
  /// </summary>
  private const float MIN_INNER_BORDER_SIZE = 10f;
  protected UIStyle m_Style;
  /// <summary>
  /// Rect the mesh actually covers in local coordinates, set by ComputeBounding; the builders,
  /// Reflect and the mesh bounds all read it.
  /// </summary>
  protected Rect m_Bounding;
  private UIAtlasRect m_Sprite;
  /// <summary>
  /// When true, the middle nine-slice cell gets no visible triangles, and touches inside the inner
  /// border are not consumed.
  /// </summary>
  private bool m_IsFrame;
  protected UIMaterial m_MaterialDescr;
  protected MeshFilter m_MeshFilter;
  private MeshRenderer m_MeshRenderer;
  private UIStyleStateType m_State;
  /// <summary>
  /// Per-vertex colour array from the last build; UpdateColor refills it so only colours change.
  /// </summary>
  private Color[] m_Colors;
  /// <summary>
  /// UVs in the sprite's own 0..1 space from the last build; BuildUVs maps them into the atlas
  /// rect.
  /// </summary>
  private Vector2[] m_sUVs;
  /// <summary>
  /// Output buffer of BuildUVs, reallocated to the vertex count on each build.
  /// </summary>
  private Vector2[] m_dUVs;
  /// <summary>
  /// Records whether this image currently counts in the sprite's EnabledCounter, so the count is
  /// undone exactly once.
  /// </summary>
  private bool m_SpriteEnabled;
  /// <summary>
  /// Records whether this image currently counts in the sprite's OnScreenCounter.
  /// </summary>
  private bool m_SpriteOnScreen;

  public event System.Action OnSpriteStateChanged;

  public UIImage()
  {
  }

  public static UIImage Create(
    UINode _Group,
    string _ID,
    Rect _Rect,
    UIStyle _Style)
  {
    return UIImage.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, true);
  }

  public static UIImage Create(
    UINode _Group,
    string _ID,
    Rect _Rect,
    UIStyleStateType _StyleState,
    UIStyle _Style)
  {
    return UIImage.Create(_Group, _ID, _Rect, _StyleState, false, _Style, true);
  }

  public static UIImage Create(
    UINode _Group,
    string _ID,
    Rect _Rect,
    UIStyleStateType _StyleState,
    bool _IsFrame,
    UIStyle _Style,
    bool _AlwaysOnScreen = true)
  {
    UIImage uiImage = UITools.CreateObject<UIImage>(_Group, _ID);
    uiImage.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen);
    return uiImage;
  }

  /// <summary>
  /// The counter changes only on a real flag change, so repeated sets cannot count twice. With no
  /// sprite, only the flag is stored, and the Sprite setter applies it on the next link.
  /// </summary>
  private bool SpriteEnabled
  {
    get => this.m_SpriteEnabled;
    set
    {
      if (this.m_SpriteEnabled == value)
        return;
      if (this.Sprite != null)
      {
        if (value)
          ++this.Sprite.EnabledCounter;
        else
          --this.Sprite.EnabledCounter;
      }
      this.m_SpriteEnabled = value;
    }
  }

  /// <summary>
  /// Same balanced counting as SpriteEnabled, for the sprite's OnScreenCounter.
  /// </summary>
  public bool SpriteOnScreen
  {
    get => this.m_SpriteOnScreen;
    set
    {
      if (this.m_SpriteOnScreen == value)
        return;
      if (this.Sprite != null)
      {
        if (value)
          ++this.Sprite.OnScreenCounter;
        else
          --this.Sprite.OnScreenCounter;
      }
      this.m_SpriteOnScreen = value;
    }
  }

  /// <summary>
  /// Moves this image's claims from the old atlas rect to the new one. On the old rect it
  /// unsubscribes, drops the link and drops whichever counters the flags say it holds, and then it
  /// applies the same steps in reverse on the new rect. The comparison is by reference, so
  /// reassigning the same rect leaves all counters unchanged.
  /// </summary>
  protected UIAtlasRect Sprite
  {
    get => this.m_Sprite;
    set
    {
      if ((object) this.m_Sprite == (object) value)
        return;
      if (this.m_Sprite != null)
      {
        this.m_Sprite.OnValidChanged -= new Action<UIAtlasRect>(this.OnSpriteUpdate);
        --this.m_Sprite.LinkCounter;
        if (this.SpriteEnabled)
          --this.m_Sprite.EnabledCounter;
        if (this.SpriteOnScreen)
          --this.m_Sprite.OnScreenCounter;
      }
      this.m_Sprite = value;
      if (value == null)
        return;
      value.OnValidChanged += new Action<UIAtlasRect>(this.OnSpriteUpdate);
      ++value.LinkCounter;
      if (this.SpriteEnabled)
        ++value.EnabledCounter;
      if (!this.SpriteOnScreen)
        return;
      ++value.OnScreenCounter;
    }
  }

  public bool ImageIsValid => this.Sprite != null && this.Sprite.Valid;

  /// <summary>
  /// Reads Sprite without a null check, so callers need a linked sprite; an atlas of null yields a
  /// null texture.
  /// </summary>
  protected virtual Texture Texture => this.Sprite.Atlas == null ? (Texture) null : this.Sprite.Atlas.Texture;

  public UIStyle Style
  {
    get => this.m_Style;
    set
    {
      if ((object) this.m_Style == (object) value)
        return;
      this.m_Style = value;
      this.UpdateSprite();
    }
  }

  public UIStyleStateType State
  {
    get => this.m_State;
    set
    {
      // The new value is stored first and compared with the old one; the sprite is re-requested
      // only when the state really changes.
      UIStyleStateType state = this.m_State;
      this.m_State = value;
      if (this.m_State == state)
        return;
      this.UpdateSprite();
    }
  }

  public override UIEventType SupportEvents => base.SupportEvents | UIEventType.TouchDown;

  /// <summary>
  /// Unity calls this on each camera pass that renders the object; it applies the current material
  /// description before drawing.
  /// </summary>
  protected virtual void OnWillRenderObject()
  {
    if (this.m_MaterialDescr == null)
      return;
    this.m_MaterialDescr.Apply();
  }

  public virtual void Create(
    Rect _Rect,
    UIStyleStateType _StyleState,
    bool _IsFrame,
    UIStyle _Style,
    bool _AlwaysOnScreen = true)
  {
    // The base Create runs first, so RectInLCS is set before any sprite request can lead to
    // BuildMesh.
    this.Create(_Rect);
    this.m_Style = _Style;
    this.m_IsFrame = _IsFrame;
    this.m_State = _StyleState;
    // The shared UIStyle.none leads to a request only if its normal state carries a SpriteRequest;
    // a null style leads to no request.
    if (this.m_Style != null && ((object) this.m_Style != (object) UIStyle.none || this.m_Style.StateNormal.SpriteRequest != null))
      this.UpdateSprite();
    this.SpriteEnabled = true;
    if (_AlwaysOnScreen)
      this.SpriteOnScreen = true;
    // Removed again in DoDestroy; otherwise the static event would keep calling UpdateScreen on
    // this node.
    UIRender.OnUpdateScreen += new System.Action(this.UpdateScreen);
  }

  protected override void DoEnable()
  {
    base.DoEnable();
    this.SpriteEnabled = true;
  }

  protected override void DoDisable()
  {
    base.DoDisable();
    this.SpriteEnabled = false;
  }

  public override void OnProcessEvent(UIEvent _Event)
  {
    // Without a mesh filter nothing is drawn, so no touch is consumed, but the event still goes to
    // the base handler.
    if (ExtensionUINode.IsNULL((UINode) this) || !this.gameObject.activeSelf || this.IgnoreEvents)
      return;
    if ((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null && _Event.ClearType == UIEventType.TouchDown)
    {
      Vector2 lcsPosition = _Event.GetLocalPosition(this.transform);
      if (this.RectInLCS.Contains(lcsPosition))
      {
        // Not a frame: any point in RectInLCS counts. A frame: only points outside the rect left
        // after removing the border count, so the empty middle lets touches through.
        bool flag = !this.m_IsFrame || !this.m_Style.Border.Remove(this.RectInLCS).Contains(lcsPosition);
        if (flag)
        {
          this.SetHotControlAndFocusControl();
          this.UseEvent(_Event);
        }
      }
    }
    base.OnProcessEvent(_Event);
  }

  protected override void DoAwake()
  {
    base.DoAwake();
    // Marks this node as one that owns meshes.
    this.HasMeshes = true;
  }

  protected override void DoDestroy()
  {
    base.DoDestroy();
    // The steps run in order: leave the screen event, clear the mesh, free the material, set
    // Sprite to null to release its counters and handler, then drop the AtlasManager registration.
    UIRender.OnUpdateScreen -= new System.Action(this.UpdateScreen);
    if ((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null && (UnityEngine.Object) this.m_MeshFilter.mesh != (UnityEngine.Object) null)
      this.m_MeshFilter.mesh.Clear();
    if (this.m_MaterialDescr != null)
      UIRender.DeallocMaterial(this.m_MaterialDescr);
    this.m_MaterialDescr = (UIMaterial) null;
    this.Sprite = (UIAtlasRect) null;
    AtlasManager.Instance.Unregister(new System.Action<UIAtlasRect>(this.OnSpriteUpdate));
  }

  /// <summary>
  /// Refills every vertex colour with the style-masked colour and reassigns the array, with no
  /// geometry rebuild.
  /// </summary>
  public override void UpdateColor(Color _ColorParent)
  {
    base.UpdateColor(_ColorParent);
    Color objectColor = this.GetObjectColor();
    if ((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null && (UnityEngine.Object) this.m_MeshFilter.mesh != (UnityEngine.Object) null && this.m_Colors != null)
    {
      for (int index = 0; index < this.m_Colors.Length; ++index)
        this.m_Colors[index] = objectColor;
      this.m_MeshFilter.mesh.colors = this.m_Colors;
    }
    if (this.m_MaterialDescr != null && this.Sprite != null && this.m_Style != null && this.m_MaterialDescr is UISimpleMaterial)
    {
      UISimpleMaterial materialDescr = this.m_MaterialDescr as UISimpleMaterial;
      // Opaque is right only for an RGB24 sprite drawn at alpha ≈ 1, the same test LoadMaterial
      // uses. The material is rebuilt only when the current shader type no longer matches it.
      bool flag = this.Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(objectColor.a, 1f);
      if (materialDescr.ShaderType == UIShaderType.Opaque && !flag)
        this.UpdateMaterial();
      else if (materialDescr.ShaderType == UIShaderType.Transparent & flag)
        this.UpdateMaterial();
    }
    // The renderer is switched off when the final alpha is about 0.
    if (!((UnityEngine.Object) this.m_MeshRenderer != (UnityEngine.Object) null))
      return;
    ((Renderer) this.m_MeshRenderer).enabled = !Mathf.Approximately(objectColor.a, 0.0f);
  }

  protected override void UpdateSizes(Rect _Prev, Rect _New)
  {
    base.UpdateSizes(_Prev, _New);
    // A move that keeps width and height does not rebuild the mesh.
    if ((double) _Prev.width == (double) _New.width && (double) _Prev.height == (double) _New.height)
      return;
    this.BuildMesh();
  }

  public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
  {
    base.AttachAttribute(_TypeID, _Attribute);
    // Attributes reach the material through GetAttributes in LoadMaterial, so the material is
    // rebuilt.
    this.UpdateMaterial();
  }

  public void ChangeReflectType(UIReflectType _ReflectType, UIStyleStateType _StyleStateType)
  {
    // Writes the reflect type into the style's state object in place, then re-requests the sprite
    // so the mesh is rebuilt with it.
    if (this.m_Style == null || this.m_Style.GetReflectType(_StyleStateType) == _ReflectType)
      return;
    this.m_Style.GetStyleState(_StyleStateType).ReflectType = _ReflectType;
    this.UpdateSprite();
  }

  private void UpdateScreen()
  {
    // Pixel-perfect scaling reads UICamera.pixelSize, so such styles rebuild on each screen
    // update; others ignore it.
    if (this.m_Style == null || (object) this.m_Style == (object) UIStyle.none || !this.m_Style.PixelPerfect)
      return;
    this.BuildMesh();
  }

  private void UpdateMaterial()
  {
    // The old material is always freed. A new one is allocated only with a sprite, a real style
    // and an existing renderer, and is set as the renderer's sharedMaterial.
    if (this.m_MaterialDescr != null)
      UIRender.DeallocMaterial(this.m_MaterialDescr);
    this.m_MaterialDescr = (UIMaterial) null;
    if (this.Sprite == null || this.m_Style == null || (object) this.m_Style == (object) UIStyle.none || !((UnityEngine.Object) this.m_MeshRenderer != (UnityEngine.Object) null))
      return;
    this.m_MaterialDescr = UIRender.AllocMaterial(this.LoadMaterial());
    ((Renderer) this.m_MeshRenderer).sharedMaterial = this.m_MaterialDescr.Material;
  }

  private void UpdateTexCoords()
  {
    // Remaps the stored source UVs into the sprite's current atlas rect without touching vertices.
    if (!((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null) || !((UnityEngine.Object) this.m_MeshFilter.mesh != (UnityEngine.Object) null))
      return;
    this.m_MeshFilter.mesh.uv = this.BuildUVs(this.m_sUVs, this.GetUV());
  }

  protected void UpdateSprite()
  {
    // Drops the material, the sprite link and the callback before any new request, so the node
    // keeps at most one registration.
    if (this.m_MaterialDescr != null)
      UIRender.DeallocMaterial(this.m_MaterialDescr);
    this.m_MaterialDescr = (UIMaterial) null;
    this.Sprite = (UIAtlasRect) null;
    AtlasManager.Instance.Unregister(new System.Action<UIAtlasRect>(this.OnSpriteUpdate));
    // A state with an image name or a sprite request is registered; the sprite is delivered later
    // through OnSpriteUpdate.
    if (this.m_Style != null && (!string.IsNullOrEmpty(this.m_Style.GetStyleState(this.m_State).ImageName) || this.m_Style.GetStyleState(this.m_State).SpriteRequest != null))
    {
      UIStyleState uiStyleState = this.m_Style.GetStyleState(this.m_State);
      AtlasManager.Instance.Register(uiStyleState.ImageName, uiStyleState.ScaleMode, uiStyleState.SpriteRequest, new System.Action<UIAtlasRect>(this.OnSpriteUpdate), false);
    }
    else
    {
      // With nothing to show, the mesh components are removed, except while the node is being
      // destroyed.
      if (this.Destroying)
        return;
      if ((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null)
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.m_MeshFilter);
      if (!((UnityEngine.Object) this.m_MeshRenderer != (UnityEngine.Object) null))
        return;
      UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.m_MeshRenderer);
    }
  }

  /// <summary>
  /// Can receive a missing or invalid sprite: the renderer is hidden and the mesh is built only for
  /// a valid one. Listeners are notified in every case.
  /// </summary>
  protected virtual void OnSpriteUpdate(UIAtlasRect _Sprite)
  {
    this.Sprite = _Sprite;
    if ((UnityEngine.Object) this.m_MeshRenderer != (UnityEngine.Object) null)
      ((Renderer) this.m_MeshRenderer).enabled = this.Sprite != null && this.Sprite.Valid;
    if (this.Sprite != null && this.Sprite.Valid)
      this.BuildMesh();
    if (this.OnSpriteStateChanged == null)
      return;
    this.OnSpriteStateChanged();
  }

  /// <summary>
  /// Builds the mesh and returns nothing. On failure, such as no valid sprite, an empty drawn rect
  /// or zero vertices from the builders, the mesh components are removed.
  /// </summary>
  protected virtual void BuildMesh()
  {
    int _Count = 0;
    if (this.m_Sprite != null && this.m_Sprite.Valid)
    {
      // The drawn rect is computed first because every builder reads m_Bounding.
      this.m_Bounding = this.ComputeBounding(this.RectInLCS, this.m_State, this.m_Style.GetScaleMode(this.m_State), this.m_Style);
      if ((double) this.m_Bounding.width > 0.0 && (double) this.m_Bounding.height > 0.0)
      {
        // The components are created lazily on the first successful build, before UpdateMaterial,
        // which needs the renderer.
        if ((UnityEngine.Object) this.m_MeshFilter == (UnityEngine.Object) null)
          this.m_MeshFilter = this.gameObject.AddComponent<MeshFilter>();
        if ((UnityEngine.Object) this.m_MeshRenderer == (UnityEngine.Object) null)
          this.m_MeshRenderer = this.gameObject.AddComponent<MeshRenderer>();
        this.UpdateMaterial();
        _Count = this.BuildMeshArrays();
        Color objectColor = this.GetObjectColor();
        ((Renderer) this.m_MeshRenderer).enabled = !Mathf.Approximately(objectColor.a, 0.0f);
      }
    }
    if (_Count == 0)
    {
      if (this.Destroying)
        return;
      if ((UnityEngine.Object) this.m_MeshFilter != (UnityEngine.Object) null)
        UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.m_MeshFilter);
      if (!((UnityEngine.Object) this.m_MeshRenderer != (UnityEngine.Object) null))
        return;
      UnityEngine.Object.DestroyImmediate((UnityEngine.Object) this.m_MeshRenderer);
    }
    else
      UITools.LogMeshVertices(this.GetType(), _Count);
  }

  /// <summary>
  /// Chooses the drawn rect from the scale mode; StretchToFill and any other mode use the whole
  /// rect. ContentOffset shifts the result in ScaleToFit, PixelPerfect and ScaleToFill.
  /// </summary>
  private Rect ComputeBounding(
    Rect _Rect,
    UIStyleStateType _StyleState,
    UIScaleMode _ScaleMode,
    UIStyle _Style)
  {
    // Fit: scale to the rect's width, then shrink to its height if too tall. For a 200x100 rect
    // and a 50x50 sprite, the height becomes 200, which is over 100, so the result is 100x100,
    // centred 50 in from the left.
    if (_ScaleMode == UIScaleMode.ScaleToFit)
    {
      if (this.Sprite == null)
        return _Rect;
      UISize spriteSize = this.GetSpriteSize(this.m_Style, this.m_State);
      spriteSize.height *= _Rect.width / spriteSize.width;
      spriteSize.width = _Rect.width;
      if ((double) spriteSize.height > (double) _Rect.height)
      {
        spriteSize.width *= _Rect.height / spriteSize.height;
        spriteSize.height = _Rect.height;
      }
      return new Rect(_Rect.x + (_Rect.width - spriteSize.width) * 0.5f + _Style.ContentOffset.x, _Rect.y + (_Rect.height - spriteSize.height) * 0.5f + _Style.ContentOffset.y, spriteSize.width, spriteSize.height);
    }
    // The sprite keeps its own size and is placed by the style's alignment.
    if (_ScaleMode == UIScaleMode.PixelPerfect)
    {
      if (this.Sprite == null)
        return _Rect;
      UISize spriteSize = this.GetSpriteSize(this.m_Style, this.m_State);
      return new Rect((float) ((double) UITools.GetHorzOffset(_Rect, spriteSize.width, _Style.Alignment) + (double) _Style.ContentOffset.x), (float) ((double) UITools.GetVertOffset(_Rect, spriteSize.height, _Style.Alignment) + (double) _Style.ContentOffset.y), spriteSize.width, spriteSize.height);
    }
    // Fill: scale to width, then grow to height if too short. For a 200x100 rect and a 50x50
    // sprite, the result is 200x200 at y − 50, overflowing the rect on both sides.
    if (_ScaleMode != UIScaleMode.ScaleToFill)
      return _Rect;
    if (this.Sprite == null)
      return _Rect;
    UISize spriteSize1 = this.GetSpriteSize(this.m_Style, this.m_State);
    spriteSize1.height *= _Rect.width / spriteSize1.width;
    spriteSize1.width = _Rect.width;
    if ((double) spriteSize1.height < (double) _Rect.height)
    {
      spriteSize1.width *= _Rect.height / spriteSize1.height;
      spriteSize1.height = _Rect.height;
    }
    return new Rect(_Rect.x + (_Rect.width - spriteSize1.width) * 0.5f + _Style.ContentOffset.x, _Rect.y + (_Rect.height - spriteSize1.height) * 0.5f + _Style.ContentOffset.y, spriteSize1.width, spriteSize1.height);
  }

  /// <summary>
  /// Returns the vertex count written, or 0 when there is no usable style or sprite, or the scale
  /// mode is not listed.
  /// </summary>
  private int BuildMeshArrays()
  {
    if (this.m_Style != null && ((object) this.m_Style != (object) UIStyle.none || this.m_Style.StateNormal.SpriteRequest != null) && this.Sprite != null)
    {
      switch (this.m_Style.GetScaleMode(this.m_State))
      {
        case UIScaleMode.StretchToFill:
        case UIScaleMode.ScaleToFit:
        case UIScaleMode.PixelPerfect:
        case UIScaleMode.ScaleToFill:
          return this.BuildMeshArraysForScaleMode();
        case UIScaleMode.RepeatedTile:
          return this.BuildMeshArraysForRepeatedTileMode();
        case UIScaleMode.MirroredTile:
          return this.BuildMeshArraysForMirroredTileMode();
      }
    }
    return 0;
  }

  /// <summary>
  /// Virtual hooks give subclasses their own pixel rect, sprite size and UV source.
  /// </summary>
  protected virtual Rect GetPixelRect() => this.Sprite.GetPixelRect();

  protected virtual UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State) => _Style.GetSpriteSize(_State);

  protected virtual Rect GetUV() => this.Sprite.GetUV();

  /// <summary>
  /// Nine-slice build on a grid of up to 4x4 lines: xs and ys are positions, and us and vs are
  /// texel offsets later divided by the pixel rect. Borders are in units; scale converts them for
  /// pixel-perfect styles and is 1 otherwise.
  /// </summary>
  private int BuildMeshArraysForScaleMode()
  {
    Rect pixelRect = this.GetPixelRect();
    RectOffs border = new RectOffs(this.m_Style.Border.left, this.m_Style.Border.right, this.m_Style.Border.top, this.m_Style.Border.bottom);
    float scale = this.m_Style.PixelPerfect ? (float) this.Sprite.Scale / UICamera.pixelSize : 1f;
    // Example: left = right = 20, scale 1, width 30; 40 + 10 = 50 > 30, so shrink = 0.6 and each
    // side becomes 12.
    if (border.horizontal * scale + MIN_INNER_BORDER_SIZE > this.m_Bounding.width)
    {
      float shrink = this.m_Bounding.width / (border.horizontal * scale + MIN_INNER_BORDER_SIZE);
      border.left *= shrink;
      border.right *= shrink;
    }
    if (border.vertical * scale + MIN_INNER_BORDER_SIZE > this.m_Bounding.height)
    {
      float shrink = this.m_Bounding.height / (border.vertical * scale + MIN_INNER_BORDER_SIZE);
      border.top *= shrink;
      border.bottom *= shrink;
    }
    float left = border.left;
    float middleWidth = this.m_Bounding.width - border.horizontal * scale;
    float right = border.right;
    float top = border.top;
    float middleHeight = this.m_Bounding.height - border.vertical * scale;
    float bottom = border.bottom;
    float middlePixelWidth = pixelRect.width - border.horizontal * (float) this.Sprite.Scale;
    float middlePixelHeight = pixelRect.height - border.vertical * (float) this.Sprite.Scale;
    float[] xs = new float[4]
    {
      0.0f,
      left * scale,
      left * scale + middleWidth,
      left * scale + middleWidth + right * scale
    };
    float[] us = new float[4]
    {
      0.0f,
      left * (float) this.Sprite.Scale,
      left * (float) this.Sprite.Scale + middlePixelWidth,
      left * (float) this.Sprite.Scale + middlePixelWidth + right * (float) this.Sprite.Scale
    };
    float[] ys = new float[4]
    {
      0.0f,
      top * scale,
      top * scale + middleHeight,
      top * scale + middleHeight + bottom * scale
    };
    // V runs opposite to y: ys[0] gets v = 1 after normalising and ys[3] gets v = 0, so the first
    // row samples the sprite's top edge.
    float[] vs = new float[4]
    {
      bottom * (float) this.Sprite.Scale + middlePixelHeight + top * (float) this.Sprite.Scale,
      bottom * (float) this.Sprite.Scale + middlePixelHeight,
      bottom * (float) this.Sprite.Scale,
      0.0f
    };
    for (int index = 0; index < 4; ++index)
    {
      xs[index] += this.m_Bounding.x;
      ys[index] += this.m_Bounding.y;
      us[index] /= pixelRect.width;
      vs[index] /= pixelRect.height;
    }
    List<Vector4> grid = new List<Vector4>();
    int has_mid_x = -1;
    int has_mid_y = -1;
    // Appends one line of vertices and skips zero-width columns; a line's first vertex is added
    // only once a column has width. With left = 0, xs is 0, 0, m, w, giving 3 vertices and
    // has_mid_x = 0.
    Action<int> addLine = (Action<int>) (_line =>
    {
      int lineStart = grid.Count;
      for (int index = 1; index < 4; ++index)
      {
        if ((double) xs[index] > (double) xs[index - 1])
        {
          if (grid.Count == lineStart)
            grid.Add(new Vector4(xs[index - 1], ys[_line], us[index - 1], vs[_line]));
          grid.Add(new Vector4(xs[index], ys[_line], us[index], vs[_line]));
          if (index == 2)
            has_mid_x = grid.Count - lineStart - 2;
        }
      }
    });
    // Rows are skipped in the same way; the first kept row also emits the line above it, and
    // has_mid_y is the middle row's index among the kept rows.
    int rows = 0;
    for (int index = 1; index < 4; ++index)
    {
      if ((double) ys[index] > (double) ys[index - 1])
      {
        if (grid.Count == 0)
          addLine(index - 1);
        addLine(index);
        ++rows;
        if (index == 2)
          has_mid_y = rows - 1;
      }
    }
    if (grid.Count <= 0)
      return 0;
    // Every line has the same vertex count, because xs does not depend on the line. The full 4x4
    // grid gives 16 / 4 − 1 = 3 columns.
    int columns = grid.Count / (rows + 1) - 1;
    this.m_Colors = new Color[grid.Count];
    this.m_dUVs = new Vector2[grid.Count];
    this.m_sUVs = new Vector2[grid.Count];
    Vector3[] _Vertices = new Vector3[grid.Count];
    int[] triangles = new int[rows * columns * 6];
    Color objectColor = this.GetObjectColor();
    for (int index = 0; index < grid.Count; ++index)
    {
      _Vertices[index] = new Vector3(grid[index].x, grid[index].y, 0.0f);
      this.m_Colors[index] = objectColor;
      this.m_sUVs[index] = new Vector2(grid[index].z, grid[index].w);
    }
    // Mirrors only positions, after they are set, so the texture appears flipped inside
    // m_Bounding.
    this.Reflect(this.m_Style.GetReflectType(this.m_State), _Vertices);
    for (int row = 0; row < rows; ++row)
    {
      for (int column = 0; column < columns; ++column)
      {
        // The frame's middle cell repeats one index six times, giving degenerate triangles that
        // draw nothing but keep the array layout.
        if (this.m_IsFrame && has_mid_x == column && has_mid_y == row)
        {
          triangles[(row * columns + column) * 6] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 1] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 2] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 3] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 4] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 5] = row * (columns + 1) + column;
        }
        else
        {
          // Two triangles per cell, from vertex i = row·(columns+1)+column: (i, i+columns+1, i+1)
          // and (i+1, i+columns+1, i+columns+2).
          triangles[(row * columns + column) * 6] = row * (columns + 1) + column;
          triangles[(row * columns + column) * 6 + 1] = row * (columns + 1) + column + (columns + 1);
          triangles[(row * columns + column) * 6 + 2] = row * (columns + 1) + column + 1;
          triangles[(row * columns + column) * 6 + 3] = row * (columns + 1) + column + 1;
          triangles[(row * columns + column) * 6 + 4] = row * (columns + 1) + column + (columns + 1);
          triangles[(row * columns + column) * 6 + 5] = row * (columns + 1) + column + (columns + 1) + 1;
        }
      }
    }
    this.m_MeshFilter.mesh.Clear();
    this.m_MeshFilter.mesh.vertices = _Vertices;
    this.m_MeshFilter.mesh.uv = this.BuildUVs(this.m_sUVs, this.GetUV());
    this.m_MeshFilter.mesh.colors = this.m_Colors;
    this.m_MeshFilter.mesh.triangles = triangles;
    // The bounds are set explicitly to the drawn rect.
    this.m_MeshFilter.mesh.bounds = new Bounds((Vector3) this.m_Bounding.center, new Vector3(this.m_Bounding.width, this.m_Bounding.height, 0.0f));
    return _Vertices.Length;
  }

  private int BuildMeshArraysForRepeatedTileMode()
  {
    Rect pixelRect = this.GetPixelRect();
    // Tile size in units is the pixel rect divided by the camera pixel size for pixel-perfect
    // styles, or by the sprite scale otherwise.
    float pixelScale = this.m_Style.PixelPerfect ? UICamera.pixelSize : (float) this.Sprite.Scale;
    float tileWidth = pixelRect.width / pixelScale;
    float tileHeight = pixelRect.height / pixelScale;
    // Ceil covers the rect; for width 250 and tile width 100, there are 3 columns, and the last is
    // clipped to 50 with UV width 0.5.
    int columns = Mathf.CeilToInt(this.m_Bounding.width / tileWidth);
    int rows = Mathf.CeilToInt(this.m_Bounding.height / tileHeight);
    // Each tile is its own quad of 4 vertices and 2 triangles, so UVs can restart at 0 at every
    // tile.
    int vertexCount = rows * columns * 4;
    Vector3[] _Vertices = new Vector3[vertexCount];
    this.m_Colors = new Color[vertexCount];
    this.m_sUVs = new Vector2[vertexCount];
    this.m_dUVs = new Vector2[vertexCount];
    int[] _Triangles = new int[rows * columns * 6];
    Color objectColor = this.GetObjectColor();
    for (int column = 0; column < columns; ++column)
    {
      for (int row = 0; row < rows; ++row)
      {
        int tile = column + row * columns;
        Rect tileRect = new Rect((float) column * tileWidth, (float) row * tileHeight, tileWidth, tileHeight);
        Rect uvRect = new Rect(0.0f, 0.0f, 1f, 1f);
        if ((double) tileRect.xMax > (double) this.m_Bounding.width)
        {
          float width = (this.m_Bounding.width - tileRect.xMin) / tileRect.width;
          tileRect.width = this.m_Bounding.width - tileRect.xMin;
          uvRect.width = width;
        }
        if ((double) tileRect.yMax > (double) this.m_Bounding.height)
        {
          float height = (this.m_Bounding.height - tileRect.yMin) / tileRect.height;
          tileRect.height = this.m_Bounding.height - tileRect.yMin;
          uvRect.height = height;
          // Because v runs opposite to y, starting the UV at 1 − height keeps the top part of the
          // sprite in a clipped bottom tile.
          uvRect.y = 1f - height;
        }
        _Vertices[tile * 4] = new Vector3(this.m_Bounding.x + tileRect.xMin, this.m_Bounding.y + tileRect.yMin, 0.0f);
        _Vertices[tile * 4 + 1] = new Vector3(this.m_Bounding.x + tileRect.xMin, this.m_Bounding.y + tileRect.yMax, 0.0f);
        _Vertices[tile * 4 + 2] = new Vector3(this.m_Bounding.x + tileRect.xMax, this.m_Bounding.y + tileRect.yMax, 0.0f);
        _Vertices[tile * 4 + 3] = new Vector3(this.m_Bounding.x + tileRect.xMax, this.m_Bounding.y + tileRect.yMin, 0.0f);
        this.m_Colors[tile * 4] = this.m_Colors[tile * 4 + 1] = this.m_Colors[tile * 4 + 2] = this.m_Colors[tile * 4 + 3] = objectColor;
        this.m_sUVs[tile * 4] = (Vector2) new Vector3(uvRect.xMin, uvRect.yMax, 0.0f);
        this.m_sUVs[tile * 4 + 1] = (Vector2) new Vector3(uvRect.xMin, uvRect.yMin, 0.0f);
        this.m_sUVs[tile * 4 + 2] = (Vector2) new Vector3(uvRect.xMax, uvRect.yMin, 0.0f);
        this.m_sUVs[tile * 4 + 3] = (Vector2) new Vector3(uvRect.xMax, uvRect.yMax, 0.0f);
        // The triangles use corners 0,1,3 and 3,1,2, where 0 is at xMin,yMin and 2 at xMax,yMax.
        _Triangles[tile * 6] = tile * 4;
        _Triangles[tile * 6 + 1] = tile * 4 + 1;
        _Triangles[tile * 6 + 2] = tile * 4 + 3;
        _Triangles[tile * 6 + 3] = tile * 4 + 3;
        _Triangles[tile * 6 + 4] = tile * 4 + 1;
        _Triangles[tile * 6 + 5] = tile * 4 + 2;
      }
    }
    this.Reflect(this.m_Style.GetReflectType(this.m_State), _Vertices);
    this.m_MeshFilter.mesh.Clear();
    this.m_MeshFilter.mesh.vertices = _Vertices;
    this.m_MeshFilter.mesh.uv = this.BuildUVs(this.m_sUVs, this.GetUV());
    this.m_MeshFilter.mesh.colors = this.m_Colors;
    this.m_MeshFilter.mesh.triangles = _Triangles;
    this.m_MeshFilter.mesh.bounds = new Bounds((Vector3) this.m_Bounding.center, new Vector3(this.m_Bounding.width, this.m_Bounding.height, 0.0f));
    return _Vertices.Length;
  }

  private int BuildMeshArraysForMirroredTileMode()
  {
    Rect pixelRect = this.GetPixelRect();
    float pixelScale = this.m_Style.PixelPerfect ? UICamera.pixelSize : (float) this.Sprite.Scale;
    float tileWidth = pixelRect.width / pixelScale;
    float tileHeight = pixelRect.height / pixelScale;
    int columns = Mathf.CeilToInt(this.m_Bounding.width / tileWidth);
    int rows = Mathf.CeilToInt(this.m_Bounding.height / tileHeight);
    // Vertices are shared on a (columns+1)x(rows+1) lattice inside an array of rows·columns·4; the
    // slots past the lattice keep default values and no triangle uses them.
    int vertexCount = rows * columns * 4;
    Vector3[] _Vertices = new Vector3[vertexCount];
    this.m_Colors = new Color[vertexCount];
    this.m_sUVs = new Vector2[vertexCount];
    this.m_dUVs = new Vector2[vertexCount];
    int[] _Triangles = new int[rows * columns * 6];
    Color objectColor = this.GetObjectColor();
    for (int row = 0; row <= rows; ++row)
    {
      for (int column = 0; column <= columns; ++column)
      {
        int vertex = row * (columns + 1) + column;
        _Vertices[vertex] = new Vector3(this.m_Bounding.xMin + (float) column * tileWidth, this.m_Bounding.yMin + (float) row * tileHeight, 0.0f);
        this.m_Colors[vertex] = objectColor;
        // U alternates 0/1 by column and v alternates 1/0 by row, so neighbouring tiles sample the
        // sprite mirrored.
        this.m_sUVs[vertex] = new Vector2((float) (column % 2 == 0 ? 0 : 1), (float) (row % 2 == 0 ? 1 : 0));
        if (column < columns && row < rows)
        {
          int triangle = (row * columns + column) * 6;
          _Triangles[triangle] = vertex;
          _Triangles[triangle + 1] = vertex + (columns + 1);
          _Triangles[triangle + 2] = vertex + 1;
          _Triangles[triangle + 3] = vertex + 1;
          _Triangles[triangle + 4] = vertex + (columns + 1);
          _Triangles[triangle + 5] = vertex + (columns + 1) + 1;
        }
        else
        {
          // Only the far-edge lattice vertices can lie past the rect; they are clamped to it and
          // their UV is blended toward the mirrored value. For tile width 100 and width 250, x =
          // 300 gives fraction 0.5 and u = lerp(0, 1, 0.5) = 0.5.
          if ((double) _Vertices[vertex].x > (double) this.m_Bounding.xMax)
          {
            float fractionX = Mathf.Clamp01(1f - (_Vertices[vertex].x - this.m_Bounding.xMax) / tileWidth);
            _Vertices[vertex].x = this.m_Bounding.xMax;
            this.m_sUVs[vertex].x = Mathf.Lerp(Mathf.Abs(this.m_sUVs[vertex].x - 1f), this.m_sUVs[vertex].x, fractionX);
          }
          if ((double) _Vertices[vertex].y > (double) this.m_Bounding.yMax)
          {
            float fractionY = Mathf.Clamp01(1f - (_Vertices[vertex].y - this.m_Bounding.yMax) / tileHeight);
            _Vertices[vertex].y = this.m_Bounding.yMax;
            this.m_sUVs[vertex].y = Mathf.Lerp(Mathf.Abs(this.m_sUVs[vertex].y - 1f), this.m_sUVs[vertex].y, fractionY);
          }
        }
      }
    }
    this.Reflect(this.m_Style.GetReflectType(this.m_State), _Vertices);
    this.m_MeshFilter.mesh.Clear();
    this.m_MeshFilter.mesh.vertices = _Vertices;
    this.m_MeshFilter.mesh.uv = this.BuildUVs(this.m_sUVs, this.GetUV());
    this.m_MeshFilter.mesh.colors = this.m_Colors;
    this.m_MeshFilter.mesh.triangles = _Triangles;
    this.m_MeshFilter.mesh.bounds = new Bounds((Vector3) this.m_Bounding.center, new Vector3(this.m_Bounding.width, this.m_Bounding.height, 0.0f));
    return _Vertices.Length;
  }

  /// <summary>
  /// Maps each source UV into the atlas rect as u·width + x. With rect (0.5, 0.25, 0.25, 0.25),
  /// source (1, 0) gives (0.75, 0.25). m_dUVs must be at least as long as _Source.
  /// </summary>
  protected Vector2[] BuildUVs(Vector2[] _Source, Rect _UVs)
  {
    for (int index = 0; index < _Source.Length; ++index)
      this.m_dUVs[index] = new Vector2(_Source[index].x * _UVs.width + _UVs.x, _Source[index].y * _UVs.height + _UVs.y);
    return this.m_dUVs;
  }

  /// <summary>
  /// Mirrors vertices inside m_Bounding; vertical uses y' = yMax + yMin − y, so y = 20 in 10..50
  /// becomes 40. Other reflect types leave the vertices as they are.
  /// </summary>
  private void Reflect(UIReflectType _Reflect, Vector3[] _Vertices)
  {
    switch (_Reflect)
    {
      case UIReflectType.Vertical:
        for (int index = 0; index < _Vertices.Length; ++index)
          _Vertices[index].y = this.m_Bounding.yMax - _Vertices[index].y + this.m_Bounding.yMin;
        break;
      case UIReflectType.Horizontal:
        for (int index = 0; index < _Vertices.Length; ++index)
          _Vertices[index].x = this.m_Bounding.xMax - _Vertices[index].x + this.m_Bounding.xMin;
        break;
    }
  }

  /// <summary>
  /// The node's final colour, multiplied by the style's colour mask for the current state when a
  /// style exists.
  /// </summary>
  private Color GetObjectColor() => this.m_Style == null ? this.GetColorFinal() : this.GetColorFinal() * this.m_Style.GetColorMask(this.m_State);

  /// <summary>
  /// Opaque shader only for an RGB24 sprite at alpha ≈ 1, matching the check in UpdateColor. It
  /// reads Sprite and Texture, so a linked sprite is required.
  /// </summary>
  protected virtual UIMaterial LoadMaterial()
  {
    Color objectColor = this.GetObjectColor();
    return (UIMaterial) new UISimpleMaterial(this.Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(objectColor.a, 1f) ? UIShaderType.Opaque : UIShaderType.Transparent, this.Texture, this.GetAttributes());
  }
}
