/*
 * Support question layouts: Frequently, WithDescription, SendbuttonOnly and Empty, numbered 0 to
 * 3.
 */
using UnityEngine;

public enum SupportQuestionType
{
	Frequently,
	WithDescription,
	SendbuttonOnly,
	Empty
}
