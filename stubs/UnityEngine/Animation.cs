// Stand-in for the Unity engine's Animation component: a named set of clips with their states (nothing plays by itself).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // Arrays (replaced, never changed in place) so that Instantiate copies the clip list.
        private string[] m_Names = new string[0];
        private AnimationClip[] m_Clips = new AnimationClip[0];
        [NonSerialized] private Dictionary<string, AnimationState> m_States;

        public Animation() { }

        public AnimationState this[string name]
        {
            get
            {
                if (name == null) return null;
                if (m_States == null) m_States = new Dictionary<string, AnimationState>();
                AnimationState state;
                if (!m_States.TryGetValue(name, out state))
                {
                    int i = Array.LastIndexOf(m_Names, name);
                    if (i < 0) return null;
                    m_States[name] = state = new AnimationState(name, m_Clips[i]);
                }
                return state;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state == null ? null : state.clip;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null) return;
            int n = m_Names.Length;
            var names = new string[n + 1];
            var clips = new AnimationClip[n + 1];
            Array.Copy(m_Names, names, n);
            Array.Copy(m_Clips, clips, n);
            names[n] = newName;
            clips[n] = clip;
            m_Names = names;
            m_Clips = clips;
            if (m_States != null) m_States.Remove(newName);
        }

        /// <summary>
        /// This stays true after Play until Stop is called, because no state's time ever advances
        /// here. In Unity it turns false once a non-looping clip has played to its end.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (m_States != null) foreach (AnimationState s in m_States.Values) if (s.enabled) return true;
                return false;
            }
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            Stop();
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            if (m_States != null) foreach (AnimationState s in m_States.Values) { s.enabled = false; s.time = 0f; }
        }
    }
}
