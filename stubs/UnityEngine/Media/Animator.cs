// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorControllerParameter and StateMachineBehaviour
// (Unity engine; not rebuilt). Layers are numbered by their states (a state's "layer", 0 by default), each with its
// own current state; transitions are instant; clips set their values as their state is entered and send their
// AnimationEvents as the state's time passes them; the controller is a data asset (AnimatorController.cs).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine.Playables;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Bool;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash => Animator.StringToHash(name);
    }

    /// <summary>
    /// Only the two hashes, length and normalized time are kept here. Unity's AnimatorStateInfo
    /// also has IsName, IsTag, tagHash, loop and speed, and this stub provides none of them.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_Name;
        internal float m_Length;
        internal float m_NormalizedTime;

        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_Name;
        public float length => m_Length;
        public float normalizedTime => m_NormalizedTime;
    }

    /// <summary>
    /// Only the enter, update and exit callbacks exist here. Unity's StateMachineBehaviour also has
    /// OnStateMove, OnStateIK and the state-machine enter and exit callbacks, and this stub never
    /// calls them.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        // Runtime state lives outside the component's fields, so that Instantiate (which copies fields)
        // never shares it between an animator and its clone.
        sealed class State
        {
            public AnimatorStateData data;
            public int fullPath;
            public int shortName;
            public int layer;
            public StateMachineBehaviour[] behaviours;
        }

        sealed class Layer
        {
            public State current;
            public float normalizedTime;
            public bool entered;
            public bool pending;
            public int pendingHash;
            public float pendingTime;
        }

        sealed class Param
        {
            public AnimatorControllerParameter def;
            public float f;
            public int i;
            public bool b;
        }

        sealed class Runtime
        {
            public RuntimeAnimatorController bound;
            public RuntimeAnimatorController source;
            public AnimatorControllerParameter[] paramList = new AnimatorControllerParameter[0];
            public Dictionary<int, Param> parameters = new Dictionary<int, Param>();
            public List<State> states = new List<State>();
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            public SortedDictionary<int, Layer> layers = new SortedDictionary<int, Layer>();
            public int depth;
            public bool resetOnEnable;
            public GraphData graph;
        }

        static readonly ConditionalWeakTable<Animator, Runtime> runtimes = new ConditionalWeakTable<Animator, Runtime>();

        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public bool isInitialized => m_Controller != null && gameObject.activeInHierarchy;

        public AnimatorControllerParameter[] parameters => (AnimatorControllerParameter[])Rt().paramList.Clone();

        public static int StringToHash(string name)
        {
            // CRC-32 of the UTF-8 bytes, as Unity's own StringToHash.
            uint crc = 0xFFFFFFFFu;
            foreach (byte c in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= c;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            return unchecked((int)~crc);
        }

        Runtime Rt()
        {
            Runtime rt = runtimes.GetValue(this, a => new Runtime());
            RuntimeAnimatorController controller = m_Controller;
            if (!ReferenceEquals(rt.bound, controller))
            {
                Bind(rt, controller);
            }
            return rt;
        }

        static RuntimeAnimatorController SourceOf(RuntimeAnimatorController c)
        {
            for (int depth = 0; c is AnimatorOverrideController o && depth < 8; depth++)
            {
                c = o.runtimeAnimatorController;
            }
            return c;
        }

        void Bind(Runtime rt, RuntimeAnimatorController controller)
        {
            rt.bound = controller;
            rt.source = controller == null ? null : SourceOf(controller);
            rt.states.Clear();
            rt.behaviours.Clear();
            rt.parameters.Clear();
            var plist = new List<AnimatorControllerParameter>();
            if (rt.source != null)
            {
                foreach (AnimatorControllerParameter p in rt.source.parameters)
                {
                    if (p != null && !rt.parameters.ContainsKey(p.nameHash))
                    {
                        plist.Add(p);
                        rt.parameters[p.nameHash] = new Param { def = p };
                    }
                }
                foreach (AnimatorStateData d in rt.source.states)
                {
                    if (d == null)
                    {
                        continue;
                    }
                    var s = new State
                    {
                        data = d,
                        fullPath = StringToHash((d.layer == 0 ? "Base Layer." : "Layer " + d.layer + ".") + d.name),
                        shortName = StringToHash(d.name),
                        layer = d.layer,
                        behaviours = new StateMachineBehaviour[d.behaviours?.Count ?? 0]
                    };
                    for (int i = 0; i < s.behaviours.Length; i++)
                    {
                        // Each animator gets its own copies of the state behaviours, as in Unity.
                        StateMachineBehaviour b = d.behaviours[i];
                        s.behaviours[i] = b == null ? null : Instantiate(b);
                        if (s.behaviours[i] != null)
                        {
                            rt.behaviours.Add(s.behaviours[i]);
                        }
                    }
                    rt.states.Add(s);
                }
            }
            rt.paramList = plist.ToArray();
            ResetRuntime(rt);
        }

        void ResetRuntime(Runtime rt)
        {
            foreach (Param p in rt.parameters.Values)
            {
                p.f = p.def.defaultFloat;
                p.i = p.def.defaultInt;
                p.b = p.def.defaultBool;
            }
            rt.layers.Clear();
            foreach (State s in rt.states)
            {
                if (!rt.layers.TryGetValue(s.layer, out Layer l))
                {
                    rt.layers[s.layer] = l = new Layer { current = s };
                }
                if (rt.source.defaultState == s.data.name)
                {
                    l.current = s;
                }
            }
        }

        Layer LayerOf(Runtime rt, int index)
        {
            return rt.layers.TryGetValue(index, out Layer l) ? l : null;
        }

        static State Find(Runtime rt, int hash)
        {
            foreach (State s in rt.states)
            {
                if (s.fullPath == hash || s.shortName == hash)
                {
                    return s;
                }
            }
            return null;
        }

        static State FindByName(Runtime rt, string name)
        {
            foreach (State s in rt.states)
            {
                if (s.data.name == name)
                {
                    return s;
                }
            }
            return null;
        }

        float ClipLength(State s)
        {
            AnimationClip clip = s.data.clip;
            string original = clip != null ? clip.name : s.data.name;
            for (RuntimeAnimatorController c = m_Controller; c is AnimatorOverrideController o; c = o.runtimeAnimatorController)
            {
                AnimationClip over = o.GetOverride(original);
                if (over != null)
                {
                    clip = over;
                    break;
                }
            }
            return Mathf.Max(0f, clip != null ? clip.length : s.data.length);
        }

        float StateLength(State s)
        {
            float len = ClipLength(s);
            float sp = Math.Abs(s.data.speed);
            return sp > 0f ? len / sp : len;
        }

        float Normalized(Layer l)
        {
            return l.current != null && ClipLength(l.current) > 0f ? l.normalizedTime : 1f;
        }

        AnimatorStateInfo Info(Layer l)
        {
            if (l == null || l.current == null)
            {
                return default;
            }
            return new AnimatorStateInfo
            {
                m_FullPath = l.current.fullPath,
                m_Name = l.current.shortName,
                m_Length = StateLength(l.current),
                m_NormalizedTime = Normalized(l)
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Runtime rt = Rt();
            if (layerIndex != 0)
            {
                // A layer index that no state uses gives default info here without any message,
                // whereas Unity logs an invalid layer index error.
                return Info(LayerOf(rt, layerIndex));
            }
            if (rt.graph != null && rt.graph.valid && rt.graph.root != null && rt.graph.root.clip != null)
            {
                PlayableNode n = rt.graph.root;
                float len = n.clip.length;
                int hash = StringToHash(n.clip.name);
                return new AnimatorStateInfo
                {
                    m_FullPath = hash,
                    m_Name = hash,
                    m_Length = len,
                    m_NormalizedTime = len > 0f ? (float)(n.time / len) : 1f
                };
            }
            return Info(LayerOf(rt, 0));
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            // Transitions are instant: there is never a state being blended in.
            return default;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (StateMachineBehaviour b in Rt().behaviours)
            {
                if (b is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        Param Get(int hash, AnimatorControllerParameterType type)
        {
            return Rt().parameters.TryGetValue(hash, out Param p) && p.def.type == type ? p : null;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value)
        {
            // A hash that names no parameter, or names one of another type, is silently ignored in
            // this stub, whereas Unity logs a warning instead; the same holds for SetInteger and
            // SetTrigger.
            Param p = Get(id, AnimatorControllerParameterType.Bool);
            if (p != null)
            {
                p.b = value;
            }
        }

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value)
        {
            Param p = Get(id, AnimatorControllerParameterType.Int);
            if (p != null)
            {
                p.i = value;
            }
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            Param p = Get(id, AnimatorControllerParameterType.Trigger);
            if (p != null)
            {
                p.b = true;
            }
        }

        /// <summary>
        /// Only the hash overload exists here; Unity also has ResetTrigger(string).
        /// </summary>
        public void ResetTrigger(int id)
        {
            Param p = Get(id, AnimatorControllerParameterType.Trigger);
            if (p != null)
            {
                p.b = false;
            }
        }

        /// <summary>
        /// An unknown hash is still stored as pending and is dropped without a message at the next
        /// evaluation, whereas Unity logs a warning that the state could not be found. Unity's Play
        /// overloads that take a state name are absent here.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Runtime rt = Rt();
            State target = stateNameHash == 0 ? null : Find(rt, stateNameHash);
            Layer l = LayerOf(rt, layer >= 0 ? layer : target?.layer ?? 0);
            if (l == null)
            {
                return;
            }
            l.pending = true;
            l.pendingHash = stateNameHash;
            l.pendingTime = normalizedTime;
        }

        public void Rebind()
        {
            ResetRuntime(Rt());
        }

        public void StopPlayback()
        {
            // Ends recorder playback mode; this stand-in has no recorder, so there is nothing to stop.
        }

        public void Update(float deltaTime)
        {
            Evaluate(deltaTime);
        }

        void Update()
        {
            Evaluate(Time.deltaTime);
        }

        void OnEnable()
        {
            Runtime rt = Rt();
            if (rt.resetOnEnable)
            {
                rt.resetOnEnable = false;
                ResetRuntime(rt);
            }
        }

        void OnDisable()
        {
            // Unity's default (keepAnimatorStateOnDisable = false): state and parameters reset on re-enable.
            Rt().resetOnEnable = true;
        }

        internal void AttachGraph(GraphData graph)
        {
            Rt().graph = graph;
        }

        internal void DetachGraph(GraphData graph)
        {
            Runtime rt = Rt();
            if (rt.graph == graph)
            {
                rt.graph = null;
            }
        }

        void Evaluate(float deltaTime)
        {
            Runtime rt = Rt();
            // A state callback may update the animator again (SetTriggerInstant), as Unity allows; the depth bounds a loop.
            if (rt.depth > 2)
            {
                return;
            }
            float dt = deltaTime * m_Speed;
            if (float.IsNaN(dt) || float.IsInfinity(dt))
            {
                dt = 0f;
            }
            GraphData g = rt.graph;
            if (g != null)
            {
                if (!g.valid)
                {
                    rt.graph = null;
                }
                else
                {
                    if (g.playing && g.root != null)
                    {
                        g.root.time += deltaTime * g.root.speed;
                    }
                    return;
                }
            }
            rt.depth++;
            try
            {
                foreach (Layer layer in new List<Layer>(rt.layers.Values))
                {
                    Evaluate(rt, layer, dt);
                }
            }
            finally
            {
                rt.depth--;
            }
        }

        void Evaluate(Runtime rt, Layer l, float dt)
        {
            if (l.pending)
            {
                l.pending = false;
                State target = l.pendingHash == 0 ? l.current : Find(rt, l.pendingHash);
                if (target != null && target.layer == l.current.layer)
                {
                    float start = float.IsNegativeInfinity(l.pendingTime) ? (target == l.current ? l.normalizedTime : 0f) : l.pendingTime;
                    if (target == l.current && l.entered)
                    {
                        l.normalizedTime = start;
                    }
                    else
                    {
                        Go(l, target, start);
                    }
                }
            }
            bool justEntered = false;
            if (!l.entered)
            {
                Go(l, l.current, l.normalizedTime);
                justEntered = true;
            }
            float len = StateLength(l.current);
            float before = l.normalizedTime;
            if (len > 0f)
            {
                l.normalizedTime += dt * Math.Sign(l.current.data.speed) / len;
            }
            float clipLength = ClipLength(l.current);
            l.current.data.clip?.Fire(gameObject, before * clipLength, l.normalizedTime * clipLength);
            for (int guard = 0; guard < 16 && l.current != null; guard++)
            {
                AnimatorTransitionData t = FindTransition(rt, l);
                if (t == null)
                {
                    break;
                }
                Consume(rt, t);
                Go(l, FindByName(rt, t.to), 0f);
                justEntered = true;
            }
            if (!justEntered && l.current != null)
            {
                AnimatorStateInfo info = Info(l);
                foreach (StateMachineBehaviour b in l.current.behaviours)
                {
                    if (b != null)
                    {
                        b.OnStateUpdate(this, info, l.current.layer);
                    }
                }
            }
        }

        void Go(Layer l, State to, float normalizedTime)
        {
            State from = l.current;
            bool exit = l.entered && from != null;
            AnimatorStateInfo old = Info(l);
            l.current = to;
            l.normalizedTime = normalizedTime;
            l.entered = true;
            if (exit)
            {
                foreach (StateMachineBehaviour b in from.behaviours)
                {
                    if (b != null)
                    {
                        b.OnStateExit(this, old, from.layer);
                    }
                }
            }
            to.data.clip?.Apply(gameObject);
            AnimatorStateInfo info = Info(l);
            foreach (StateMachineBehaviour b in to.behaviours)
            {
                if (b != null)
                {
                    b.OnStateEnter(this, info, to.layer);
                }
            }
        }

        AnimatorTransitionData FindTransition(Runtime rt, Layer l)
        {
            List<AnimatorTransitionData> all = rt.source.transitions;
            if (all == null)
            {
                return null;
            }
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (AnimatorTransitionData t in all)
                {
                    if (t == null)
                    {
                        continue;
                    }
                    bool any = string.IsNullOrEmpty(t.from) || t.from == "Any";
                    if (any != (pass == 0) || (!any && t.from != l.current.data.name))
                    {
                        continue;
                    }
                    State to = FindByName(rt, t.to);
                    if (to == null || to.layer != l.current.layer || (any && to == l.current && !t.canTransitionToSelf))
                    {
                        continue;
                    }
                    if (t.hasExitTime && Normalized(l) < t.exitTime)
                    {
                        continue;
                    }
                    if ((t.conditions == null || t.conditions.Count == 0) && !t.hasExitTime)
                    {
                        continue;
                    }
                    if (Holds(rt, t))
                    {
                        return t;
                    }
                }
            }
            return null;
        }

        static bool Holds(Runtime rt, AnimatorTransitionData t)
        {
            if (t.conditions == null)
            {
                return true;
            }
            foreach (AnimatorConditionData c in t.conditions)
            {
                if (c == null)
                {
                    continue;
                }
                if (!rt.parameters.TryGetValue(StringToHash(c.parameter), out Param p))
                {
                    return false;
                }
                float v = p.def.type == AnimatorControllerParameterType.Float ? p.f : p.i;
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = p.b; break;
                    case AnimatorConditionMode.IfNot: ok = !p.b; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.threshold; break;
                    case AnimatorConditionMode.NotEqual: ok = v != c.threshold; break;
                    default: ok = false; break;
                }
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }

        static void Consume(Runtime rt, AnimatorTransitionData t)
        {
            if (t.conditions == null)
            {
                return;
            }
            foreach (AnimatorConditionData c in t.conditions)
            {
                if (c != null && rt.parameters.TryGetValue(StringToHash(c.parameter), out Param p) && p.def.type == AnimatorControllerParameterType.Trigger)
                {
                    p.b = false;
                }
            }
        }
    }
}
