// Stand-in for Unity's Animator and its controller (UnityEngine.AnimationModule). No poses are
// computed: an Animator keeps its parameters and runs a plain state machine of named states,
// advanced once a frame after LateUpdate by the scaled frame time. A state may have a
// length and a state that follows when that length has run; transitions fire on a trigger (which
// they consume) or on a condition; a trigger that names a state and no transition goes there from
// any state. Entering and leaving a state calls OnStateEnter/OnStateExit of its
// StateMachineBehaviours (and of those added for every state), staying calls OnStateUpdate.
// A state's clip events send their message to the animator's object when the state's time passes
// theirs. The controller's content is set up by scene and prefab builders through the non-Unity
// methods AddState, AddTransition, AddBehaviour and AddEvent; the first state added is the default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }

        public bool IsName(string name) { return name == this.name || name == "Base Layer." + this.name; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        sealed class State
        {
            public string Name, Next;
            public float Length;
            public readonly List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
            public readonly List<KeyValuePair<float, KeyValuePair<string, object>>> Events = new List<KeyValuePair<float, KeyValuePair<string, object>>>();
        }

        sealed class Transition
        {
            public string From, To, Trigger;
            public Func<Animator, bool> When;
        }

        /// <summary>The controller's states and this animator's run-time state.</summary>
        sealed class Machine
        {
            public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
            public readonly HashSet<string> triggers = new HashSet<string>();
            public readonly List<State> states = new List<State>();
            public readonly List<Transition> transitions = new List<Transition>();
            public readonly List<StateMachineBehaviour> everyState = new List<StateMachineBehaviour>();
            public State current;
            public float stateTime;
            public string pending;

            /// <summary>For a clone: the same controller with behaviours of its own, starting afresh.</summary>
            public Machine Copy()
            {
                var m = new Machine();
                m.transitions.AddRange(transitions);
                foreach (StateMachineBehaviour b in everyState) m.everyState.Add(Instantiate(b));
                foreach (State s in states)
                {
                    var copy = new State { Name = s.Name, Length = s.Length, Next = s.Next };
                    copy.Events.AddRange(s.Events);
                    foreach (StateMachineBehaviour b in s.Behaviours) copy.Behaviours.Add(Instantiate(b));
                    m.states.Add(copy);
                }
                return m;
            }
        }

        Machine own = new Machine();
        int ownerId;
        static bool hooked;

        /// <summary>Object.Instantiate copies the fields, so a clone first finds the original's machine and makes its own copy.</summary>
        Machine machine
        {
            get
            {
                if (ownerId != GetInstanceID())
                {
                    if (ownerId != 0) own = own.Copy();
                    ownerId = GetInstanceID();
                }
                return own;
            }
        }

        public Animator()
        {
            if (hooked) return;
            hooked = true;
            Engine.AfterLateUpdate += () =>
            {
                // As in Unity, a behaviour's or receiver's exception is logged and the frame goes on.
                foreach (Animator a in FindObjectsOfType<Animator>())
                    if (a.isActiveAndEnabled)
                        try { a.Advance(Time.deltaTime); }
                        catch (Exception e) { Debug.LogException(e); }
            };
        }

        // ---- parameters -------------------------------------------------------------------

        public void SetTrigger(string name) { machine.triggers.Add(name); }
        public void ResetTrigger(string name) { machine.triggers.Remove(name); }
        public void SetBool(string name, bool value) { machine.parameters[name] = value; }
        public bool GetBool(string name) { return machine.parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { machine.parameters[name] = value; }
        public int GetInteger(string name) { return machine.parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { machine.parameters[name] = value; }
        public float GetFloat(string name) { return machine.parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        // ---- states -----------------------------------------------------------------------

        /// <summary>Goes to the state at the next animator update.</summary>
        public void Play(string stateName) { machine.pending = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (machine.current == null) return new AnimatorStateInfo { name = "" };
            return new AnimatorStateInfo
            {
                name = machine.current.Name,
                length = machine.current.Length,
                normalizedTime = machine.current.Length > 0f ? machine.stateTime / machine.current.Length : 0f
            };
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            T[] all = GetBehaviours<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var found = new List<T>();
            foreach (StateMachineBehaviour b in machine.everyState) if (b is T t) found.Add(t);
            foreach (State s in machine.states)
                foreach (StateMachineBehaviour b in s.Behaviours) if (b is T t) found.Add(t);
            return found.ToArray();
        }

        // ---- the controller's content (not Unity API: what the editor's controller asset holds) ----

        /// <summary>Adds a state; after `length` seconds in it the animator goes on to `next`, if given.</summary>
        public void AddState(string name, float length = 0f, string next = null)
        {
            machine.states.Add(new State { Name = name, Length = length, Next = next });
        }

        /// <summary>A transition from state `from` (null: any state) to `to` when `trigger` is set.</summary>
        public void AddTransition(string from, string to, string trigger)
        {
            machine.transitions.Add(new Transition { From = from, To = to, Trigger = trigger });
        }

        /// <summary>A transition from state `from` (null: any state) to `to` while `when` holds.</summary>
        public void AddTransition(string from, string to, Func<Animator, bool> when)
        {
            machine.transitions.Add(new Transition { From = from, To = to, When = when });
        }

        /// <summary>
        /// An animation event of the state's clip: `time` seconds into the state the animator's
        /// object gets the message functionName(parameter), as Unity sends clip events.
        /// </summary>
        public void AddEvent(string stateName, float time, string functionName, object parameter = null)
        {
            Find(stateName).Events.Add(new KeyValuePair<float, KeyValuePair<string, object>>(time, new KeyValuePair<string, object>(functionName, parameter)));
        }

        /// <summary>Attaches a behaviour to the named state, or to every state when stateName is null.</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            if (stateName == null) machine.everyState.Add(behaviour);
            else Find(stateName).Behaviours.Add(behaviour);
        }

        State Find(string name)
        {
            State s = machine.states.Find(x => x.Name == name);
            if (s == null) throw new ArgumentException("Animator has no state " + name);
            return s;
        }

        /// <summary>One animator update: at most one change of state, else time runs on.</summary>
        internal void Advance(float dt)
        {
            if (machine.current == null && machine.pending == null)
            {
                if (machine.states.Count > 0) Enter(machine.states[0]);
                return;
            }
            if (machine.pending != null)
            {
                State target = machine.states.Find(x => x.Name == machine.pending);
                machine.pending = null;
                if (target != null) { Enter(target); return; }
                Debug.LogWarning("Animator.Play: state could not be found");
            }
            foreach (Transition t in machine.transitions)
            {
                if (t.From != null && (machine.current == null || t.From != machine.current.Name)) continue;
                if (t.Trigger != null ? !machine.triggers.Remove(t.Trigger) : !t.When(this)) continue;
                Enter(Find(t.To));
                return;
            }
            foreach (State s in machine.states)
            {
                if (machine.triggers.Contains(s.Name) && !machine.transitions.Exists(t => t.Trigger == s.Name))
                {
                    machine.triggers.Remove(s.Name);
                    Enter(s);
                    return;
                }
            }
            if (machine.current == null) return;
            State state = machine.current;
            float from = machine.stateTime;
            machine.stateTime += dt;
            FireEvents(state, from, machine.stateTime);
            if (machine.current != state) return;
            if (machine.current.Next != null && machine.current.Length > 0f && machine.stateTime >= machine.current.Length)
            {
                Enter(Find(machine.current.Next));
                return;
            }
            foreach (StateMachineBehaviour b in Behaviours(machine.current)) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
        }

        void Enter(State next)
        {
            if (machine.current != null)
            {
                AnimatorStateInfo left = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in Behaviours(machine.current)) b.OnStateExit(this, left, 0);
            }
            machine.current = next;
            machine.stateTime = 0f;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour b in Behaviours(next)) b.OnStateEnter(this, info, 0);
            if (machine.current == next) FireEvents(next, float.NegativeInfinity, 0f);
        }

        /// <summary>Sends the state's events whose time lies in (from, to].</summary>
        void FireEvents(State state, float from, float to)
        {
            foreach (var e in state.Events.ToArray())
                if (e.Key > from && e.Key <= to && machine.current == state && isActiveAndEnabled)
                    gameObject.SendMessage(e.Value.Key, e.Value.Value, SendMessageOptions.RequireReceiver);
        }

        List<StateMachineBehaviour> Behaviours(State s)
        {
            var list = new List<StateMachineBehaviour>(machine.everyState);
            list.AddRange(s.Behaviours);
            return list;
        }
    }
}
