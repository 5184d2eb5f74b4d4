using UnityEngine;

/// <summary>
/// The UI camera: an orthographic camera over the virtual screen. UI units are points, y grows
/// downward, and the virtual height is fixed (640 points SD, 768 HD, on the shorter screen side),
/// so pixelSize is device pixels per point. The metrics follow the engine's Screen size.
/// </summary>
public class UICamera : MonoBehaviour
{
	private const float SD_HEIGHT = 640f;
	private const float HD_HEIGHT = 768f;
	// The camera sits this far in front of the UI plane, looking back at it.
	private const float CAMERA_DISTANCE = 10000f;

	private static UICamera m_Instance;
	private static Camera m_Camera;

	protected static int m_CurrentScreenWidth;
	protected static int m_CurrentScreenHeight;

	// The engine's screen size last seen, so a resize by UICameraSplash is kept until the screen really changes.
	private static int m_LastScreenWidth;
	private static int m_LastScreenHeight;

	private static bool m_IsHd;
	private static CameraClearFlags m_ClearFlags = CameraClearFlags.Depth;

	private static Rect m_ViewPort = new Rect(0, 0, Screen.width, Screen.height);
	private static float m_PixelSize = 1f;
	private static UIScaleFactor m_ScaleFactor = UIScaleFactor.is1X;
	private static int m_RenderCallCount;

	public static UICamera instance { get { return m_Instance; } }

	public static Camera Camera { get { return m_Camera; } }

	public static Rect viewPort { get { return m_ViewPort; } }

	public static float width { get { return m_ViewPort.width; } }

	public static float height { get { return m_ViewPort.height; } }

	public static float halfWidth { get { return m_ViewPort.width * 0.5f; } }

	public static float halfHeight { get { return m_ViewPort.height * 0.5f; } }

	public static float pixelSize { get { return m_PixelSize; } }

	public static float aspect { get { return m_ViewPort.height > 0 ? m_ViewPort.width / m_ViewPort.height : 1f; } }

	public static UIScaleFactor scaleFactor { get { return m_ScaleFactor; } }

	public static int renderCallCount { get { return m_RenderCallCount; } }

	public static int GetScreenWidth()
	{
		return m_CurrentScreenWidth;
	}

	public static int GetScreenHeight()
	{
		return m_CurrentScreenHeight;
	}

	private void Awake()
	{
		m_Instance = this;
		m_CurrentScreenWidth = m_LastScreenWidth = Screen.width;
		m_CurrentScreenHeight = m_LastScreenHeight = Screen.height;
		Init(m_IsHd, m_ClearFlags);
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
			m_Camera = null;
		}
	}

	public void Init()
	{
		Init(AppConfig.IS_HD, CameraClearFlags.Depth);
	}

	/// <summary>
	/// Recomputes the metrics from the current screen size and sets the camera up over the virtual
	/// screen; listeners of UIRender.OnUpdateScreen hear of any change.
	/// </summary>
	public void Init(bool _IsHd, CameraClearFlags _ClearFlags)
	{
		m_IsHd = _IsHd;
		m_ClearFlags = _ClearFlags;
		if (m_CurrentScreenWidth <= 0 || m_CurrentScreenHeight <= 0)
		{
			m_CurrentScreenWidth = Screen.width;
			m_CurrentScreenHeight = Screen.height;
		}

		float shortSide = Mathf.Min(m_CurrentScreenWidth, m_CurrentScreenHeight);
		float pixelSize = shortSide / (_IsHd ? HD_HEIGHT : SD_HEIGHT);
		Rect viewPort = new Rect(0, 0, m_CurrentScreenWidth / pixelSize, m_CurrentScreenHeight / pixelSize);
		bool changed = pixelSize != m_PixelSize || viewPort != m_ViewPort;

		m_PixelSize = pixelSize;
		m_ViewPort = viewPort;
		m_ScaleFactor = pixelSize > 1.5f ? UIScaleFactor.is2X : (pixelSize >= 0.75f ? UIScaleFactor.is1X : UIScaleFactor.isHX);

		if (m_Camera == null)
		{
			m_Camera = GetComponent<Camera>();
			if (m_Camera == null)
			{
				m_Camera = gameObject.AddComponent<Camera>();
			}
		}
		m_Camera.orthographic = true;
		m_Camera.orthographicSize = halfHeight;
		m_Camera.clearFlags = _ClearFlags;
		m_Camera.backgroundColor = Color.black;
		m_Camera.nearClipPlane = 0.1f;
		m_Camera.farClipPlane = CAMERA_DISTANCE * 2f;
		// Looking down -z with y flipped, so points map to the screen top-down and higher z is nearer.
		transform.position = new Vector3(halfWidth, halfHeight, CAMERA_DISTANCE);
		transform.rotation = Quaternion.Euler(180f, 0f, 0f);

		if (changed)
		{
			UIRender.UpdateScreen();
		}
	}

	private void LateUpdate()
	{
		if (Screen.width != m_LastScreenWidth || Screen.height != m_LastScreenHeight)
		{
			m_CurrentScreenWidth = m_LastScreenWidth = Screen.width;
			m_CurrentScreenHeight = m_LastScreenHeight = Screen.height;
			Init(m_IsHd, m_ClearFlags);
		}
		// One render per frame in the engine stand-in.
		m_RenderCallCount++;
	}
}
