using System;

namespace Promises
{
    // A promise with a value on success. The message forms of OnFail/OnCancel live here, not in
    // Promise, so that a parameterless `delegate { }` given to a plain Promise is not ambiguous.
    public abstract class Promise<T> : Promise
    {
        protected T m_Value;

        public Promise<T> OnSuccess(Action<T> _Callback)
        {
            When(() => { if (IsSuccess) _Callback(m_Value); });
            return this;
        }

        public Promise<T> OnFail(Action<string> _Callback)
        {
            When(() => { if (IsFailed) _Callback(Message); });
            return this;
        }

        public Promise<T> OnCancel(Action<string> _Callback)
        {
            When(() => { if (IsCancelled) _Callback(Message); });
            return this;
        }

        // Like Then(Func<Promise<U>>), with this promise's value handed to _Next.
        public Deferred<U> Then<U>(Func<T, Promise<U>> _Next)
        {
            return base.Then<U>(() => _Next(m_Value));
        }
    }
}
