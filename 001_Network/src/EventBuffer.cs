using System.Collections.Generic;

// Queue of table events (PokerNetUtils). GameClient drains it on the main thread, after each
// network action it runs, so the events are invoked in the order they arrived.
public static class EventBuffer
{
    private static Queue<GameEventArgs> m_Events = new Queue<GameEventArgs>();

    public static void Enqueue(GameEventArgs _Args)
    {
        if (_Args == null)
        {
            return;
        }

        lock (m_Events)
        {
            m_Events.Enqueue(_Args);
        }
    }

    // Invokes the queued events in order. An event is dequeued before it runs, so one that throws
    // is not run again and the rest wait for the next call.
    public static void Process()
    {
        while (true)
        {
            GameEventArgs args;

            lock (m_Events)
            {
                if (m_Events.Count == 0)
                {
                    return;
                }

                args = m_Events.Dequeue();
            }

            args.Invoke();
        }
    }
}
