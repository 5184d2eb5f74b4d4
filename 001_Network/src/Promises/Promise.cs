using System;
using System.Collections.Generic;

namespace Promises
{
    // A result that comes later: it resolves once, as success, failure or cancel (the last two
    // with an optional message). Callbacks run in the order they were added, at resolution, or at
    // once when added after it. A callback that throws is logged and the others still run.
    public abstract class Promise
    {
        protected enum State { Pending, Succeeded, Failed, Cancelled }

        private State m_State = State.Pending;
        private string m_Message;
        private List<Action> m_Callbacks = new List<Action>();

        public bool IsResolved { get { return m_State != State.Pending; } }
        public bool IsSuccess { get { return m_State == State.Succeeded; } }
        public bool IsFailed { get { return m_State == State.Failed; } }
        protected bool IsCancelled { get { return m_State == State.Cancelled; } }

        // The failure or cancel message (null when none was given).
        protected string Message { get { return m_Message; } }

        public Promise OnSuccess(Action _Callback)
        {
            return When(() => { if (IsSuccess) _Callback(); });
        }

        public Promise OnFail(Action _Callback)
        {
            return When(() => { if (IsFailed) _Callback(); });
        }

        public Promise OnCancel(Action _Callback)
        {
            return When(() => { if (IsCancelled) _Callback(); });
        }

        public Promise OnResolved(Action _Callback)
        {
            return When(_Callback);
        }

        // On success runs _Next and follows the promise it returns; a failure or cancel, here or
        // there, passes to the returned deferred with its message.
        public Deferred<U> Then<U>(Func<Promise<U>> _Next)
        {
            Deferred<U> result = new Deferred<U>();

            When(() =>
            {
                if (IsSuccess)
                {
                    Promise<U> next;

                    try
                    {
                        next = _Next();
                    }
                    catch (Exception e)
                    {
                        Print.LogException(e);
                        result.Fail(e.Message);
                        return;
                    }

                    if (next == null)
                    {
                        result.Fail("Then: no promise to follow");
                        return;
                    }

                    next.OnSuccess((U _Value) => result.Success(_Value));
                    next.OnFail((string _Message) => result.Fail(_Message));
                    next.OnCancel((string _Message) => result.Cancel(_Message));
                }
                else if (IsFailed)
                {
                    result.Fail(m_Message);
                }
                else
                {
                    result.Cancel(m_Message);
                }
            });

            return result;
        }

        protected Promise When(Action _Callback)
        {
            if (_Callback == null)
            {
                return this;
            }

            if (IsResolved)
            {
                Run(_Callback);
            }
            else
            {
                m_Callbacks.Add(_Callback);
            }

            return this;
        }

        // Only the first resolution counts; later ones are ignored.
        protected void Resolve(State _State, string _Message)
        {
            if (IsResolved)
            {
                return;
            }

            m_State = _State;
            m_Message = _Message;

            List<Action> callbacks = m_Callbacks;
            m_Callbacks = new List<Action>();

            foreach (Action callback in callbacks)
            {
                Run(callback);
            }
        }

        private static void Run(Action _Callback)
        {
            try
            {
                _Callback();
            }
            catch (Exception e)
            {
                Print.LogException(e);
            }
        }
    }
}
