// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (messages, coroutines, Invoke).
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public override string name { get { return go == null ? "" : go.name; } set { if (go != null) go.name = value; } }

        /// <summary>
        /// Unlike Unity, whose GetComponent result does not depend on who calls it, this stub
        /// passes Get a flag that is true only when the call comes from outside the stub's own
        /// assembly; NoInlining keeps GetCallingAssembly reporting that caller rather than the
        /// method this one could be inlined into.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponent(Type type) { return go.Get(type, Assembly.GetCallingAssembly() != typeof(Component).Assembly); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponent<T>() { return (T)(object)go.Get(typeof(T), Assembly.GetCallingAssembly() != typeof(Component).Assembly); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Component GetComponentInChildren(Type t, bool includeInactive = false) { return go.InChildren(t, includeInactive, Assembly.GetCallingAssembly() != typeof(Component).Assembly); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)go.InChildren(typeof(T), includeInactive, Assembly.GetCallingAssembly() != typeof(Component).Assembly); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return go.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type t) { return go.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

        /// <summary>Called on the copy after Instantiate copied the fields.</summary>
        internal virtual void AfterClone() { }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (this is MonoBehaviour mb) { mb.Deactivate(); mb.SendDestroy(); Engine.behaviours.Remove(mb); }
            destroyed = true;
            go?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag == value) return; enabledFlag = value; Refresh(); }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
        internal void SetEnabledRaw(bool v) { enabledFlag = v; }
        /// <summary>Sends Awake/OnEnable/OnDisable after a change of the active or enabled state.</summary>
        internal virtual void Refresh() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        internal override void Refresh()
        {
            if (destroyed || go == null || go.asset) return;
            if (go.activeInScene && !awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
                if (destroyed) return;
            }
            // A deactivated object's coroutines stop (not those of a behaviour only disabled).
            if (!go.activeInScene) Engine.StopCoroutines(this, null);
            bool now = awoken && enabled && go.activeInScene;
            if (now == live) return;
            live = now;
            Engine.Send(this, now ? "OnEnable" : "OnDisable");
        }
        internal void Deactivate()
        {
            if (!live) return;
            live = false;
            Engine.Send(this, "OnDisable");
        }
        internal void SendDestroy()
        {
            Engine.StopCoroutines(this, null);
            Engine.CancelInvokes(this, null);
            if (awoken) Engine.Send(this, "OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            if (go == null || !go.activeInScene)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.methodName == methodName); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { Engine.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
    }

    /// <summary>A running coroutine; `yield return` it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal int yieldFrame;
        internal float resumeTime = float.NegativeInfinity;
        internal Coroutine waitFor;
        internal CustomYieldInstruction custom;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
}
