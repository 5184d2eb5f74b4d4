using UnityEngine;

/// <summary>
/// Scratch-off area: Mask is a texture over the node (white = still covered); touching or dragging
/// over the node scratches a round hole in it. Materials with UIAttributeScratching read Mask.
/// </summary>
public class UIScratch : UINode
{
	private const float BRUSH_RADIUS = 15f;

	private Texture2D m_Mask;

	public static UIScratch Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UIScratch scratch = UITools.CreateObject<UIScratch>(_Parent, _ID);
		scratch.Create(_Rect);
		return scratch;
	}

	public Texture Mask { get { return m_Mask; } }

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		int width = Mathf.Max(1, Mathf.CeilToInt(_Rect.width * UICamera.pixelSize));
		int height = Mathf.Max(1, Mathf.CeilToInt(_Rect.height * UICamera.pixelSize));
		if (m_Mask != null)
			Destroy(m_Mask);
		m_Mask = new Texture2D(width, height, TextureFormat.ARGB32, false);
		m_Mask.name = "ScratchMask";
		m_Mask.wrapMode = TextureWrapMode.Clamp;
		Color32[] covered = new Color32[width * height];
		for (int i = 0; i < covered.Length; i++)
			covered[i] = new Color32(255, 255, 255, 255);
		m_Mask.SetPixels32(covered);
		m_Mask.Apply();
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove; }
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		UIEventType type = _Event.ClearType;
		if (!_Event.IsCheck && (type == UIEventType.TouchDown || type == UIEventType.TouchMove))
		{
			Vector2 local = _Event.GetLocalPosition(transform);
			if (RectInLCS.Contains(local))
			{
				Scratch(local);
				UseEvent(_Event);
			}
		}
		base.OnProcessEvent(_Event);
	}

	/// <summary>
	/// Uncovers a disc around a point in node space (the mask's rows run bottom-up).
	/// </summary>
	public void Scratch(Vector2 _Local)
	{
		if (m_Mask == null)
			return;
		Rect rect = RectInLCS;
		float cx = (_Local.x - rect.x) / rect.width * m_Mask.width;
		float cy = (rect.yMax - _Local.y) / rect.height * m_Mask.height;
		float radius = BRUSH_RADIUS * UICamera.pixelSize;
		for (int y = Mathf.FloorToInt(cy - radius); y <= Mathf.CeilToInt(cy + radius); y++)
			for (int x = Mathf.FloorToInt(cx - radius); x <= Mathf.CeilToInt(cx + radius); x++)
				if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius)
					m_Mask.SetPixel(x, y, Color.clear);
		m_Mask.Apply();
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_Mask != null)
			Destroy(m_Mask);
		m_Mask = null;
	}
}
