// Stand-in for Unity's Resources (UnityEngine): host-registered objects, text files from Resources/ next to the assembly, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // A registered GameObject becomes a prefab asset: out of the scene, no messages; loads return it.
        public static void Register(string path, Object obj)
        {
            registered[path] = obj;
            if (obj is GameObject go)
            {
                Engine.MakeAsset(go);
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        private static Object Load(string path, Type type)
        {
            if (registered.TryGetValue(path, out var obj) && obj)
            {
                if (type.IsInstanceOfType(obj))
                {
                    return obj;
                }
                if (obj is GameObject prefab && typeof(Component).IsAssignableFrom(type))
                {
                    return prefab.GetComponent(type);
                }
            }
            if (loaded.TryGetValue((path, type), out obj) && obj)
            {
                return obj;
            }
            obj = type.IsAssignableFrom(typeof(TextAsset)) ? ReadText(path) : null;
            // Where Unity's Resources.Load gives null for a path with no asset, this stub hands
            // back a placeholder. It caches that placeholder per path and type, so later loads of
            // the same pair reuse it while it lives.
            obj = obj ?? Placeholder(path, type);
            loaded[(path, type)] = obj;
            return obj;
        }

        /// <summary>
        /// Empty here: Unity unloads the assets nothing references and returns an AsyncOperation,
        /// but this does nothing and returns nothing.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        internal static void Clear()
        {
            registered.Clear();
            loaded.Clear();
        }

        // The file Resources/<path>.<any extension> next to the running assembly.
        private static TextAsset ReadText(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            string fileName = Path.GetFileName(full);
            if (!Directory.Exists(folder))
            {
                return null;
            }
            var files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
            {
                if (!file.EndsWith(".meta") && (Path.GetFileName(file) == fileName || Path.GetFileNameWithoutExtension(file) == fileName))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = fileName };
                }
            }
            return null;
        }

        // Missing art: an empty prefab for an untyped or GameObject load, else a blank object of the type.
        private static Object Placeholder(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return Engine.CreatePrefab(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Engine.CreatePrefab(name).AddComponent(type);
            }
            try
            {
                var obj = (Object)Activator.CreateInstance(type, true);
                obj.name = name;
                return obj;
            }
            catch (Exception e) when (e is MissingMethodException || e is MemberAccessException)
            {
                Debug.LogWarning("Resources.Load: no asset at '" + path + "' and no blank " + type.Name + " can be made.");
                return null;
            }
        }
    }
}
