/*
 * Exposes, through a static property, the clear flags of the camera on whichever object ran Awake
 * last.
 */
using UnityEngine;

public class UIClear : MonoBehaviour
{
    static UIClear instance;
    Camera m_Camera;
    void Awake()
    {
        instance = this;
        m_Camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Works only after some Awake has run; before that the instance is null and access throws.
    /// </summary>
    public static CameraClearFlags ClearFlags { get { return instance.m_Camera.clearFlags; } set { instance.m_Camera.clearFlags = value; } }
}
