// Stand-in for the Unity engine's GameObject: a named node with components (Transform first), activation and lookups.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Building a GameObject adds it to PlayerLoop.s_GameObjects, and linking a MonoBehaviour adds
    /// it to PlayerLoop.s_Behaviours. Neither happens while PlayerLoop.s_BuildingPrefab is above
    /// zero, which marks the object as an asset. AddComponent hands each Behaviour to
    /// PlayerLoop.Refresh, and SetActive passes only real changes to PlayerLoop.Activate. Lookups
    /// skip destroyed components, and the child searches walk copies of the child lists.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;            // built by PlayerLoop.CreatePrefab: not in the scene, gets no messages
        internal bool m_DontDestroyOnLoad;
        readonly Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true, typeof(Transform)) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        // Every GameObject made at run time is in the scene, unless a prefab is being built.
        internal GameObject(string name, bool active, Type transformType)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_IsAsset = PlayerLoop.s_BuildingPrefab > 0;
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            LinkComponent(m_Transform);
            if (!m_IsAsset) PlayerLoop.s_GameObjects.Add(this);
        }

        internal void LinkComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset && c is MonoBehaviour mb) PlayerLoop.s_Behaviours.Add(mb);
        }

        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any int is kept here, whereas Unity rejects a layer outside 0..31 with an error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws for a tag that is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            PlayerLoop.Activate(this);
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add a second Transform to " + name);
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            LinkComponent(c);
            if (c is Behaviour b) PlayerLoop.Refresh(b);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        // Depth-first over this object and its children; only active objects are searched.
        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public void SampleAnimation(AnimationClip animation, float time) { if (animation != null) animation.Sample(this, time); }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        // Calls the named method (private too, most-derived first) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = PlayerLoop.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                PlayerLoop.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // The first live, active GameObject with this name ("a/b" paths go through the children of a root object).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (GameObject go in PlayerLoop.s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || go.name != first) continue;
                if (slash < 0) return go;
                if (go.m_Transform.m_Parent != null) continue;
                Transform t = go.m_Transform.Find(name.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
