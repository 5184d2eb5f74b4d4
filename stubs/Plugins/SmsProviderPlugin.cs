// Stand-in for the SMS composer plugin: this machine has no SMS composer.
using UnityEngine;

public static class SmsProviderPlugin
{
    public static bool IsSMSComposerAvailable()
    {
        return false;
    }

    public static void ShowSMSComposer(string body)
    {
        Debug.Log("SmsProviderPlugin.ShowSMSComposer: no SMS composer: " + body);
    }
}
