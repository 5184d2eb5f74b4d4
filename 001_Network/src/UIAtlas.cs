/*
 * Holds an atlas texture and converts rectangles between normalized coordinates and pixels by
 * scaling with the texture's width and height.
 */
using UnityEngine;

/// Atlas class for UI.
public class UIAtlas {
	private Texture m_Texture;

	public UIAtlas() {
	}

	//* Accessors
	public Texture Texture {
		get { return m_Texture; }
		set { m_Texture = value; }
	}

	/// Convenience access to texture's dimentions
	public float width { 
		get { return m_Texture.width; }
	}
	
	public float height {
		get { return m_Texture.height; }
	}
	
	/// <summary>
	/// The texture must be set first; e.g. x 0.25 on a 2048-wide texture gives 512.
	/// </summary>
	public Rect ToPixelRect(Rect _Rect) {
		return new Rect(
			_Rect.x * width, _Rect.y * height,
			_Rect.width * width, _Rect.height * height);
	}

	public Rect FromPixelRect(Rect _Rect) {
		return new Rect(
			_Rect.x / width, _Rect.y / height,
			_Rect.width / width, _Rect.height / height);
	}
}
