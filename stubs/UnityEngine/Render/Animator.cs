// Stand-in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour and AnimatorControllerPlayable: parameters are kept; a trigger moves the animator into the state of that name at its next update (after Update), calling the state behaviours the host added; nothing is animated.
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string name;
        internal float time;
        internal float stateLength;

        public bool IsName(string stateName) { return stateName == name; }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, AnimatorControllerPlayable controller) { }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();

        static Animator()
        {
            Engine.AfterUpdate += UpdateAll;
            Engine.Resetting += live.Clear;
        }

        // Runtime state is not carried over by Instantiate (a clone starts fresh, as in Unity).
        [System.NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
        [System.NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [System.NonSerialized] List<string> triggers = new List<string>();
        [System.NonSerialized] AnimatorStateInfo state = new AnimatorStateInfo { name = "" };
        // The host's behaviours and state lengths stand for the controller asset; a clone gets its
        // own copies of the behaviours when it first uses them.
        List<KeyValuePair<string, StateMachineBehaviour>> behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        [System.NonSerialized] Animator behavioursOwner;
        Dictionary<string, float> lengths = new Dictionary<string, float>();

        public float speed = 1f;

        public Animator()
        {
            live.Add(this);
        }

        List<KeyValuePair<string, StateMachineBehaviour>> Behaviours
        {
            get
            {
                if (!ReferenceEquals(behavioursOwner, this))
                {
                    List<KeyValuePair<string, StateMachineBehaviour>> own = new List<KeyValuePair<string, StateMachineBehaviour>>();
                    foreach (KeyValuePair<string, StateMachineBehaviour> b in behaviours)
                    {
                        own.Add(new KeyValuePair<string, StateMachineBehaviour>(b.Key, Object.Instantiate(b.Value)));
                    }
                    behaviours = own;
                    behavioursOwner = this;
                }
                return behaviours;
            }
        }

        public void SetTrigger(string name) { triggers.Remove(name); triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return state; }

        // Host side: a behaviour for the named state, or for every state when the name is null.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            Behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(stateName, behaviour));
        }

        // Host side: the state's clip length in seconds; the state then ends by itself after that
        // long (scaled by speed) and the animator goes back to the entry state "".
        public void SetStateLength(string stateName, float seconds) { lengths[stateName] = seconds; }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            List<T> found = new List<T>();
            foreach (KeyValuePair<string, StateMachineBehaviour> b in Behaviours)
            {
                if (b.Value is T t) found.Add(t);
            }
            return found.ToArray();
        }

        static void UpdateAll()
        {
            foreach (Animator a in live.ToArray())
            {
                if (a == null)
                {
                    live.Remove(a);
                }
                else if (a.enabled && a.gameObject.activeInHierarchy)
                {
                    a.Tick(Time.deltaTime * a.speed);
                }
            }
        }

        // The entry state "" has no behaviours.
        List<StateMachineBehaviour> For(string stateName)
        {
            List<StateMachineBehaviour> list = new List<StateMachineBehaviour>();
            if (stateName == "") return list;
            foreach (KeyValuePair<string, StateMachineBehaviour> b in Behaviours)
            {
                if (b.Key == null || b.Key == stateName) list.Add(b.Value);
            }
            return list;
        }

        // Each behaviour call runs on its own; an exception is logged and stops only that call.
        void Send(string stateName, System.Action<StateMachineBehaviour> call)
        {
            foreach (StateMachineBehaviour b in For(stateName))
            {
                try
                {
                    call(b);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        void Enter(string stateName)
        {
            AnimatorStateInfo old = state;
            Send(old.name, b =>
            {
                b.OnStateExit(this, old, 0);
                b.OnStateExit(this, old, 0, default(AnimatorControllerPlayable));
            });
            float length;
            lengths.TryGetValue(stateName, out length);
            state = new AnimatorStateInfo { name = stateName, time = 0f, stateLength = length };
            AnimatorStateInfo now = state;
            Send(stateName, b => b.OnStateEnter(this, now, 0));
        }

        void Tick(float dt)
        {
            if (triggers.Count > 0)
            {
                string next = triggers[triggers.Count - 1];
                triggers.Clear();
                Enter(next);
            }
            else
            {
                state.time += dt;
                if (state.stateLength > 0f && state.time >= state.stateLength)
                {
                    Enter("");
                }
            }
        }
    }
}

namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
    }
}
