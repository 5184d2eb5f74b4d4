// Stand-in for the Unity engine's MonoBehaviour: the base of game scripts; coroutines and Invoke by method name.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, value);
            IEnumerator routine = null;
            if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                routine = (IEnumerator)PlayerLoop.Call(this, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, routine, null); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, null, methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null, null); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
    }
}
