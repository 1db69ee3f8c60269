// Stand-in for the Unity engine: GameObject, its components and active state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>A prefab template (or part of one): not in the scene, gets no messages.</summary>
        internal bool asset;
        /// <summary>Stands for a part of a prefab or an asset that is not here: asked for a component, it gets a blank one.</summary>
        internal bool placeholder;
        bool activeFlag = true;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool active)
        {
            this.name = name;
            activeFlag = active;
            asset = Engine.creatingAssets > 0;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (!asset) Engine.sceneObjects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return activeFlag; } }
        /// <summary>Active itself and through all parents.</summary>
        public bool activeInHierarchy
        {
            get { return !destroyed && activeFlag && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
        }
        internal bool activeInScene { get { return !asset && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            activeFlag = value;
            Engine.RefreshTree(this);
        }
        internal void SetActiveRaw(bool value) { activeFlag = value; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return tr;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is Behaviour b) b.Refresh();
            return c;
        }
        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && !asset) Engine.behaviours.Add(mb);
        }

        // A placeholder gives blank components to the game's own lookups only; the stand-ins' probes see what is there.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponent(Type type) { return Get(type, Assembly.GetCallingAssembly() != typeof(GameObject).Assembly); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponent<T>() { return (T)(object)Get(typeof(T), Assembly.GetCallingAssembly() != typeof(GameObject).Assembly); }
        /// <summary>
        /// Unity's GetComponent gives null when no matching component is attached; here a
        /// placeholder object, when the caller is outside this assembly, may instead get a new
        /// blank component added and returned.
        /// </summary>
        internal Component Get(Type type, bool materialize)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            var ct = materialize && placeholder && !destroyed ? Cloner.Concrete(type) : null;
            if (ct == null || !typeof(Component).IsAssignableFrom(ct)) return null;
            var added = AddComponent(ct);
            if (added is MonoBehaviour) Cloner.FillPlaceholders(added, ct, this, new HashSet<Type> { ct }, 1);
            return added;
        }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(this, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(GameObject g, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents(type));
            foreach (var child in g.tr.children) Collect(child.gameObject, type, includeInactive, list);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive, Assembly.GetCallingAssembly() != typeof(GameObject).Assembly); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)InChildren(typeof(T), includeInactive, Assembly.GetCallingAssembly() != typeof(GameObject).Assembly); }
        internal Component InChildren(Type type, bool includeInactive, bool materialize)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault() ?? Get(type, materialize);
        }

        /// <summary>On this object or the nearest parent, active ones only.</summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = tr; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c) return c;
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.Trim('/').Split('/');
            foreach (var g in Engine.sceneObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy || g.name != parts[0]) continue;
                if (name.StartsWith("/") && g.tr.parent != null) continue;
                if (parts.Length == 1) return g;
                var t = g.tr.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            var tree = new List<GameObject>();
            Gather(this, tree);
            var mbs = tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in mbs) mb.Deactivate();
            foreach (var mb in mbs) mb.SendDestroy();
            if (tr.parent != null) tr.parent.children.Remove(tr);
            tr.parentT = null;
            foreach (var g in tree)
            {
                foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) Engine.behaviours.Remove(mb); }
                g.destroyed = true;
                Engine.sceneObjects.Remove(g);
            }
        }
        internal static void Gather(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var c in g.tr.children) Gather(c.gameObject, list);
        }
    }
}
