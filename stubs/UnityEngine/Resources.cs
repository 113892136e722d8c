// Stand-in for Unity's Resources (UnityEngine): Load from a registry the host fills (Register); an unknown path gives null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Host side: makes an asset loadable under a Resources path (no extension, '/' separated).</summary>
        public static void Register(string path, Object asset) { registry[path] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !registry.TryGetValue(path, out Object asset) || asset == null) return null;
            return AssetCast.As(asset, systemTypeInstance);
        }

        public static void UnloadUnusedAssets() { GC.Collect(); }
    }
}
