using UnityEngine;

/// <summary>
/// An image of a texture of its own (a screenshot, a downloaded picture), drawn whole without any
/// atlas.
/// </summary>
public class UITextureImage : UIImage
{
	private UIAtlasRect m_TextureSprite;

	public static UITextureImage Create(UINode _Group, string _ID, Rect _Rect, Texture2D _Texture, UIScaleMode _ScaleMode)
	{
		UITextureImage image = UITools.CreateObject<UITextureImage>(_Group, _ID);
		image.Create(_Rect, _Texture, _ScaleMode);
		return image;
	}

	private void Create(Rect _Rect, Texture2D _Texture, UIScaleMode _ScaleMode)
	{
		UIStyle style = new UIStyle(UIStyle.none);
		style.StateNormal.ScaleMode = _ScaleMode;
		base.Create(_Rect, UIStyleStateType.Normal, false, style, true);
		if (_Texture == null)
			return;
		// The texture stands as a one-sprite atlas of its own.
		m_TextureSprite = new UIAtlasRect(_ScaleMode)
		{
			Atlas = new UIAtlas { Texture = _Texture },
			UVs = new Rect(0f, 0f, 1f, 1f),
			PixelSize = new UISize(_Texture.width, _Texture.height),
			Format = _Texture.format,
		};
		m_TextureSprite.Valid = true;
		OnSpriteUpdate(m_TextureSprite);
	}

	// The texture's size in UI points.
	protected override UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State)
	{
		if (m_TextureSprite == null)
			return base.GetSpriteSize(_Style, _State);
		return new UISize(m_TextureSprite.PixelSize.width / UICamera.pixelSize, m_TextureSprite.PixelSize.height / UICamera.pixelSize);
	}
}
