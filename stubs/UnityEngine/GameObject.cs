// Stand-in for Unity's GameObject (UnityEngine): components, activation, tags and layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_transform;
        internal bool isPrefab;     // made by EngineHost.BuildPrefab: outside the scene, no life cycle
        internal bool keepOnLoad;   // DontDestroyOnLoad
        bool active = true;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here; Unity only allows layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform { m_go = this };
            components.Add(m_transform);
            EngineHost.OnCreated(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed &&
            (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            EngineHost.RefreshTree(m_transform);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            if (type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas))
            {
                if (!(m_transform is RectTransform)) m_transform.BecomeRect();
                if (type == typeof(RectTransform)) return m_transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            components.Add(c);
            EngineHost.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in go.m_transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        // ---- finding ----

        // Active objects only; "a/b/c" matches an object c whose parent is b, whose parent is a
        // (a leading "/" ties a to the root).
        public static GameObject Find(string name) => Search(name, false);

        internal static GameObject Search(string path, bool includeInactive)
        {
            bool fromRoot = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in EngineHost.Roots())
            {
                GameObject found = FindIn(root.transform, parts, fromRoot, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        static GameObject FindIn(Transform t, string[] parts, bool fromRoot, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return null;
            if (Matches(t, parts, fromRoot)) return t.gameObject;
            foreach (Transform child in t.children.ToArray())
            {
                GameObject found = FindIn(child, parts, fromRoot, includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        static bool Matches(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !fromRoot || t == null;
        }
    }
}
