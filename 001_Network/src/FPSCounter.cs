/*
 * Debug overlay that counts frames in Update. Once the configured interval of real time has
 * passed, it writes the average frame rate and several memory and device readouts into the
 * attached GUIText, then starts a new interval.
 */
using UnityEngine;
using System.Globalization;

[AddComponentMenu("Scripts/Debug/FPSCounter")]
public class FPSCounter : MonoBehaviour {
	private float m_lastInterval;
	private int   m_frames;
	private float m_fps;
	
	/// <summary>
	/// Seconds between refreshes; it is public so it can be set in the Inspector.
	/// </summary>
	public float m_updateInterval = 0.5F;

	void Start () {
	    m_lastInterval = Time.realtimeSinceStartup;
		m_frames = 0;
	}
	
	void Update () {
	    ++m_frames;
		
	    float now = Time.realtimeSinceStartup;

	    if (now > m_lastInterval + m_updateInterval) {
	        // Average over the interval. For example, 30 frames in 0.52 s gives 57.69.
	        // realtimeSinceStartup is used, so Time.timeScale does not affect it.
	        m_fps = m_frames / (now - m_lastInterval);
	        m_frames = 0;
	        m_lastInterval = now;
	        guiText.text = string.Format("FPS: {0}\nTotal UI atlases: {1}\nTotal UI fonts: {2}\nTotal memoty: {3}\nSupport stencil: {4}\nCharge level: {5}", 
	                                     m_fps.ToString("f2", CultureInfo.CurrentCulture), 
	                                     Utility.FormatMemSizeString(AtlasManager.Instance.TotalAtlasSize / 1024),
	                                     Utility.FormatMemSizeString(UIRender.TotalFontSize / 1024),
	                                     Utility.FormatMemSizeString(System.GC.GetTotalMemory(false) / 1024),
	                                     AppConfig.SUPPORT_STENCIL_BUFFER,
	                                     HWUtils.getChargeLevel());
	    }
    }
}
