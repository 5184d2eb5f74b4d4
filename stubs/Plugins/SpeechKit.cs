// Stand-in for the SpeechKit speech-recognition plugin: no recogniser here, permission is refused (on the next frame, as the native answer would be).
using System;
using UnityEngine;

public static class SpeechKit
{
    public class SupportLanguage
    {
        public string Code { get; private set; }

        public SupportLanguage(string _Code)
        {
            Code = _Code;
        }
    }

    public static readonly SupportLanguage[] SUPPORT_LANGUAGES = { new SupportLanguage("en_US") };

    public static event Action BeginRecording;
    public static event Action FinishRecording;
    public static event Action<string> SuccessRecognize;
    public static event Action<string> FailedRecognize;
    public static event Action<bool> PermissionResponse;

    public static void requestPermission()
    {
        new GameObject("SpeechKit").AddComponent<Responder>();
    }

    private class Responder : MonoBehaviour
    {
        private void Update()
        {
            Destroy(gameObject);
            if (PermissionResponse != null)
                PermissionResponse(false);
        }
    }
}
