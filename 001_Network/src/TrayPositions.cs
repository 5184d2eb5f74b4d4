/*
 * Component that only holds serialized arrays of positions and rotations, with no logic of its
 * own.
 */
using UnityEngine;

public class TrayPositions : MonoBehaviour
{
    [SerializeField]
    public Vector3[] pos;
    [SerializeField]
    public Quaternion[] rot;
}
