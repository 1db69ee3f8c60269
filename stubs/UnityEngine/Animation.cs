// Stand-in for the Unity engine: Animator (keeps parameters and triggers; moves on the host's transitions and clip ends), clips, curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        HashSet<string> triggers = new HashSet<string>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        List<string> behaviourStates = new List<string>();
        string state = "";
        float stateEnterTime;
        float clipEnd = float.PositiveInfinity;

        /// <summary>No animator art here: a blank controller (no clips) stands in for the one the prefab names.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public void SetTrigger(string name)
        {
            triggers.Add(name); triggerHistory.Add(name);
            if (transitions.TryGetValue(name, out var to)) Engine.pendingStates.Add(new KeyValuePair<Animator, string>(this, to));
        }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(); }
        AnimatorStateInfo Info()
        {
            float len = 1f;
            var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == state);
            if (clip != null && clip.length > 0) len = clip.length;
            return new AnimatorStateInfo(state, len, (Time.time - stateEnterTime) / len);
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().FirstOrDefault(); }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return behaviours.OfType<T>().ToArray(); }

        // ---- host side (not Unity API) ----
        /// <summary>Host: every trigger set, in order (SetTrigger calls).</summary>
        public readonly List<string> triggerHistory = new List<string>();
        /// <summary>Host: the current state's name ("" before any).</summary>
        public string currentStateName { get { return state; } }
        Dictionary<string, string> transitions = new Dictionary<string, string>();
        /// <summary>Host: a transition of the controller (not here): the trigger moves the animator to the state on the next frame.</summary>
        public void AddTransition(string trigger, string stateName) { transitions[trigger] = stateName; }
        internal void TakeTransition(string trigger, string stateName) { triggers.Remove(trigger); MoveToState(stateName); }
        Dictionary<string, string[]> clips = new Dictionary<string, string[]>();
        /// <summary>
        /// Host: the state's clip (`length` seconds), as the controller holds it: once it has played, its animation
        /// event at the end (a method name, if any) is sent to the object's scripts and the animator moves into
        /// `next` (the state's exit transition; with none it stays).
        /// </summary>
        public void AddClip(string stateName, float length, string next, string endEvent = null)
        {
            runtimeAnimatorController.animationClips = runtimeAnimatorController.animationClips.Append(new AnimationClip { name = stateName, length = length }).ToArray();
            clips[stateName] = new[] { next, endEvent };
        }
        /// <summary>The frame loop: the clip that was to end at `end` has played, if the animator is still in it.</summary>
        internal void EndClip(float end)
        {
            if (end != clipEnd) return;
            clipEnd = float.PositiveInfinity;
            var clip = clips[state];
            if (clip[1] != null)
                foreach (var mb in gameObject.GetComponents<MonoBehaviour>()) Engine.Send(mb, clip[1]);
            if (clip[0] != null) MoveToState(clip[0]);
        }
        /// <summary>Host: adds a StateMachineBehaviour, as the controller would carry: on the named state only, or on every state (null).</summary>
        public void AddBehaviour(StateMachineBehaviour b, string onState = null) { behaviours.Add(b); behaviourStates.Add(onState); }
        bool On(int i, string s) { return behaviourStates[i] == null || behaviourStates[i] == s; }

        /// <summary>Leaves the current state (OnStateExit) and enters the named one (OnStateEnter).</summary>
        internal void MoveToState(string stateName)
        {
            var old = Info();
            string from = state;
            foreach (var i in Enumerable.Range(0, behaviours.Count).Where(i => On(i, from)).ToArray())
                try { behaviours[i].OnStateExit(this, old, 0); } catch (Exception e) { Engine.ReportException(e); }
            state = stateName ?? "";
            stateEnterTime = Time.time;
            var info = Info();
            clipEnd = clips.ContainsKey(state) ? Time.time + info.length : float.PositiveInfinity;
            if (clips.ContainsKey(state)) Engine.clipEnds.Add(new KeyValuePair<Animator, float>(this, clipEnd));
            foreach (var i in Enumerable.Range(0, behaviours.Count).Where(i => On(i, state)).ToArray())
                try { behaviours[i].OnStateEnter(this, info, 0); } catch (Exception e) { Engine.ReportException(e); }
        }

        internal override void AfterClone()
        {
            triggerHistory.Clear();
            behaviours = behaviours.Select(b => (StateMachineBehaviour)b.CloneAsset()).ToList();
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;
        readonly float len, norm;
        internal AnimatorStateInfo(string name, float length, float normalizedTime) { stateName = name; len = length; norm = normalizedTime; }
        /// <summary>True for the state's name, or "Base Layer.name".</summary>
        public bool IsName(string name) { return stateName != null && stateName != "" && (name == stateName || name == "Base Layer." + stateName); }
        public float normalizedTime { get { return norm; } }
        public float length { get { return len; } }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>Host may fill it; blank controllers have no clips.</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
        /// <summary>Seconds; a blank clip is empty (0). Settable by the host.</summary>
        public float length { get; set; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> keyframes = new List<Keyframe>(); // serialized, as Unity keeps a curve's keys in a copy
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get { return keyframes.ToArray(); } set { keyframes = (value ?? new Keyframe[0]).OrderBy(x => x.time).ToList(); } }
        public int length { get { return keyframes.Count; } }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            if (keyframes.Any(x => x.time == key.time)) return -1;
            keyframes.Add(key);
            keyframes = keyframes.OrderBy(x => x.time).ToList();
            return keyframes.IndexOf(key);
        }
        /// <summary>Linear between keys, clamped to the first and last; 0 with no keys.</summary>
        public float Evaluate(float time)
        {
            if (keyframes.Count == 0) return 0f;
            if (time <= keyframes[0].time) return keyframes[0].value;
            if (time >= keyframes[keyframes.Count - 1].time) return keyframes[keyframes.Count - 1].value;
            for (int i = 1; i < keyframes.Count; i++)
                if (time <= keyframes[i].time)
                {
                    var a = keyframes[i - 1]; var b = keyframes[i];
                    var span = b.time - a.time;
                    return span <= 0 ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            return keyframes[keyframes.Count - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)); }
    }
}
