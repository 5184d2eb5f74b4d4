using System;
using System.Xml.Linq;

namespace Network
{
    // A parser of server pushes: returns the action to run on the main thread, or null when the frame is not its kind.
    public interface NetEvent
    {
        Action ParseEvent(long _Time, XContainer _Node);
    }
}
