// Stand-in for the Unity engine's Resources: loads assets from the Resources folder beside the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".html", ".htm", ".csv" };
        private static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };

        private static string RootFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // TextAsset for text/bytes files, Texture2D for images, a filled instance for a ScriptableObject type
        // (from <path>.json); null for a missing file or a prefab (GameObject).
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string basePath = Path.Combine(RootFolder, path.Replace('\\', '/').TrimStart('/'));
            string name = Path.GetFileName(path);

            if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                string json = basePath + ".json";
                if (!File.Exists(json)) return null;
                try
                {
                    var asset = (ScriptableObject)Activator.CreateInstance(type, true);
                    asset.name = name;
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(json), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                        Fill(asset, type, doc.RootElement);
                    return asset;
                }
                catch (Exception e)
                {
                    Debug.LogError("Resources.Load(" + path + ", " + type.Name + "): " + e.Message);
                    return null;
                }
            }

            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_TextExtensions)
                    if (File.Exists(basePath + ext))
                        return new TextAsset(File.ReadAllBytes(basePath + ext), name);
            }
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                foreach (string ext in s_ImageExtensions)
                {
                    if (!File.Exists(basePath + ext)) continue;
                    var tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    if (!tex.LoadImage(File.ReadAllBytes(basePath + ext))) return null;
                    tex.name = name;
                    return tex;
                }
            }
            return null;
        }

        /// <summary>
        /// Here the operation is finished at once and nothing is freed, whereas Unity unloads the
        /// assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        /// <summary>
        /// The body is empty here, while Unity frees the given asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        // Sets public and [SerializeField] fields (and, on engine structs such as Rect, settable properties) by name.
        private static void Fill(object _Target, Type _Type, JsonElement _Json)
        {
            if (_Json.ValueKind != JsonValueKind.Object) return;
            foreach (JsonProperty p in _Json.EnumerateObject())
            {
                FieldInfo field = FindField(_Type, p.Name, StringComparison.Ordinal) ?? FindField(_Type, p.Name, StringComparison.OrdinalIgnoreCase);
                if (field != null)
                {
                    field.SetValue(_Target, Convert(p.Value, field.FieldType, field.GetValue(_Target)));
                    continue;
                }
                if (_Type.Namespace != "UnityEngine") continue;
                PropertyInfo prop = _Type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => x.CanWrite && x.GetIndexParameters().Length == 0 && string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase));
                if (prop != null) prop.SetValue(_Target, Convert(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(_Target) : null));
            }
        }

        private static FieldInfo FindField(Type _Type, string _Name, StringComparison _Cmp)
        {
            for (Type t = _Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!string.Equals(f.Name, _Name, _Cmp) || f.IsInitOnly || f.IsNotSerialized) continue;
                    bool serialized = f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField")
                        || (_Type.IsValueType && _Type.Namespace == "UnityEngine");
                    if (serialized) return f;
                }
            }
            return null;
        }

        private static object Convert(JsonElement _Json, Type _Type, object _Current)
        {
            if (_Json.ValueKind == JsonValueKind.Null)
                return _Type.IsValueType ? Activator.CreateInstance(_Type) : null;
            if (_Type == typeof(string))
                return _Json.ValueKind == JsonValueKind.String ? _Json.GetString() : _Json.GetRawText();
            if (_Type == typeof(bool))
                return _Json.ValueKind == JsonValueKind.True || (_Json.ValueKind == JsonValueKind.Number && _Json.GetDouble() != 0)
                    || (_Json.ValueKind == JsonValueKind.String && bool.TryParse(_Json.GetString(), out bool b) && b);
            if (_Type.IsEnum)
            {
                if (_Json.ValueKind == JsonValueKind.Number) return Enum.ToObject(_Type, _Json.GetInt64());
                return Enum.Parse(_Type, _Json.GetString().Replace('|', ','), true);
            }
            if (_Type.IsPrimitive || _Type == typeof(decimal))
            {
                string raw = _Json.ValueKind == JsonValueKind.String ? _Json.GetString() : _Json.GetRawText();
                return System.Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), _Type, CultureInfo.InvariantCulture);
            }
            if (_Type.IsArray)
            {
                Type element = _Type.GetElementType();
                var items = _Json.EnumerateArray().Select(e => Convert(e, element, null)).ToList();
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            if (_Type.IsGenericType && _Type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = _Type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(_Type);
                foreach (JsonElement e in _Json.EnumerateArray()) list.Add(Convert(e, element, null));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(_Type))
            {
                // An asset reference is written as its name: fonts and clips are made by name, others loaded by path.
                if (_Json.ValueKind != JsonValueKind.String) return null;
                string name = _Json.GetString();
                if (_Type == typeof(Font)) return new Font(name);
                if (_Type == typeof(AudioClip)) return new AudioClip(name);
                return Load(name, _Type);
            }
            object target = _Current ?? Activator.CreateInstance(_Type, true);
            Fill(target, _Type, _Json);
            return target;
        }
    }
}
