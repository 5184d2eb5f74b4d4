using System;

[Flags]
public enum UIEventType : ushort
{
	/// <summary>
	/// Used is 0, so an event with no flag set reads as Used.
	/// </summary>
	Used			= 0,
	TouchDown		= 1 << 0, // 1
	TouchUp			= 1 << 1, // 2
	TouchMove		= 1 << 2, // 4
	Input			= 1 << 3, // 8
	TwoFingerTap	= 1 << 4, // 16
	TwoFingerSwipe	= 1 << 5, // 32
	Scroll			= 1 << 6, // 64
	Check			= 1 << 7, // 128
	TouchOutside	= 1 << 8, // touches outside the masking parents
	TouchPressed	= 1 << 9, // touches outside the masking parents while the node is the hot control
	MouseEvent		= TouchDown|TouchUp|TouchMove,
	CheckEvents		= TouchDown|Check,
	Keyboard		= Input,
	ModalClick		= TouchDown|Input,
	/// <summary>
	/// All excludes Check; Invalid sets every bit, Check included.
	/// </summary>
	All				= TouchDown|TouchUp|TouchMove|Input|TwoFingerTap|TwoFingerSwipe|Scroll,
	Invalid			= 0xffff,
};
