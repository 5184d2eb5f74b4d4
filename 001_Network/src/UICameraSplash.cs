/*
 * Stores a new screen width and height in the shared camera fields, then re-initialises the camera
 * instance with a solid-color clear.
 */
#region usings
using UnityEngine;
#endregion

#region UICameraSplash
public class UICameraSplash : UICamera
{
    public static void Resize(int _Width, int _Height, bool _isHd)
    {
        m_CurrentScreenHeight   = _Height;
        m_CurrentScreenWidth    = _Width;

        instance.Init(_isHd, CameraClearFlags.SolidColor);
    }
} 
#endregion
