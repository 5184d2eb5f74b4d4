// Stand-in for the Unity engine's AsyncOperation: progress of a level load or asset unload.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        internal AsyncOperation() { }

        internal static AsyncOperation Done() { return new AsyncOperation { m_IsDone = true, m_Progress = 1f }; }

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
    }
}
