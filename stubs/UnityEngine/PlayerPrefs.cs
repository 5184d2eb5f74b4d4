// Stand-in for the Unity engine's PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static readonly object s_Lock = new object();
        private static Store s_Store;
        private static string s_Path;
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        // (Re)loads when the data folder changed since the last access.
        private static Store Current()
        {
            // Unity keeps player prefs in a store specific to each platform, not in a
            // PlayerPrefs.json file under Application.persistentDataPath, so this file is only
            // where this stub keeps them.
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (s_Store == null || path != s_Path)
            {
                s_Path = path;
                s_Store = null;
                try
                {
                    if (File.Exists(path)) s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("PlayerPrefs: cannot read " + path + ": " + e.Message);
                }
                s_Store = s_Store ?? new Store();
            }
            return s_Store;
        }

        private static void Write()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
                string tmp = s_Path + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(s_Store, s_Json));
                File.Move(tmp, s_Path, true);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PlayerPrefs: cannot write " + s_Path + ": " + e.Message);
            }
        }

        // Every change is written at once, so nothing is lost when the process ends without Save.
        private static void Set<T>(Func<Store, Dictionary<string, T>> _Map, string key, T value)
        {
            // Unity allows PlayerPrefs calls only from the main thread, while this stub takes a
            // lock and accepts calls from any thread.
            lock (s_Lock)
            {
                Store s = Current();
                s.Ints.Remove(key); s.Floats.Remove(key); s.Strings.Remove(key);
                _Map(s)[key] = value;
                // Unity holds changes in memory and writes them on Save or when the application
                // quits, while this stub rewrites the whole file after every change.
                Write();
            }
        }

        private static T Get<T>(Func<Store, Dictionary<string, T>> _Map, string key, T defaultValue)
        {
            lock (s_Lock)
            {
                T value;
                return _Map(Current()).TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetInt(string key, int value) { Set(s => s.Ints, key, value); }
        public static void SetFloat(string key, float value) { Set(s => s.Floats, key, value); }
        public static void SetString(string key, string value) { Set(s => s.Strings, key, value ?? string.Empty); }
        public static int GetInt(string key) { return Get(s => s.Ints, key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(s => s.Ints, key, defaultValue); }
        public static float GetFloat(string key) { return Get(s => s.Floats, key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(s => s.Floats, key, defaultValue); }
        public static string GetString(string key) { return Get(s => s.Strings, key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(s => s.Strings, key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store s = Current();
                return s.Ints.ContainsKey(key) || s.Floats.ContainsKey(key) || s.Strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Store s = Current();
                if (s.Ints.Remove(key) | s.Floats.Remove(key) | s.Strings.Remove(key)) Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                Current();
                s_Store = new Store();
                Write();
            }
        }

        public static void Save()
        {
            lock (s_Lock)
            {
                Current();
                Write();
            }
        }
    }
}
