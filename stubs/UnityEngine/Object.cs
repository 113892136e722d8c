// Stand-in for Unity's Object (UnityEngine): the null rule, names, Instantiate (deep copy), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = Interlocked.Increment(ref lastId);
        string objectName = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string value) => objectName = value ?? "";

        // Unity's null rule: a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only GameObjects can be cloned here, since the cast below throws
            // InvalidCastException for a component or any other Object. Unity clones a component's
            // whole GameObject and returns the clone's matching component.
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // The scripts instantiate GameObjects only (prefabs and scene objects).
            GameObject source = (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject root;
            EngineHost.BeginBuild();
            try
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, (Component)pair.Value, map);
                if (source.transform.parent != null)
                {
                    Transform t = root.transform;
                    t.localPosition = source.transform.position;
                    t.localRotation = source.transform.rotation;
                    t.localScale = source.transform.lossyScale;
                }
            }
            finally
            {
                EngineHost.EndBuild();
            }
            return (T)(Object)root;
        }

        static GameObject CopyTree(GameObject from, Dictionary<Object, Object> map)
        {
            var go = new GameObject(from.name);
            go.tag = from.tag;
            go.layer = from.layer;
            go.SetActive(from.activeSelf);
            map[from] = go;
            Transform ft = from.transform;
            if (ft is RectTransform frt)
            {
                var rt = (RectTransform)go.AddComponent(typeof(RectTransform));
                rt.sizeDelta = frt.sizeDelta;
            }
            Transform t = go.transform;
            t.localPosition = ft.localPosition;
            t.localRotation = ft.localRotation;
            t.localScale = ft.localScale;
            map[ft] = t;
            foreach (Component c in from.components)
            {
                if (c is Transform) continue;
                Component copy = go.AddComponent(c.GetType());
                if (copy is Behaviour b) b.enabled = ((Behaviour)c).enabled;
                map[c] = copy;
            }
            for (int i = 0; i < ft.childCount; i++)
                CopyTree(ft.GetChild(i).gameObject, map).transform.SetParent(t, false);
            return go;
        }

        // Fields Unity serializes: public or [SerializeField], not static/readonly/[NonSerialized];
        // the engine's own component types copy all their fields (their state).
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(Behaviour) && type != typeof(Component)
                && type != typeof(MonoBehaviour) && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && !f.IsPublic && !HasAttribute(f, "SerializeField")) continue;
                    if (TryCopy(f.GetValue(from), f.FieldType, map, out object value))
                        f.SetValue(to, value);
                }
            }
        }

        static bool HasAttribute(MemberInfo m, string name)
        {
            foreach (object a in m.GetCustomAttributes(true))
                if (a.GetType().Name == name || a.GetType().Name == name + "Attribute") return true;
            return false;
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            // A null value stays null in the copy. Unity's serializer does not keep null for a
            // field of a custom [Serializable] class and gives the clone a new default instance
            // instead.
            if (value == null) return true;
            if (value is Object o) { if (map.TryGetValue(o, out Object mapped)) result = mapped; return true; }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType) return true;
            if (value is Array array)
            {
                Type et = vt.GetElementType();
                var copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), et, map, out object e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                    copy.Add(TryCopy(item, et, map, out object e) ? e : null);
                result = copy;
                return true;
            }
            if (vt.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(vt) && vt.Namespace?.StartsWith("System") != true)
            {
                object copy = Activator.CreateInstance(vt, true);
                CopyFields(value, copy, map);
                result = copy;
                return true;
            }
            return false;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.QueueDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored and every non-null object goes to
        /// EngineHost.DestroyNow. Unity refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.keepOnLoad = true;
        }

        // ---- Finding ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        /// <summary>
        /// Only components are matched, so asking for typeof(GameObject) gives null here. Unity's
        /// search also returns GameObjects.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
    }
}
