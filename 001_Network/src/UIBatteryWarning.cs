/*
 * Shows a full-screen battery warning that blinks and takes no input. A critical warning uses a
 * half-size image centred in the viewport, and a low warning fills the viewport. The node
 * registers its own render group on awake, stays alive across scene loads, and unregisters on
 * destroy.
 */
using UnityEngine;

public class UIBatteryWarning : UINode
{
	private const float ANIMATION_PERIOD = 1f;
	private const float VISIBILITY_TIME = 0.3f;
	
	public static UIBatteryWarning Instantiate( bool _Critical )
	{
		UIBatteryWarning window = Utility.CreateObject<UIBatteryWarning>( null, "battery_warning" );
		window.Create( _Critical );
		window.IgnoreEvents = true;
		return window;
	}

	private void Create( bool _Critical )
	{
		// For a critical warning the rect is the viewport halved in width and height and shifted
		// by a quarter each way, so its centre matches the viewport's centre.
		UIImage.Create( this, "battery_icon", _Critical ? new Rect( UICamera.viewPort.center.x - UICamera.viewPort.width / 4f, UICamera.viewPort.center.y - UICamera.viewPort.height / 4f, UICamera.viewPort.width / 2f, UICamera.viewPort.height / 2f ) : UICamera.viewPort, UIRender.GetStyle( _Critical ? "battery_critical" : "battery_low" ) );
	}

	private void Update()
	{
		// The icon is visible for 30% of each one-second cycle: Time.time 2.25 gives 0.25 ≤ 0.3,
		// so it is shown; 2.5 gives 0.5, so it is hidden.
		SetAlpha( Time.time % ANIMATION_PERIOD <= VISIBILITY_TIME ? 1 : 0 );
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		UIRender.RegisterGroup( this, UICamera.viewPort, UIPriority.BatteryWarning );
		DontDestroyOnLoad( this );
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup( this );
	}

	public override UIEventType SupportEvents
	{
		get { return UIEventType.Invalid; }
	}

	// ----------------------------------------------
	// PRIVATE METHODS
	// ----------------------------------------------
	
	private void CreateView()
	{
	}
}
