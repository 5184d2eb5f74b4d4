// Stand-in for the Unity engine's Object: names, instance ids, "fake null" for destroyed objects, Instantiate/Destroy/Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        internal int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;
        internal bool m_PendingDestroy;
        internal bool m_Dying;           // inside DestroyImmediate (OnDisable/OnDestroy running)
        string m_Name = string.Empty;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? string.Empty; }

        public int GetInstanceID() { return m_InstanceID; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Clones a GameObject hierarchy (or the hierarchy of a component, returning the matching copy); any other object is copied memberwise.
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
                copy.m_PendingDestroy = copy.m_Dying = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = go ?? comp.gameObject;
            GameObject clone = CloneTree(root, map);
            clone.name = root.name + "(Clone)";
            Transform t = clone.transform, src = root.transform;
            t.m_LocalPosition = src.position;
            t.m_LocalRotation = src.rotation;
            foreach (var pair in map) RemapFields(pair.Key, pair.Value, map);
            PlayerLoop.Activate(clone);
            return go != null ? clone : map[comp];
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, src.m_ActiveSelf, src.transform.GetType());
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalRotation = st.m_LocalRotation;
            dt.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.LinkComponent(cc);
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                map[c] = cc;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform.m_Parent = dt;
                dt.m_Children.Add(cg.transform);
            }
            return dst;
        }

        // Copies the component's fields memberwise, redirecting references into the copied hierarchy.
        static void RemapFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            if (src is GameObject || src is Transform) return;
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity never copies delegates or [NonSerialized] fields: those keep the constructor's value.
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // Unity's copy rebuilds serialized arrays and lists, and leaves fields of
                    // types it cannot serialize, such as a Dictionary, at the clone's constructor
                    // value. Here every such value, including arrays or lists of non-Object
                    // elements, is assigned as the same reference, so the original and the clone
                    // share it.
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object copy) ? copy : value;
            if (value is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
            {
                Array a = (Array)arr.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]))
            {
                IList l = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) l.Add(Remap(item, map));
                return l;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.m_PendingDestroy) return;
            obj.m_PendingDestroy = true;
            PlayerLoop.s_PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) PlayerLoop.DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c) PlayerLoop.DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity accepts only root objects and logs a warning for a child. This stub flags any
            // GameObject, or the object holding the given component, whether it has a parent or
            // not.
            if (go != null) go.m_DontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        // Live objects of active GameObjects, in creation order; the array has the asked element type (castable like Unity's).
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in PlayerLoop.s_GameObjects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }
}
