/*
 * Support request categories: Finance, Technical, Profile and Complain, numbered 0 to 3.
 */
using UnityEngine;

public enum SupportType
{
	Finance,
	Technical,
	Profile,
	Complain
}
