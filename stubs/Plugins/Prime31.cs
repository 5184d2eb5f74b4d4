// Stand-in for the Prime31 plugin core (namespace Prime31): manager base, REST kit base, error, verb and helpers.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
    // Base of the plugin managers: one persistent GameObject per manager type, under one "prime31" root.
    public class AbstractManager : MonoBehaviour
    {
        private static GameObject s_Root;

        public static MonoBehaviour initialize(Type type)
        {
            var live = UnityEngine.Object.FindObjectOfType(type) as MonoBehaviour;
            if (live != null)
                return live;

            if (s_Root == null)
            {
                s_Root = new GameObject("prime31");
                UnityEngine.Object.DontDestroyOnLoad(s_Root);
            }
            var go = new GameObject(type.ToString());
            go.transform.parent = s_Root.transform;
            return go.AddComponent(type) as MonoBehaviour;
        }
    }

    public enum HTTPVerb
    {
        GET
    }

    // Error reported by the native plugins; code 0 = dialog closed, 2 = user cancelled.
    public class P31Error
    {
        public int code { get; private set; }
        public string message { get; private set; }

        internal P31Error(int _Code, string _Message)
        {
            code = _Code;
            message = _Message;
        }

        public override string ToString()
        {
            return string.Format("P31Error code {0}: {1}", code, message);
        }
    }

    // REST client base; no service answers here, so every request calls back with an error.
    public class P31RestKit
    {
        internal const string NOT_AVAILABLE = "not available";

        public void post(string path, System.Collections.Generic.Dictionary<string, object> parameters, Action<string, object> completionHandler)
        {
            Debug.Log("P31RestKit.post " + path + ": " + NOT_AVAILABLE);
            if (completionHandler != null)
                completionHandler(NOT_AVAILABLE, null);
        }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj is IDictionary || obj is IList ? MiniJSON.Serialize(obj) : (obj == null ? "null" : obj.ToString()));
        }
    }

    public static class JsonExtensions
    {
        public static string toJson(this IList obj)
        {
            return MiniJSON.Serialize(obj);
        }
    }
}
