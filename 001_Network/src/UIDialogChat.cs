/*
 * Keeps one chat dialog per table session, stored in a static map keyed by table ID. Instantiate
 * returns the existing dialog or creates, registers and shows a new one, and it can leave the
 * dialog hidden so it is only initialised. Enabling adds the dialog to DialogManager and shows it.
 * Disabling removes it from DialogManager, deactivates its object and raises ChatClosed. The
 * dialog also disables itself when the multiview slot moves to a different table.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[AddComponentMenu( "UI/Dialogs/Chat" )]
public class UIDialogChat : UIDialog
{
	private Table m_Table;
	/// <summary>
	/// Entries are removed when their node's OnRemove fires. An entry whose dialog already reads as
	/// null is also dropped during lookup, before a new dialog is made.
	/// </summary>
	private static Dictionary<ulong, UIDialogChat> m_Instances = new Dictionary<ulong, UIDialogChat>();
	
	UIChat m_Chat;

	public event Action ChatClosed;
	public event Action ChatOpened;

	public static UIDialogChat Instantiate( Table _Table, bool _IsOnlyInitializing = false )
	{
		var tableID = _Table.Session.Table.ID;
		UIDialogChat dialog = null;
		// Example: a second call for the same table with _IsOnlyInitializing true returns the
		// existing dialog without enabling it.
		if( m_Instances.TryGetValue( tableID, out dialog ) )
		{
			if( dialog.IsNULL() )
			{
				m_Instances.Remove( tableID );
			}
			else
			{
				if( !_IsOnlyInitializing )
					dialog.Enable();
				return dialog;
			}
		}
		var instance = UINodeObserver.Create<UIDialogChat>( _Table, "Chat" );
		// The handler captures tableID, so the map removes this entry when the node is removed.
		instance.OnRemove += ( _Node ) => m_Instances.Remove( tableID );
		instance.Create( GeneralRect, _Table );
		if( _IsOnlyInitializing )
			instance.Disable();
		else
			instance.Enable();
		// Dictionary.Add throws on a duplicate key; the lookup above leaves no live entry for this
		// table.
		m_Instances.Add( tableID, instance );
		return instance;
	}

	public void Create( Rect _Rect, Table _Table )
	{
		base.Create( _Rect );
		m_Table = _Table;
		// The chat content's close callback disables this dialog rather than removing it, so the
		// map entry and chat state remain. The last argument is true only for HD Blackjack.
		m_Chat = UIChat.Create( this, "chat_content", RectInLCS, _Table, 0f, null, null, () => Disable(), AppConfig.GAME_ID == GameID.BLACKJACK && AppConfig.IS_HD );
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
		}
	}
	
	public override void OnProcessEvent( UIEvent _Event )
	{
		base.OnProcessEvent( _Event );
		if( _Event.Type == UIEventType.Input || _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe || _Event.Type == UIEventType.Scroll )
			UseEvent( _Event );		
	}
	
	protected override void DoAwake()
	{
		base.DoAwake();
		UIRender.RegisterGroup( this, UICamera.viewPort, UIPriority.Chat );
		MultiviewManager.instance.OnMultiviewChanged += OnMultiviewChanged;
	}
	
	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup( this );
		if( MultiviewManager.instance.IsNotNULL() )
		{
			MultiviewManager.instance.OnMultiviewChanged -= OnMultiviewChanged;
		}
	}

	private static Rect GeneralRect
	{
		get
		{
			switch( AppConfig.GAME_ID )
			{
				case GameID.ROULETTE:
				case GameID.BLACKJACK:
					return UICamera.viewPort;
			}
			return UICamera.viewPort;
		}
	}
	
	// ----------------------------------------------
	// PUBLIC OVERRIDE METHODS
	// ----------------------------------------------

	public override string ID
	{
		get { return "Chat"; }
	}

	public override void Hide()
	{
		// The object is deactivated after a 0.2 s delay, but ChatClosed fires at once.
		StartCoroutine( Hide( 0.2f ) );
		if( ChatClosed != null )
			ChatClosed();
	}

	public override void Show()
	{
		if( this.IsNotNULL() )
		{
			this.gameObject.SetActive( true );
		}
		if( m_Chat.IsNotNULL() )
		{
			m_Chat.BeginChating();
		}
		if( ChatOpened != null )
			ChatOpened();
	}
	
	// ----------------------------------------------
	// PRIVATE METHODS
	// ----------------------------------------------

	private void Enable()
	{
		if( this.IsNULL() )
		{
			Print.LogError( "Can't enable, this is null" );
			return;
		}
		DialogManager.instance.Add( this );
		Show();
	}
	
	private void Disable()
	{
		if( this.IsNULL() )
		{
			Print.LogError( "Can't disable, this is null" );
			return;
		}
		if( DialogManager.instance != null )
			DialogManager.instance.Remove( this );
		this.gameObject.SetActive( false );
		if( ChatClosed != null )
			ChatClosed();
	}

	private IEnumerator Hide( float _delay )
	{
		yield return new WaitForSeconds( _delay );
		if( this.IsNotNULL() )
		{
			this.gameObject.SetActive( false );
		}
	}

	private void OnMultiviewChanged( MultiviewSlot _Slot )
	{
		// The dialog is disabled only when its table has a slot and that slot differs from the
		// newly selected one.
		if( m_Table.IsNotNULL() && m_Table.Slot != _Slot )
		{
			Disable();
		}
	}
}
