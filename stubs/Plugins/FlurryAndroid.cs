// Stand-in for the Flurry analytics SDK (Android): accepts and drops everything.

public static class FlurryAndroid
{
    public static void init(string apiKey) { }
    public static void onStartSession() { }
    public static void onEndSession() { }
}
