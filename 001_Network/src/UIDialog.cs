/*
 * Abstract base for dialogs that expose an identifier and can be shown or hidden.
 */
using UnityEngine;

[AddComponentMenu( "UI/Dialog" )]
public abstract class UIDialog : UINode
{
	public enum BehaviourType
	{
		Nothing,
		HideIfInvisible,
		HideIfHidden
	}

	public abstract string ID { get; }

	public abstract void Hide();
	public abstract void Show();
}
