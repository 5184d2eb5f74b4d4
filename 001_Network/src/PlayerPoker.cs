/// <summary>
/// Abstract poker seat that adds stake, dealer flag, state text and a chat view to PlayerBase; the
/// concrete seats supply the storage.
/// </summary>
public abstract class PlayerPoker : PlayerBase
{
    public abstract double Stake
    {
        get;
        set;
    }

    public abstract bool IsDealer
    {
        get;
        set;
    }

    public abstract string State
    {
        get;
        set;
    }

    public abstract GUIChatView ChatView
    {
        get;
    }

    protected PlayerPoker()
    { }
}
