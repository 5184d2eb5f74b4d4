using UnityEngine;

/// <summary>
/// Base class for all chip animators.
/// </summary>
public class ChipAnimatorBase : MonoBehaviour
{
	/// <summary>
	/// Label colors are markup color names, not RGB values.
	/// </summary>
	public const string	OWN_CHIPS_LABEL_COLOR	= "white";
	public const string	OPP_CHIPS_LABEL_COLOR	= "black";

	public static float GetBaseY()
	{
		return 6.56f;
	}
}
