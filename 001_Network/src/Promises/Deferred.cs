namespace Promises
{
    // The side of a Promise that resolves it. Success/Fail/Cancel also serve as method groups for
    // Action and Action<string> callbacks.
    public class Deferred : Promise
    {
        public void Success()
        {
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
