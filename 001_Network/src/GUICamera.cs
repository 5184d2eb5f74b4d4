/*
 * Base camera component for the GUI. It exposes start and finish view-change events, which
 * subclasses raise through the protected On methods, and it caches its Camera component.
 */
using UnityEngine;
using System;

public class GUICamera : MonoBehaviour
{
    #region Members

    private Camera m_Camera;

    #endregion

    #region Public

    public event Action<Enum> StartChangeView;
    public event Action<Enum> FinishChangeView;

    /// <summary>
    /// Returns false in this base class; subclasses can override it.
    /// </summary>
    public virtual bool IsStartedMove
    { get { return false; } }

    public Camera Camera
    {
        get
        {
            // The lazy lookup covers any read that happens before Awake has cached the component.
            if(m_Camera == null)
                m_Camera = GetComponent<Camera>();
            return m_Camera;
        }
    }

    #endregion

    #region Protected

    protected virtual void Awake()
    {
        m_Camera = GetComponent<Camera>();
    }

    protected virtual void OnStartChangeView(Enum _Obj)
    {
        // The null check avoids a null reference when no handler is subscribed.
        if(StartChangeView != null)
            StartChangeView(_Obj);
    }

    protected virtual void OnFinishChangeView(Enum _Obj)
    {
        if(FinishChangeView != null)
            FinishChangeView(_Obj);
    }

    #endregion
}
