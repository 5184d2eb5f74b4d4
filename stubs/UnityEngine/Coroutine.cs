// Stand-in for the Unity engine's Coroutine: the handle of a running coroutine (yield it to wait for its end).
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_Method;
        internal object m_Wait;          // what it yielded last
        internal int m_YieldFrame;       // PlayerLoop frame of that yield
        internal float m_ResumeAt;       // for WaitForSeconds
        internal bool m_Done;            // finished or stopped
        internal bool m_Finished;        // ran to its end
        internal Coroutine m_Waiter;     // a coroutine that yielded this one

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Method = method;
        }
    }
}
