// Stand-in for the Prime31 Facebook plugin (Android): the sign-in service refuses, every call fails at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FacebookAndroid
    {
        private const int NOT_AVAILABLE_CODE = 1;

        private static P31Error NotAvailable()
        {
            return new P31Error(NOT_AVAILABLE_CODE, "Facebook is not available");
        }

        public static void init(bool printDeviceHashId)
        {
        }

        public static void logout()
        {
        }

        public static string getAccessToken()
        {
            return string.Empty;
        }

        public static bool isSessionValid()
        {
            return false;
        }

        public static void loginWithReadPermissions(string[] permissions)
        {
            // Fails synchronously, so loginFailedEvent handlers run before this returns. The real
            // plugin opens the sign-in flow and reports later.
            FacebookManager.RaiseLoginFailed(NotAvailable());
        }

        public static void reauthorizeWithReadPermissions(string[] permissions)
        {
            FacebookManager.RaiseReauthorizationFailed(NotAvailable());
        }

        public static List<object> getSessionPermissions()
        {
            return new List<object>();
        }

        public static void showDialog(string dialogType, Dictionary<string, string> options)
        {
            FacebookManager.RaiseDialogFailed(NotAvailable());
        }
    }

    public class Facebook : P31RestKit
    {
        private static readonly Facebook s_Instance = new Facebook();

        public static Facebook instance { get { return s_Instance; } }

        public void checkSessionValidityOnServer(Action<bool> completionHandler)
        {
            if (completionHandler != null)
                completionHandler(false);
        }

        public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            Debug.Log("Facebook.graphRequest " + path + ": " + NOT_AVAILABLE);
            if (completionHandler != null)
                completionHandler(NOT_AVAILABLE, null);
        }
    }

    public class FacebookManager
    {
        private static readonly FacebookManager s_Instance = new FacebookManager();

        public static FacebookManager instance { get { return s_Instance; } }

        public static event Action<string> sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action<string> dialogCompletedWithUrlEvent;
        public static event Action<P31Error> dialogFailedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<P31Error> reauthorizationFailedEvent;

        public void sessionOpened(string accessToken)
        {
            if (sessionOpenedEvent != null)
                sessionOpenedEvent(accessToken);
        }

        internal static void RaiseLoginFailed(P31Error _Error)
        {
            if (loginFailedEvent != null)
                loginFailedEvent(_Error);
        }

        internal static void RaiseDialogFailed(P31Error _Error)
        {
            if (dialogFailedEvent != null)
                dialogFailedEvent(_Error);
        }

        internal static void RaiseReauthorizationFailed(P31Error _Error)
        {
            if (reauthorizationFailedEvent != null)
                reauthorizationFailedEvent(_Error);
        }
    }
}
