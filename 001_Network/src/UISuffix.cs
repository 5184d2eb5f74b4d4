/*
 * Bit flags for UI suffixes that combine within one byte; None is 0.
 */
using System;

[Flags]
public enum UISuffix : byte
{
	None,
	HD			= 1 << 0,
	Retina		= 1 << 1,
	VIP			= 1 << 2,
	SD			= 1 << 3,
};
