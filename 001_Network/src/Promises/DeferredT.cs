/*
 * Resolves a Promise<T>. Only Success with a value also stores that value, and the stored value is
 * what OnSuccess(Action<T>) callbacks receive.
 */
namespace Promises
{
    // The side of a Promise<T> that resolves it; Success() without a value gives default(T).
    public class Deferred<T> : Promise<T>
    {
        public void Success()
        {
            Success(default(T));
        }

        public void Success(T _Value)
        {
            // This is checked before m_Value is written. Resolve would ignore a second call
            // anyway, but without the check a late Success would still replace a value already
            // handed out.
            if (IsResolved)
            {
                return;
            }

            m_Value = _Value;
            Resolve(State.Succeeded, null);
        }

        public void Fail()
        {
            Resolve(State.Failed, null);
        }

        public void Fail(string _Message)
        {
            Resolve(State.Failed, _Message);
        }

        public void Cancel()
        {
            Resolve(State.Cancelled, null);
        }

        public void Cancel(string _Message)
        {
            Resolve(State.Cancelled, _Message);
        }
    }
}
