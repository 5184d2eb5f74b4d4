/*
 * Contract for a chip row: next free position, appending chips and removing them.
 */
using UnityEngine;

public interface IChipTray {
    Vector3 GetNextPos();
    void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation, bool _Refresh);
    void RemoveChip(PlayerBase _Player, ChipType _Type);
}
