// Stand-in for the Unity engine: Instantiate's copy of serialized fields, and blank placeholders for prefab fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var saved = Engine.creatingAssets;
            Engine.creatingAssets = 0;
            GameObject root;
            try
            {
                root = CopyTree(srcGo, map);
                foreach (var kv in new List<KeyValuePair<object, object>>(map))
                    if (kv.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, kv.Value, c.GetType(), map, 0, !(c is MonoBehaviour));
                        if (c is Behaviour b) ((Behaviour)kv.Value).SetEnabledRaw(b.enabled);
                        ((Component)kv.Value).AfterClone();
                    }
            }
            finally { Engine.creatingAssets = saved; }
            root.name = srcGo.name + "(Clone)";
            Transform rt = root.transform, st = srcGo.transform;
            if (parent != null)
            {
                rt.SetParentRaw(parent);
                if (worldSpace && pos == null) { rt.position = st.position; rt.rotation = st.rotation; }
            }
            else if (st.parent != null) { rt.position = st.position; rt.rotation = st.rotation; }
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            Engine.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false);
            g.placeholder = src.placeholder;
            g.layer = src.layer;
            g.hideFlags = src.hideFlags;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children.ToArray())
                CopyTree(child.gameObject, map).transform.SetParentRaw(g.transform);
            g.SetActiveRaw(src.activeSelf);
            return g;
        }

        /// <summary>Fields of type and its bases, down to the engine's own Component/Behaviour/MonoBehaviour.</summary>
        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) yield return f;
        }

        /// <summary>Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a type Unity serializes.</summary>
        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
        }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || IsList(t))
            {
                if (t.IsArray && t.GetArrayRank() != 1) return false;
                var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                return !e.IsArray && !IsList(e) && SerializableType(e);
            }
            // Every generic type other than List<> counts as not serialized here, while current
            // Unity also serializes fields of concrete generic [Serializable] class types.
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }
        static bool IsPlainSerializableClass(Type t) { return t.IsClass && !t.IsArray && !IsList(t) && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && SerializableType(t); }

        static object New(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth, bool allFields)
        {
            foreach (var f in AllFields(type))
            {
                if (allFields ? f.IsStatic || f.IsLiteral : !Serialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth, allFields));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth, bool allFields)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth, allFields), i);
                return na;
            }
            if (IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth, allFields));
                return nl;
            }
            if (allFields)
            {
                if (t.IsGenericType && (v is IDictionary || t.GetGenericTypeDefinition() == typeof(HashSet<>))) return Activator.CreateInstance(t, v);
                return v;
            }
            if (depth < 10 && IsPlainSerializableClass(t))
            {
                var n = New(t);
                CopyFields(v, n, t, map, depth + 1, false);
                return n;
            }
            return v;
        }

        internal static Type Concrete(Type t)
        {
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Collider)) return typeof(BoxCollider);
            return t.IsAbstract ? null : t;
        }

        static Component Enclosing(GameObject owner, Type type)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type) || type.Assembly == typeof(Cloner).Assembly || !Engine.prefabs.Values.Any(p => !p.destroyed && p.Get(type, false) != null)) return null;
            for (var t = owner.transform; t != null; t = t.parent)
                if (t.gameObject.Get(type, false) is Component c) return c;
            return null;
        }

        /// <summary>A placeholder part, inside a holder of its own as prefab parts sit inside their containers.</summary>
        static GameObject Part(GameObject owner, string name)
        {
            var holder = new GameObject(name + "Holder") { placeholder = true };
            holder.transform.SetParentRaw(owner.transform);
            var part = new GameObject(name) { placeholder = true };
            part.transform.SetParentRaw(holder.transform);
            return part;
        }

        /// <summary>Like a prefab being deserialized: null serialized reference fields get blank placeholders.</summary>
        internal static void FillPlaceholders(object target, Type type, GameObject owner, HashSet<Type> path, int depth)
        {
            foreach (var f in AllFields(type))
            {
                if (!Serialized(f)) continue;
                var ft = f.FieldType;
                var cur = f.GetValue(target);
                if (ft == typeof(string)) { if (cur == null) f.SetValue(target, ""); continue; }
                if (cur != null || ft.IsValueType) continue;
                object v = null;
                // Unlike Unity, where a serialized Object reference that was never assigned stays
                // null after loading, this stub gives such a field an object: a placeholder child
                // part carrying a component for component types (MeshRenderer for Renderer,
                // BoxCollider for Collider, nothing for the abstract
                // Component/Behaviour/MonoBehaviour), a placeholder part for GameObject, and a
                // blank from Resources for other Object types.
                if (typeof(Component).IsAssignableFrom(ft))
                {
                    var ct = Concrete(ft);
                    if (ct == null) continue;
                    // A part's reference to the script of the window (an enclosing registered prefab) points at that window's own.
                    if (Enclosing(owner, ct) is Component up) { f.SetValue(target, up); continue; }
                    var child = Part(owner, f.Name);
                    var comp = child.AddComponent(ct);
                    if (comp is MonoBehaviour && depth < 3 && path.Add(ct))
                    {
                        FillPlaceholders(comp, ct, child, path, depth + 1);
                        path.Remove(ct);
                    }
                    v = comp;
                }
                else if (ft == typeof(GameObject))
                {
                    v = Part(owner, f.Name);
                }
                else if (typeof(Object).IsAssignableFrom(ft)) v = Resources.Blank(ft, f.Name);
                else if (ft == typeof(AnimationCurve)) v = AnimationCurve.Linear(0f, 0f, 1f, 1f); // the designed curve is not here: the plainest one
                else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (IsList(ft)) v = Activator.CreateInstance(ft);
                else if (IsPlainSerializableClass(ft))
                {
                    v = New(ft);
                    // Nested plain classes get their own fields filled only three levels down
                    // here, whereas Unity's serializer goes down to its depth limit of ten, so
                    // deeper nested fields stay null.
                    if (depth < 3) FillPlaceholders(v, ft, owner, path, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }
    }
}
