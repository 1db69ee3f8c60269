// Stand-in for the Unity engine: Resources.Load gives the host's registered prefabs or blank placeholders (no art here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>
        /// A prefab registered with Engine.RegisterPrefab for the path; otherwise a blank placeholder of the type
        /// asked for (a GameObject prefab for Object/GameObject, a prefab carrying the component for a component type).
        /// The same object is returned for the same path and type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance ?? typeof(Object);
            if (Engine.prefabs.TryGetValue(path, out var prefab) && !prefab.destroyed)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            var key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var found) && !found.destroyed) return found;
            var name = path.Substring(path.LastIndexOf('/') + 1);
            Object o;
            if (type == typeof(Object) || type == typeof(GameObject)) o = Blank(typeof(GameObject), name);
            else if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                Engine.creatingAssets++;
                try
                {
                    var go = new GameObject(name);
                    var c = go.AddComponent(type);
                    if (c is MonoBehaviour) Cloner.FillPlaceholders(c, type, go, new HashSet<Type> { type }, 0);
                    o = c;
                }
                finally { Engine.creatingAssets--; }
            }
            else o = Blank(type, name);
            if (o != null) cache[key] = o;
            return o;
        }

        /// <summary>A blank asset of the type (not in the scene); null for a type that has no blank form.</summary>
        internal static Object Blank(Type t, string name)
        {
            if (t == typeof(Texture)) t = typeof(Texture2D);
            if (t == typeof(Object)) t = typeof(GameObject);
            if (t.IsAbstract) return null;
            Object o;
            if (t == typeof(GameObject))
            {
                Engine.creatingAssets++;
                try { o = new GameObject(name) { placeholder = true }; }
                finally { Engine.creatingAssets--; }
                return o;
            }
            if (typeof(Component).IsAssignableFrom(t)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(t)) o = ScriptableObject.CreateInstance(t);
            else o = (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

}
