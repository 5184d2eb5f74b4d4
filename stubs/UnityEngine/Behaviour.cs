// Stand-in for the Unity engine's Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;   // Awake has run (the object was active once)
        internal bool m_Active;   // OnEnable has run and OnDisable not since
        internal bool m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                PlayerLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_Active; } }
    }
}
