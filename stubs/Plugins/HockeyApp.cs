// Stand-in for the HockeyApp crash-reporting SDK: accepts and drops everything.

public static class HockeyApp
{
    public static void init(string appId) { }
}
