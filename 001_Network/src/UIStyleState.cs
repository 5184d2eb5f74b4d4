/*
 * Holds one state's sprite settings and caches the sprite's screen size, rect and scale, read from
 * AtlasManager. ValidateCache runs on every read and clears the cache when the sprite is not
 * loaded, the atlas suffix set has changed, or the sprite's rect or scale no longer matches.
 * Changing ImageName or SpriteRequest also clears the cache.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class UIStyleState
{
    /// <summary>
    /// Not serialized and not copied by the copy constructor, so a copy passes no request to
    /// AtlasManager.
    /// </summary>
    [NonSerialized]
    private ImageRequest m_SpriteRequest;
    
    #region Serializable
    /// <summary>
    /// Persisted backing field for ImageName. Writing ImageName clears the size cache; writing this
    /// field directly does not.
    /// </summary>
    [Obsolete("This field is only for serializing! Use ImageName instead.")]
    public string       SpriteName      = string.Empty;
    
    public UIScaleMode  ScaleMode;
    public Color        ColorMask       = Color.white;
    public UIReflectType ReflectType;

    #endregion Serializable

    public UIStyleState()
    {
        ColorMask       = Color.white;
    }

    /// <summary>
    /// A null source leaves the defaults, including the white mask. ImageName is assigned through
    /// its setter.
    /// </summary>
    public UIStyleState(UIStyleState _StyleState)
    {
        if (_StyleState == null)
            return;
        ImageName       = _StyleState.ImageName;
        ScaleMode       = _StyleState.ScaleMode;
        ReflectType     = _StyleState.ReflectType;
        ColorMask       = _StyleState.ColorMask;
    }

	#region Variables
    private UISize? m_ScreenSize;
    private Rect? m_SizeRect;
    private float? m_Scale;
	#endregion Variables
	
	#region Methods
    public ImageRequest SpriteRequest
    {
        get
        {
            return m_SpriteRequest;
        }
        set
        {
            m_SpriteRequest = value;
            CleanSizeCache();
        }
	}

    /// <summary>
    /// Returns the cached size in layout units. On a miss it stores 1x1, registers a callback with
    /// AtlasManager and unregisters it straight after, so 1x1 is returned unless the callback
    /// already replaced it by the time Register returned. Pixel-perfect divides the sprite's pixel
    /// rect by UICamera.pixelSize, otherwise by the sprite's scale: a 64x32 sprite at scale 2 gives
    /// 32x16.
    /// </summary>
    public UISize GetScreenSize(bool _PixelPerfect)
    {
        ValidateCache();

        if(m_ScreenSize == null)
        {
            m_ScreenSize = new UISize(1, 1);
            Action<UIAtlasRect> onReady = _Sprite =>
                                          {
                                              if(_Sprite != null)
                                              {
                                                  var pixelSize = GetPixelRect(_Sprite);
                                                  var scale     = _PixelPerfect ? UICamera.pixelSize : _Sprite.Scale;
                                                  m_ScreenSize  = new UISize(pixelSize.width / scale, pixelSize.height / scale);
                                                  m_SizeRect    = _Sprite.SizeRect;
                                              }
                                          };
            AtlasManager.Instance.Register(ImageName, ScaleMode, SpriteRequest, onReady, true);
            AtlasManager.Instance.Unregister(onReady);
        }

        return m_ScreenSize.Value;
    }

    /// <summary>
    /// Uses the same caching scheme as GetScreenSize, with 1 as the fallback scale.
    /// </summary>
    public float Scale()
    {
        ValidateCache();

        if(m_Scale == null)
        {
            m_Scale = 1;
            Action<UIAtlasRect> onReady = _Sprite =>
                                          {
                                              if (_Sprite != null)
                                                  m_Scale = _Sprite.Scale;
                                          };
            
            AtlasManager.Instance.Register(ImageName, ScaleMode, SpriteRequest, onReady, true);
            AtlasManager.Instance.Unregister(onReady);
        }
        return m_Scale.Value;
    }
    
    private Rect GetPixelRect(UIAtlasRect _Sprite)
    {
        if(_Sprite == null)
        {
            Print.LogError("_Sprite is null!");
            return new Rect();
        }

        return _Sprite.SizeRect;
    }
    
    /// <summary>
    /// A sprite that is not loaded yet clears the cache on every call, so the size and scale are
    /// looked up again until it loads.
    /// </summary>
    private void ValidateCache()
    {
        var sprite = AtlasManager.Instance.GetLoadedSprite(ImageName, SpriteRequest);
        if (sprite == null ||
            sprite.SuffixSet.Set != AtlasManager.Instance.GetCurrentSuffixes().Set ||
            m_SizeRect != null && !sprite.SizeRect.ApproximatelyEquals(m_SizeRect.Value) ||
            m_Scale != null && !Mathf.Approximately(m_Scale.Value, sprite.Scale))
        {
            CleanSizeCache();
        }
    }

    public string ImageName
    {
        get
        {
            return SpriteName;
        }
        set
        {
            if (SpriteName != value)
            {
                SpriteName = value;
                CleanSizeCache();
            }
        }
    }

    void CleanSizeCache()
    {
        m_ScreenSize    = null;
        m_SizeRect      = null;
        m_Scale         = null;
    }
	#endregion Methods
}
