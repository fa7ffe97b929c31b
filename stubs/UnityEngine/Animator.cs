// Stand-in for the Unity engine: Animator with a state machine the host describes in code (in place of controller assets).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        /// <summary>
        /// Compares only the plain state name, unlike Unity, where IsName also accepts the
        /// layer-qualified path such as "Base Layer.Idle"; that path gives false here.
        /// </summary>
        public bool IsName(string name) { return this.name == name; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        class State { public string name; public float length; public StateMachineBehaviour[] behaviours; }
        class Transition { public string from, to, trigger, boolName; public bool boolValue, atEnd; }

        readonly Dictionary<string, State> states = new Dictionary<string, State>();
        readonly List<Transition> transitions = new List<Transition>();
        Dictionary<string, object> values = new Dictionary<string, object>();
        State first, current, next;
        float time;

        /// <summary>Host: adds a state; the first one added is the default state, entered on the first update.</summary>
        public void AddState(string name, float length, params StateMachineBehaviour[] behaviours)
        {
            State s = new State { name = name, length = length, behaviours = behaviours };
            if (first == null) next = first = s;
            states[name] = s;
        }

        /// <summary>Host: adds a transition ("Any State" as from allowed); it fires when all its given conditions hold.</summary>
        public void AddTransition(string from, string to, string trigger = null, string boolName = null, bool boolValue = true, bool atEnd = false)
        {
            transitions.Add(new Transition { from = from, to = to, trigger = trigger, boolName = boolName, boolValue = boolValue, atEnd = atEnd });
        }

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetTrigger(string name) { values[name] = true; }
        public void ResetTrigger(string name) { values.Remove(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public bool GetBool(string name) { return Get<bool>(name); }
        /// <summary>
        /// A name never set silently gives 0 or false here, whereas Unity logs a warning for a
        /// parameter its controller does not define.
        /// </summary>
        T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T ? (T)v : default(T); }

        /// <summary>Goes to the state on the next update; a state already playing is not restarted.</summary>
        public void Play(string stateName)
        {
            if (states.TryGetValue(stateName, out State s)) next = s == current ? null : s;
        }

        /// <summary>
        /// layerIndex is ignored and the single state machine answers, whereas Unity returns the
        /// state of the layer asked for.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) return default;
            return new AnimatorStateInfo { name = current.name, length = current.length, normalizedTime = current.length > 0f ? time / current.length : 1f };
        }

        void Switch(State s)
        {
            if (current != null) Notify(false);
            current = s;
            time = 0f;
            Notify(true);
        }

        // An exception in a behaviour is logged and passed over, as for the scripts' messages.
        void Notify(bool enter)
        {
            foreach (StateMachineBehaviour b in current.behaviours)
            {
                try
                {
                    if (enter) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
                    else b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
                }
                catch (System.Exception e) { EngineLoop.errors.Add(e); Debug.LogError(e); }
            }
        }

        bool Holds(Transition t)
        {
            if (t.trigger != null && !GetBool(t.trigger)) return false;
            if (t.boolName != null && GetBool(t.boolName) != t.boolValue) return false;
            return !t.atEnd || GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        }

        void Step(float dt)
        {
            if (next != null) { State s = next; next = null; Switch(s); }
            if (current == null) return;
            time += dt;
            Transition fired = transitions.Find(t => t.from == "Any State" && t.to != current.name && Holds(t))
                ?? transitions.Find(t => t.from == current.name && Holds(t));
            if (fired == null) return;
            if (fired.trigger != null) values.Remove(fired.trigger);
            Switch(states[fired.to]);
        }

        // An instantiated copy starts afresh, as in Unity: default state, no parameters set.
        internal override void OnCloned(System.Func<object, object> remap)
        {
            values = new Dictionary<string, object>();
            current = null;
            next = first;
            time = 0f;
        }

        internal static void UpdateAll(float dt)
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
                if (a != null && a.isActiveAndEnabled) a.Step(dt);
        }
    }
}
