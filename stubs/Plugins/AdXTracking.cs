// Stand-in for the AdX attribution tracking SDK: accepts and drops everything.

public static class AdXTracking
{
    public static void ReportAppOpen(string clientId, string appId, string deviceId) { }
    public static void ReportReferral(string domain, string requestParams) { }
    public static void SendAdXEvent(string eventName) { }
    public static void SendAdXSaleEvent(string price, string currency) { }
}
