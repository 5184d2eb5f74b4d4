/*
 * Contract giving the world position and rotation that chips start from.
 */
using UnityEngine;

public interface IChipFrom
{
    Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);
    Quaternion GetInputRot();
}
