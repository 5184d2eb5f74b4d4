/*
 * Describes one sprite placed in an atlas: where it sits (packer, rect id, UVs, pixel size) and
 * how much it is in use. Its three usage counters feed GetPriority, and each counter setter raises
 * OnPriorityChanged only when the resulting priority differs from the last one computed; Valid
 * likewise raises OnValidChanged only on a real change.
 */
using UnityEngine;
using System;

/// Данные для загрузки в UIAtlas спрайта
public class UIAtlasRect {
	public UIAtlas Atlas;
	public int AtlasRectId;
	public RectanglePacker Packer;
	public UISize PixelSize;
	public UISuffixSet SuffixSet;
	
	public UIAtlasRect(UIScaleMode _ScaleMode) {
		ScaleMode = _ScaleMode;
	}
	
	// Accessors
	public Rect UVs = new Rect();

	public Rect SizeRect {
		get {
			return new Rect(0, 0, PixelSize.width, PixelSize.height);
		}
	}

	public float Scale = 1f;

    public event Action<UIAtlasRect> OnPriorityChanged;

    private int m_LinkCounter;
    private int m_EnabledCounter;
    private int m_OnScreenCounter;
    private bool m_Valid;
    /// <summary>
    /// Starts at Free, so the first counter change that lifts the priority fires OnPriorityChanged.
    /// </summary>
    private Priority m_PrevPriority = Priority.Free;

    public int LinkCounter {
        get {
            return m_LinkCounter;
        }
        set {
            m_LinkCounter = value;
            UpdatePriority();
        }
    }

    public int EnabledCounter {
        get {
            return m_EnabledCounter;
        }
        set {
            m_EnabledCounter = value;
            UpdatePriority();
        }
    }

    public int OnScreenCounter {
        get {
            return m_OnScreenCounter;
        }
        set {
            m_OnScreenCounter = value;
            UpdatePriority();
        }
    }

    public UIScaleMode ScaleMode { get; private set; }

    public event Action<UIAtlasRect> OnValidChanged;

    /// <summary>
    /// Frees the rect in its packer, then clears Valid, which notifies OnValidChanged listeners if
    /// the rect was valid.
    /// </summary>
    public void PurgeFromAtlas() {
        Packer.RemoveRect(AtlasRectId);
        Valid = false;
    }

    private void UpdatePriority() {
        Priority priority = GetPriority();
        if (m_PrevPriority != priority && OnPriorityChanged != null) {
            OnPriorityChanged(this);
        }
        m_PrevPriority = priority;
    }

    /// <summary>
    /// Each level needs the ones below it: e.g. LinkCounter 1, EnabledCounter 0, OnScreenCounter 5
    /// gives Disabled, since on-screen counts only when enabled.
    /// </summary>
    public Priority GetPriority() {
        bool linked = LinkCounter > 0;
        bool enabled = linked && EnabledCounter > 0;
        bool onScreen = enabled && OnScreenCounter > 0;

        if (onScreen) {
            return Priority.OnScreen;
        }
        if (enabled) {
            return Priority.Enabled;
        }
        if (linked) {
            return Priority.Disabled;
        }
        return Priority.Free;
    }

	/// <summary>
	/// Looks only at LinkCounter, matching the Free priority.
	/// </summary>
	public bool IsFree() {
        return LinkCounter <= 0;
	}

	/// <summary>
	/// With no atlas both this and GetPixelRect return the unit rect; otherwise UVs are scaled to
	/// pixels and back.
	/// </summary>
	public Rect GetUV() {
		return Atlas == null ? new Rect(0, 0, 1, 1) : Atlas.FromPixelRect(GetPixelRect());
	}

	public Rect GetPixelRect() {
		return Atlas == null ? new Rect(0, 0, 1, 1) : Atlas.ToPixelRect(UVs);
	}

    public enum Priority {
        Free = 0,
        Disabled = 10,
        Enabled = 20,
        OnScreen = 30,
    }

    public bool Valid {
        get {
            return m_Valid;
        }
        set {
            if (value == m_Valid) {
                return;
            }
            m_Valid = value;
            if (OnValidChanged != null) {
                OnValidChanged(this);
            }
        }
    }

    TextureFormat m_Format = TextureFormat.RGBA32;

    public TextureFormat Format {
        get {
            return m_Format;
        }
        set {
            m_Format = value;
        }
    }
}
