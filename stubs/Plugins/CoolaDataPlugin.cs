// Stand-in for the CoolaData analytics plugin: accepts and drops everything.
using System.Collections.Generic;

public static class CoolaDataPlugin
{
    public static void Setup(string appKey, bool debug) { }
    public static void SetUserId(string userId) { }
    public static void TrackEvent(string eventName, Dictionary<string, object> parameters) { }
}
