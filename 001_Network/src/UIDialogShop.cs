/*
 * Keeps one shop dialog alive across openings: the first call builds it, and later calls
 * reconfigure and re-enable it. Closing only disables the dialog, so it stays until
 * DestroyInstance removes it. With _IsOnlyInitializing, the dialog is built and at once disabled,
 * and an existing dialog is left as it is. A purchase runs the stored action and then closes.
 */
using UnityEngine;
using System;
using Holdem.Sound;

public class UIDialogShop
{
	private static UIDialogShop m_Instance;

	private UIDialogModal m_Dialog;
	private UIItemShop m_Shop;
	private Action<Property> m_Action;

	public static void Instantiate(PlayerInfo[] _Targets, ShopClassType _PageType, Action<Property> _Action = null, bool _IsOnlyInitializing = false)
	{
		if (m_Instance != null) {
			// If the old dialog is gone, the instance is dropped and a new one is built below.
			if (m_Instance.m_Dialog.IsNULL()) {
				m_Instance = null;
			} else {
				// Already built: a pre-build leaves it as it is (it may be open for a tap made meanwhile).
				if (_IsOnlyInitializing)
					return;
				// Disabled while the action, start page and targets change, then enabled again so
				// it shows with the new values.
				m_Instance.m_Dialog.Disable();

				m_Instance.m_Action = _Action;
				m_Instance.m_Shop.StartPage = _PageType;
				m_Instance.m_Shop.Targets = _Targets;
				m_Instance.m_Dialog.Enable();
				return;
			}
		}

		UIDialogModal dialog = null;

		Action close = delegate() {
			if (dialog.IsNotNULL()) {
				dialog.Disable();
			}
		};

		m_Instance = new UIDialogShop();
		m_Instance.m_Action = _Action;

		// Height is the smaller of 580 and the camera height minus 60, e.g. a camera 600 high
		// gives 540.
		dialog = UIDialogModal.Instantiate(UIItemShop.ID + "_" + _PageType, new UISize(UICamera.width - 40f, Mathf.Min(580f, UICamera.height - 60f)), 
		                                   (Rect _DialogRect) => {
			return UIWindowFrame.Create(null, "window", _DialogRect, (UINode _Frame, Rect _FrameRect) => {

				// The handler reads m_Instance when it runs, so a reused dialog calls the action
				// set by the latest Instantiate.
				m_Instance.m_Shop = UIItemShop.Create(_Frame, "shop", _FrameRect, _Targets, _PageType, (Property _Property) => {
						m_Instance.Success(_Property);
						close();
					}, close);

				return m_Instance.m_Shop.Rect;
			}, close);
		});

		m_Instance.m_Dialog = dialog;

		if (_IsOnlyInitializing)
		{
			close();
		}
	}

	public static void DestroyInstance()
	{
		if (m_Instance != null) {
			m_Instance.Dispose();
		}
	}

	private void Success(Property _Property)
	{
		if (m_Action != null) {
			m_Action(_Property);
		}
	}

	/// <summary>
	/// Removes the dialog with true; m_Instance keeps its reference, and the next Instantiate
	/// rebuilds once it finds the dialog gone.
	/// </summary>
	private void Dispose()
	{
		if (m_Dialog.IsNotNULL()) {
			m_Dialog.Remove(true);
		}
	}
}
