// Stand-in for the Prime31 Etcetera plugin (Android): no mail app on this machine (logged); the gallery is the data folder the picture is saved in.
// Global namespace: GameManager and UIScreenshot call it without `using Prime31;`.
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath = null)
    {
        Debug.Log(string.Format("EtceteraAndroid.showEmailComposer to '{0}' subject '{1}' html {2} attachment '{3}': no mail composer", toAddress, subject, isHTML, attachmentFilePath));
    }

    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        Debug.Log(string.Format("EtceteraAndroid.saveImageToGallery '{0}' '{1}'", pathToPhoto, title));
        return System.IO.File.Exists(pathToPhoto);
    }
}
