/*
 * Keeps one full-screen blocking layer above the UI that marks input as used and resets hot
 * control and focus. A touch release or DestroyInstance removes it, and the stored callback then
 * runs. Calling Instantiate while the layer exists only replaces the callback.
 */
using System;
using UnityEngine;

[AddComponentMenu( "UI/Windows/BlankDialog" )]
public class UIDialogBlank : UINode {
    /// <summary>
    /// The single shared layer, which Instantiate reuses while it still exists.
    /// </summary>
    private static UIDialogBlank m_Instance;
    private Action m_Callback;

    // ----------------------------------------------
    // PUBLIC STATIC METHODS
    // ----------------------------------------------

    public static void Instantiate( Action _Callback )
    {
        if( m_Instance.IsNULL() )
        {
            m_Instance = Utility.CreateObject<UIDialogBlank>( null, "BlankDialog" );
        }
        // Only the latest callback is kept; an earlier one is dropped without running.
        m_Instance.m_Callback = _Callback;
    }

    public static void DestroyInstance()
    {
        if( m_Instance.IsNotNULL() )
        {
            m_Instance.Remove( -1f );
        }
    }

    // ----------------------------------------------
    // PUBLIC METHODS
    // ----------------------------------------------

    protected override void DoAwake()
    {
        base.DoAwake();
        UIRender.RegisterGroup( this, UICamera.viewPort, UIPriority.Processing );
        DontDestroyOnLoad( this );
        ResetHotControlAndFocusControl();
        // Create background containing a full screen texture.
        UIBlackScreen.Create( this, "background", UICamera.viewPort );
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup( this );
        // Hot control is cleared and the group unregistered before the callback runs, so the
        // callback sees the layer already gone from rendering.
        UIRender.HotControl = 0;
        
        if( m_Callback != null )
            m_Callback();
    }

    // ----------------------------------------------
    // PUBLIC OVERRIDE METHODS
    // ----------------------------------------------

    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll | UIEventType.TouchUp; }
    }

    public override void OnProcessEvent( UIEvent _Event )
    {
        base.OnProcessEvent( _Event );
        // A touch release removes the layer, and the event is still marked used below, so the
        // release does not also act on controls underneath.
        if( _Event.Type == UIEventType.TouchUp )
        {
            Remove( -1 );
        }
        // Every input type this layer supports is marked used, so it blocks all of them while
        // shown.
        if( _Event.Type == UIEventType.Input || _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe || _Event.Type == UIEventType.Scroll || _Event.Type == UIEventType.TouchUp )
            UseEvent( _Event );
    }
}
