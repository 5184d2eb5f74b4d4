// Stand-in for the MobileAppTracker (MAT) attribution SDK: accepts and drops everything.

public static class MobileAppTracker
{
    public static void init(string advertiserId, string conversionKey) { }
    public static void didBecomeActive() { }
    public static void levelAchieved(ulong playerId, int level) { }
    public static void achievement(ulong playerId, ulong achievementId) { }
    public static void purchase(ulong accountId, Purchase purchase, double amount) { }
}
