/*
 * Sends analytics events through CoolaDataPlugin, wrapping each event's parameters in a request
 * that also carries the bundle id, account id, device model and bundle version.
 */
using System.Collections.Generic;

public class CoolaData 
{
    public enum EventID
    {
        PURCHASE_SUCCESS = 0,
        FIRST_LOGIN = 1,
    }

    public static void TrackEventPurchaseSuccess(string _ProductId)
    {
        // The event name sent is the enum member's name, here "PURCHASE_SUCCESS", not its number.
        TrackEvent(EventID.PURCHASE_SUCCESS.ToString(),
            new Dictionary<string, object>()
            {
                {"productId", _ProductId}
            }
        );
    }

    public static void TrackFirstLogin()
    {
        TrackEvent(EventID.FIRST_LOGIN.ToString(), null);
    }

    public static void TrackEvent(string _EventName, Dictionary<string, object> _Params = null)
    {
        // Without an account instance the uid is an empty string; a null params argument becomes
        // an empty dictionary, so "params" is never null.
        var uid = Account.instance != null ? Account.instance.ID.ToString() : string.Empty;
        if (_Params == null)
            _Params = new Dictionary<string, object>();
        
        var request = new Dictionary<string, object>()
        {
            {"bandleId", HWUtils.getBundleIdentifier()},
            {"eventId", _EventName},
            {"uid", uid},
            {"optinaluid", UnityEngine.SystemInfo.deviceModel.ToString()},
            {"version", HWUtils.getBundleVersion()},
            {"params", _Params},
        };

        CoolaDataPlugin.TrackEvent(_EventName, request);
    }
}
