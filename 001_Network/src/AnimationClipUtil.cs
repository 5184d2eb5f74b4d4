/*
 * Builds a Unity AnimationClip that moves and turns the object it plays on, following a list of
 * timed matrices. GetMoveClip reads the position and rotation from each matrix and splits them
 * into seven time/value arrays, one per component. It turns each array into a curve with
 * SmoothCurve and binds the curves to the Transform's local position and rotation. LerpCurve
 * builds a separate two-key curve that runs in a straight line from a start value to an end value.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationClipUtil
{
    /// <summary>
    /// Each key is a time in seconds and each value is a matrix. Keys at the same time are dropped
    /// by AnimationCurve.AddKey, which refuses a key at a time that is already used. When _FlatY is
    /// set, the first and last Y keys get zero tangents, so the height eases in and out at the
    /// ends.
    /// </summary>
    public static AnimationClip GetMoveClip(KeyValuePair<float, Matrix4x4>[] _Points, bool _FlatY = false)
    {
        AnimationClip clip = new AnimationClip();

        KeyValuePair<float, float>[] tx = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] ty = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] tz = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rx = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] ry = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rz = new KeyValuePair<float, float>[_Points.Length];
        KeyValuePair<float, float>[] rw = new KeyValuePair<float, float>[_Points.Length];

        for (int i = 0; i < _Points.Length; ++i)
        {
            Vector3 pos = _Points[i].Value.GetPosition();
            Quaternion rot = _Points[i].Value.GetRotation();

            tx[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.x);
            ty[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.y);
            tz[i] = new KeyValuePair<float, float>(_Points[i].Key, pos.z);
            rx[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.x);
            ry[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.y);
            rz[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.z);
            rw[i] = new KeyValuePair<float, float>(_Points[i].Key, rot.w);
        }

        // Make curves smooth
        AnimationCurve curveTX = SmoothCurve(tx, false, false);
        AnimationCurve curveTY = SmoothCurve(ty, false, _FlatY);
        AnimationCurve curveTZ = SmoothCurve(tz, false, false);
        // Every rotation component gets zero tangents on all keys, so the rotation slows to a stop
        // at each key. Position curves instead get smoothed tangents through their inner keys.
        AnimationCurve curveRX = SmoothCurve(rx, true,  false);
        AnimationCurve curveRY = SmoothCurve(ry, true,  false);
        AnimationCurve curveRZ = SmoothCurve(rz, true,  false);
        AnimationCurve curveRW = SmoothCurve(rw, true,  false);

        clip.SetCurve("", typeof(Transform), "m_LocalPosition.x", curveTX);
        clip.SetCurve("", typeof(Transform), "m_LocalPosition.y", curveTY);
        clip.SetCurve("", typeof(Transform), "m_LocalPosition.z", curveTZ);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.x", curveRX);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.y", curveRY);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.z", curveRZ);
        clip.SetCurve("", typeof(Transform), "m_LocalRotation.w", curveRW);

        // q and -q are the same rotation, but they interpolate the long way round. This call flips
        // the signs of the keys so that each step between keys takes the short path.
        clip.EnsureQuaternionContinuity();

        return clip;
    }

    /// <summary>
    /// Works in one of three modes. With _FlatAll, every key has zero tangents and nothing is
    /// smoothed. With _FlatEdges, only the first and last keys are flat and the inner keys are
    /// smoothed. With neither flag, every key is smoothed.
    /// </summary>
    private static AnimationCurve SmoothCurve(KeyValuePair<float, float>[] _TimeValuePairs,
                                              bool _FlatAll = false, bool _FlatEdges = false)
    {
        AnimationCurve curve = new AnimationCurve();

        for (int i = 0; i < _TimeValuePairs.Length; i++)
        {
            bool flat = _FlatAll || (_FlatEdges
                        && (i == 0 || i == (_TimeValuePairs.Length - 1)));
            Keyframe keyFrame = flat
                                ? new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value, 0, 0)
                                : new Keyframe(_TimeValuePairs[i].Key, _TimeValuePairs[i].Value);

            if (!flat)
            {
                keyFrame.tangentMode = 1;
            }

            curve.AddKey(keyFrame);
        }

        if (!_FlatAll)
        {
            for (int i = 0; i < curve.length; i++)
            {
                // This check must skip the same edge keys that were made flat above. Otherwise
                // SmoothTangents would overwrite their zero tangents.
                if (!_FlatEdges || (i != 0 && i != _TimeValuePairs.Length - 1))
                {
                    // A weight of 0 recomputes the key's in and out tangents from its neighbouring
                    // keys.
                    curve.SmoothTangents(i, 0);
                }
            }
        }

        return curve;
    }

    private static AnimationCurve LerpCurve(float _Src, float _Dst, float _Length, bool _Flat = false)
    {
        // Both keys share the slope (dst - src) / length, so the curve is a straight line. For
        // example, going from 2 to 8 over 3 seconds gives a tangent of 2. A zero length uses a
        // tangent of 0, which avoids dividing by zero.
        float tangent = Mathf.Approximately(0, _Length) ? 0.0f : (_Dst - _Src) / _Length;
        // _Flat forces zero tangents, which turns the straight line into an ease-in/ease-out
        // between the two values.
        tangent = _Flat ? 0.0f : tangent;

        Keyframe startKeyFrame = new Keyframe(0, _Src, tangent, tangent);
        Keyframe endKeyFrame = new Keyframe(_Length, _Dst, tangent, tangent);

        return new AnimationCurve(startKeyFrame, endKeyFrame);
    }
}
