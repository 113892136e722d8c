// Stand-in for Unity's AssetBundle (UnityEngine): a JSON file of assets (see the team contract), each made on its first LoadAsset; GameObject assets become detached prefab templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();

        readonly string path;
        readonly List<JsonElement> entries = new List<JsonElement>();
        readonly Dictionary<int, Object> made = new Dictionary<int, Object>();

        AssetBundle(string path, JsonElement root)
        {
            this.path = path;
            name = Path.GetFileName(path);
            if (root.TryGetProperty("assets", out JsonElement assets))
                foreach (JsonElement a in assets.EnumerateArray()) entries.Add(a.Clone());
        }

        /// <summary>Null and an error log when the file is missing, unreadable, or already loaded (as Unity refuses a second load).</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string full = path == null ? null : Path.GetFullPath(path);
            if (full == null || !File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (loaded.Any(b => b.path == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(full));
                bundle = new AssetBundle(full, doc.RootElement);
            }
            catch (JsonException e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
                return null;
            }
            loaded.Add(bundle);
            return bundle;
        }

        /// <summary>Unloads every loaded bundle (EngineHost.Reset).</summary>
        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in loaded.ToList()) b.Unload(unloadAllObjects);
        }

        public string[] GetAllAssetNames()
        {
            // Gives the bare asset names in lower case; Unity gives the assets' full project paths
            // in lower case.
            return entries.Select(e => Str(e, "name").ToLowerInvariant()).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public Object LoadAsset(string name, Type type)
        {
            if (!loaded.Contains(this)) { Debug.LogError("AssetBundle " + this.name + " is unloaded"); return null; }
            for (int i = 0; i < entries.Count; i++)
            {
                if (!string.Equals(Str(entries[i], "name"), name, StringComparison.OrdinalIgnoreCase)) continue;
                if (!made.TryGetValue(i, out Object asset) || asset == null) made[i] = asset = Make(entries[i]);
                Object result = asset == null ? null : AssetCast.As(asset, type);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>false keeps the assets already loaded alive; true destroys them. The bundle itself is gone (== null).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            destroyed = true;
            if (unloadAllLoadedObjects)
                foreach (Object o in made.Values) if (o != null) DestroyImmediate(o, true);
            made.Clear();
        }

        Object Make(JsonElement e)
        {
            string type = Str(e, "type"), assetName = Str(e, "name");
            Object asset;
            switch (type)
            {
                case "TextAsset": asset = new TextAsset(Str(e, "text")); break;
                case "Texture2D": asset = new Texture2D(Int(e, "width", 2), Int(e, "height", 2)); break;
                case "AudioClip": asset = new AudioClip { length = (float)Num(e, "length", 0) }; break;
                case "GameObject": asset = EngineHost.BuildPrefab(() => BuildNode(e.GetProperty("root"), null)); break;
                default:
                    Type t = FindType(type);
                    if (t == null || !typeof(ScriptableObject).IsAssignableFrom(t))
                    {
                        Debug.LogError("AssetBundle " + name + ": unknown asset type " + type);
                        return null;
                    }
                    asset = ScriptableObject.CreateInstance(t);
                    if (e.TryGetProperty("fields", out JsonElement f)) SetFields(asset, f);
                    break;
            }
            asset.name = assetName;
            return asset;
        }

        GameObject BuildNode(JsonElement node, Transform parent)
        {
            GameObject go = new GameObject(Str(node, "name"));
            if (parent != null) go.transform.SetParent(parent, false);
            if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (node.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (node.TryGetProperty("position", out JsonElement p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3));
            if (node.TryGetProperty("rotation", out JsonElement r)) go.transform.localEulerAngles = (Vector3)Convert(r, typeof(Vector3));
            if (node.TryGetProperty("scale", out JsonElement s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3));
            if (node.TryGetProperty("components", out JsonElement components))
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type t = FindType(Str(c, "type"));
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogError("AssetBundle " + name + ": unknown component " + Str(c, "type"));
                        continue;
                    }
                    Component component = t == typeof(Transform) ? go.transform : go.AddComponent(t);
                    if (c.TryGetProperty("fields", out JsonElement f)) SetFields(component, f);
                }
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) BuildNode(child, go.transform);
            if (node.TryGetProperty("active", out JsonElement active) && !active.GetBoolean()) go.SetActive(false);
            return go;
        }

        void SetFields(object target, JsonElement fields)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                Type owner = target.GetType();
                FieldInfo field = null;
                for (Type t = owner; t != null && field == null; t = t.BaseType)
                {
                    FieldInfo f = t.GetField(p.Name, flags | BindingFlags.DeclaredOnly);
                    if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) field = f;
                }
                if (field != null) { field.SetValue(target, Convert(p.Value, field.FieldType)); continue; }
                // Unlike Unity's deserialization, which fills only fields, this falls back to a
                // public writable property of the same name.
                PropertyInfo prop = owner.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(p.Value, prop.PropertyType)); continue; }
                Debug.LogError("AssetBundle " + name + ": " + owner.Name + " has no field " + p.Name);
            }
        }

        // What the bundles' data holds: strings, numbers, Vector3 (position, rotation, scale), a material
        // by name, lists of strings and lists of serializable objects (ExcelItem).
        object Convert(JsonElement v, Type type)
        {
            if (type == typeof(string)) return v.GetString();
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof(Vector3))
            {
                float[] n = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
                return new Vector3(n[0], n[1], n[2]);
            }
            // A material reference becomes a new Material with no shader and only the name, not a
            // shared material asset as in a Unity bundle.
            if (type == typeof(Material)) return new Material((Shader)null) { name = v.GetString() };
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            object value = Activator.CreateInstance(type, true);   // a serializable class
            SetFields(value, v);
            return value;
        }

        static Type FindType(string simpleName)
        {
            if (string.IsNullOrEmpty(simpleName)) return null;
            Type found = typeof(AssetBundle).Assembly.GetTypes().FirstOrDefault(t => t.Name == simpleName && t.Namespace == "UnityEngine");
            if (found != null) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                found = types.FirstOrDefault(t => t.Name == simpleName && typeof(Object).IsAssignableFrom(t));
                if (found != null) return found;
            }
            return null;
        }

        static string Str(JsonElement e, string key)
        {
            return e.TryGetProperty(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }

        static int Int(JsonElement e, string key, int fallback) { return e.TryGetProperty(key, out JsonElement v) ? v.GetInt32() : fallback; }

        static double Num(JsonElement e, string key, double fallback) { return e.TryGetProperty(key, out JsonElement v) ? v.GetDouble() : fallback; }
    }
}
