// Stand-in for the Unity engine: the host's side (frame loop, messages, coroutines, prefab registry). Not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the Unity player does around the scripts: the host (example, tests) drives it.</summary>
    public static class Engine
    {
        internal static int creatingAssets;
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        class InvokeEntry { public MonoBehaviour mb; public string name; public float time; }

        /// <summary>Animators a trigger moves into a state on the next frame, with that state.</summary>
        internal static readonly List<KeyValuePair<Animator, string>> pendingStates = new List<KeyValuePair<Animator, string>>();
        /// <summary>Animators playing a state's clip, with the time it ends.</summary>
        internal static readonly List<KeyValuePair<Animator, float>> clipEnds = new List<KeyValuePair<Animator, float>>();
        /// <summary>Every exception thrown by game code run by the engine (messages, coroutines, invokes).</summary>
        public static event Action<Exception> OnException;
        /// <summary>Every Debug.Log* message with its type.</summary>
        public static event Action<string, LogType> OnLog;
        /// <summary>Called by SceneManager.LoadScene(name); the host rebuilds the scene. Default: logs.</summary>
        public static Action<string> SceneLoader = name => Debug.Log("SceneManager.LoadScene(\"" + name + "\")");
        /// <summary>The last URL given to Application.OpenURL.</summary>
        public static string LastOpenedURL;
        /// <summary>Whether Social.localUser.Authenticate succeeds (default true).</summary>
        public static bool SocialSignInSucceeds = true;

        /// <summary>Scene objects, not destroyed (prefab templates are not in the scene).</summary>
        public static IEnumerable<GameObject> AllObjects { get { return sceneObjects.Where(g => !g.destroyed).ToList(); } }

        /// <summary>One frame: Start, Update, invokes, coroutines, LateUpdate, then the destroys due.</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            var list = behaviours.ToArray();
            foreach (var mb in list)
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in list)
                if (mb.live && mb.started && !mb.destroyed) Send(mb, "Update");
            RunInvokes();
            var moves = pendingStates.ToArray();
            pendingStates.Clear();
            foreach (var m in moves)
                if (!m.Key.destroyed) m.Key.MoveToState(m.Value);
            foreach (var c in clipEnds.Where(c => c.Value <= Time.time).ToArray())
            {
                clipEnds.Remove(c);
                if (!c.Key.destroyed) c.Key.EndClip(c.Value);
            }
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.waitFor != null) continue;
                if (c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
                bool ready = c.custom != null ? !c.custom.keepWaiting : c.yieldFrame < Time.frameCount && Time.time >= c.resumeTime;
                if (ready) Run(c);
            }
            foreach (var mb in list)
                if (mb.live && mb.started && !mb.destroyed) Send(mb, "LateUpdate");
            // Rendering draws nothing; the scripts on each active camera still get OnPostRender.
            foreach (var mb in list)
                if (mb.live && mb.started && !mb.destroyed && mb.go.Get(typeof(Camera), false) is Camera cam && cam.enabled) Send(mb, "OnPostRender");
            RunDestroys();
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                // A request in flight is let finish (up to 10 s real time) before the next frame, so a reply
                // takes the same game time however loaded the machine is.
                for (int waited = 0; WWW.pending > 0 && waited < 10000; waited++) System.Threading.Thread.Sleep(1);
                Frame(deltaTime);
            }
            return condition();
        }

        /// <summary>Lets the requests in flight finish, then destroys every scene object without calling game code; clears coroutines, invokes, prefabs, Time.</summary>
        public static void Reset()
        {
            // A request still out would end after the next launch began and count against its own (up to 10 s real time).
            for (int waited = 0; WWW.pending > 0 && waited < 10000; waited++) System.Threading.Thread.Sleep(1);
            foreach (var g in sceneObjects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            foreach (var g in prefabs.Values) g.destroyed = true;
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            pendingStates.Clear();
            clipEnds.Clear();
            prefabs.Clear();
            Resources.cache.Clear();
            Time.Reset();
            LastOpenedURL = null;
            Social.user.signedIn = false;
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.destroyed) Send(mb, "OnApplicationPause", new object[] { paused });
        }

        /// <summary>Resources.Load(path) then gives a placeholder prefab carrying these components (see Resources).</summary>
        public static void RegisterPrefab(string path, params Type[] components)
        {
            creatingAssets++;
            try
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                foreach (var t in components) go.AddComponent(t);
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour) Cloner.FillPlaceholders(c, c.GetType(), go, new HashSet<Type> { c.GetType() }, 0);
                if (prefabs.TryGetValue(path, out var old)) old.destroyed = true;
                prefabs[path] = go;
            }
            finally { creatingAssets--; }
        }

        /// <summary>Host: adds a part of a registered prefab (a child carrying these components), as the prefab's hierarchy holds it.</summary>
        public static GameObject AddPart(GameObject prefab, string name, params Type[] components)
        {
            creatingAssets++;
            try
            {
                var go = new GameObject(name) { placeholder = true };
                go.transform.SetParentRaw(prefab.transform);
                foreach (var t in components)
                {
                    var c = go.AddComponent(t);
                    if (c is MonoBehaviour) Cloner.FillPlaceholders(c, t, go, new HashSet<Type> { t }, 0);
                }
                return go;
            }
            finally { creatingAssets--; }
        }

        /// <summary>Host: a prefab part that carries just the components it has: the game's lookups get no blank ones on it.</summary>
        public static void Complete(GameObject part) { part.placeholder = false; }

        /// <summary>Gives the still-empty serialized fields of a scene built by the host blank placeholders, as a loaded scene's are.</summary>
        public static void FillPlaceholders(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
                Cloner.FillPlaceholders(c, c.GetType(), c.gameObject, new HashSet<Type> { c.GetType() }, 0);
        }

        // ---- messages ----
        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
            OnException?.Invoke(e);
        }
        internal static void RaiseLog(string message, LogType type) { OnLog?.Invoke(message, type); }

        /// <summary>Finds a method by name as Unity does for messages (any access level, most derived first).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
            lock (methods)
            {
                if (methods.TryGetValue(key, out var found)) return found;
                MethodInfo best = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
                {
                    var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
                    best = ms.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
                }
                methods[key] = best;
                return best;
            }
        }

        /// <summary>Calls a message on a behaviour; exceptions are logged, as Unity does. True if the method exists.</summary>
        internal static bool Send(MonoBehaviour mb, string name, object[] args = null)
        {
            var m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e && !mb.destroyed && mb.go != null && mb.go.activeInScene) StartCoroutine(mb, e, null);
            }
            catch (Exception e) { ReportException(e); }
            return true;
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.asset || g.destroyed) return;
            foreach (var c in g.components.ToArray())
                if (c is Behaviour b && !b.destroyed) b.Refresh();
            foreach (var child in g.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static IEnumerable<Object> FindComponents(Type type)
        {
            foreach (var g in sceneObjects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = pendingDestroy.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due)
                {
                    try { p.Key.DestroyNow(); }
                    catch (Exception e) { ReportException(e); }
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Run(c);
            return c;
        }

        static void Run(Coroutine c)
        {
            while (!c.done)
            {
                c.waitFor = null; c.custom = null; c.resumeTime = float.NegativeInfinity;
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception ex) { Stop(c); ReportException(ex); return; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                object y = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                if (y is CustomYieldInstruction cy) { c.custom = cy; return; }
                if (y is IEnumerator e) y = StartCoroutine(c.owner, e, null);
                if (y is Coroutine child)
                {
                    if (child.done) return;
                    c.waitFor = child;
                    child.waiters.Add(c);
                    return;
                }
                if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
                return;
            }
        }
        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.waitFor == c) Run(w);
        }
        /// <summary>Stops a coroutine and whatever waits on it.</summary>
        static void Stop(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.waitFor == c) Stop(w);
        }
        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)mb && (match == null || match(c))) { c.done = true; coroutines.Remove(c); }
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
        {
            invokes.Add(new InvokeEntry { mb = mb, name = name, time = Time.time + delay });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name));
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.time) continue;
                invokes.Remove(i);
                if (!Send(i.mb, i.name))
                    Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
            }
        }
    }
}
