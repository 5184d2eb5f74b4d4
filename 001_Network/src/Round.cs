/// <summary>
/// Base class for a round. Stop sets a private flag so that later calls skip StopInternal.
/// Subclasses supply Start and StopInternal, and they may override Update.
/// </summary>
public abstract class Round
{
    private bool Finished = false;

    public virtual void Stop()
    {
        if(Finished)
            return;

        Finished = true;
        StopInternal();
    }

    public virtual void Update()
    {}

    protected abstract void StopInternal();
    public abstract void Start();
}
