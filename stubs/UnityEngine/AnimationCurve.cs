// Stand-in for the Unity engine's AnimationCurve: keys sorted by time, evaluated as Hermite splines from the key tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) foreach (Keyframe k in keys) AddKey(k);
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys.Clear(); if (value != null) foreach (Keyframe k in value) AddKey(k); }
        }

        public int length { get { return m_Keys.Count; } }

        public Keyframe this[int index] { get { return m_Keys[index]; } }

        // Index of the new key, or -1 when a key already has that time (as in Unity).
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }

        // Both tangents become the mean slope to the neighbouring keys (weight is not modelled).
        public void SmoothTangents(int index, float weight)
        {
            if (index < 0 || index >= m_Keys.Count || m_Keys.Count < 2) return;
            float slope = 0f;
            int n = 0;
            if (index > 0) { slope += Slope(m_Keys[index - 1], m_Keys[index]); n++; }
            if (index < m_Keys.Count - 1) { slope += Slope(m_Keys[index], m_Keys[index + 1]); n++; }
            Keyframe k = m_Keys[index];
            k.inTangent = k.outTangent = slope / n;
            m_Keys[index] = k;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dt = b.time - a.time;
            return dt == 0f ? 0f : (b.value - a.value) / dt;
        }

        // Clamped outside the key range.
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[m_Keys.Count - 1].time) return m_Keys[m_Keys.Count - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * m1;
        }
    }
}
