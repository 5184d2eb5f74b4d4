// Stand-in for the Unity engine's AnimationClip: keeps the curves set on it; its length is the last key time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private class Binding
        {
            public string Path;
            public Type Type;
            public string Property;
            public AnimationCurve Curve;
        }

        private readonly List<Binding> m_Curves = new List<Binding>();

        public AnimationClip() { }

        public float length
        {
            get
            {
                float result = 0f;
                foreach (Binding b in m_Curves)
                    if (b.Curve.length > 0) result = Math.Max(result, b.Curve[b.Curve.length - 1].time);
                return result;
            }
        }

        // A null curve removes the binding, as in Unity.
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(b => b.Path == (relativePath ?? string.Empty) && b.Type == type && b.Property == propertyName);
            if (curve != null)
                m_Curves.Add(new Binding { Path = relativePath ?? string.Empty, Type = type, Property = propertyName, Curve = curve });
        }

        public void EnsureQuaternionContinuity() { }

        // Used by GameObject.SampleAnimation: applies the Transform curves (m_LocalPosition/m_LocalRotation/
        // m_LocalScale .x/.y/.z/.w) at the given time to the object or its children at the bound paths.
        internal void Sample(GameObject _Root, float _Time)
        {
            if (_Root == null) return;
            foreach (Binding b in m_Curves)
            {
                if (b.Type != typeof(Transform)) continue;
                Transform t = b.Path.Length == 0 ? _Root.transform : _Root.transform.Find(b.Path);
                if (t == null) continue;
                int dot = b.Property.LastIndexOf('.');
                if (dot < 0) continue;
                string prop = b.Property.Substring(0, dot);
                int axis = "xyzw".IndexOf(b.Property[dot + 1]);
                float v = b.Curve.Evaluate(_Time);
                if (prop == "m_LocalPosition" && axis < 3)
                {
                    Vector3 p = t.localPosition; p[axis] = v; t.localPosition = p;
                }
                else if (prop == "m_LocalScale" && axis < 3)
                {
                    Vector3 s = t.localScale; s[axis] = v; t.localScale = s;
                }
                else if (prop == "m_LocalRotation" && axis >= 0)
                {
                    Quaternion q = t.localRotation; q[axis] = v; t.localRotation = q;
                }
            }
        }
    }
}
