using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SingleAtlas : UIRuntimeAtlas {
	/// <summary>
	/// A static event, so every subscriber hears a rebuild of any SingleAtlas.
	/// </summary>
	public static event Action textureRebuild {
		add { m_EventHandler.Event += value; }
		remove { m_EventHandler.Event -= value; }
	}
	
	protected bool m_MuteRebuildEvent;
	protected bool m_RebuildRequest;

	public SingleAtlas() {
	}
	
	/// Интерфейс для объекта
	private static CustomEventList m_EventHandler = new CustomEventList();

	private UIStyle DefaultStyle {
		get { return UIStyle.none; }
	}
	
	/// Получить текущую используемую текстуру для отрисовки на материале
	public Texture TextureForMaterial {
		get {
			// Always return texture because UI doesn't want to know when atalas was already rebuilded.
			return m_AtlasList[0].Atlas.Texture;
		}
	}
	
	protected override int AtlasSize {
		get { return 2048; }
	}

    protected override bool GrowUpBehaviour {
        get { return true; }
    }

    protected override bool NewAtlasBehaviour {
        get { return true; }
    }

    public UIAtlasRect GetSprite(string _StyleName) {
		if (!m_Sprites.ContainsKey(_StyleName)) 
			return null;
		
		return m_Sprites[_StyleName];
	}

	/// При ошибке загрузки - очистить изображения из памяти
	protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed) {
		if (_Failed) {
			ClearImagesFromMemory();
		}  
	}

	/// При полной очистке атласа, вызвать event о том что атлас изменен
	protected override void OnImageClear() {
		if (!m_MuteRebuildEvent) {
			InvokeRebuildEvent();
		} else {
			m_RebuildRequest = true;
		}
	}

	/// <summary>
	/// Yields one null item, not an empty sequence, so callers get a null entry.
	/// </summary>
	protected override IEnumerable<UIAtlasRect> FreeableSprites() {
		// SingleAtlas never free sprites;
		yield return null;
	}
	
	protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height) {
		return new StraightPacker(_Width, _Height);
	}

	/// Вызов event об изменении состояния атласа
	protected void InvokeRebuildEvent() {
		m_RebuildRequest = false;
		m_EventHandler.InvokeEvent();
	}

    /// <summary>
    /// A style counts as loaded only when it has an entry that is non-null and Valid.
    /// </summary>
    protected bool StyleIsLoaded(string _Name) {
        if (!m_Sprites.ContainsKey(_Name))
            return false;

        if (m_Sprites[_Name] == null)
            return false;

        if (!m_Sprites[_Name].Valid)
            return false;

        return true;
    }
}
