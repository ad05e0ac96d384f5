// Stand-in for UnityEngine.RuntimeAnimatorController, AnimatorOverrideController, Motion, AnimationClip and
// Animation (Unity engine; not rebuilt). A controller is a data asset loaded from JSON by Resources:
// {"$type": "RuntimeAnimatorController", "name": "...", "defaultState": "Idle",
//  "parameters": [{"name": "Open", "type": "Bool", "defaultBool": false}],
//  "states": [{"name": "Idle", "layer": 0, "length": 1, "speed": 1, "clip": null, "behaviours": [{"$type": "SomeBehaviour"}]}],
//  "transitions": [{"from": "Any", "to": "Idle", "conditions": [{"mode": "If", "parameter": "Open", "threshold": 0}],
//                   "hasExitTime": false, "exitTime": 1, "canTransitionToSelf": false}]}
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] internal List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        [SerializeField] internal List<StandIn.AnimatorStateData> states = new List<StandIn.AnimatorStateData>();
        [SerializeField] internal List<StandIn.AnimatorTransitionData> transitions = new List<StandIn.AnimatorTransitionData>();
        [SerializeField] internal string defaultState = "";
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        [SerializeField] internal RuntimeAnimatorController runtimeAnimatorController;
        [SerializeField] internal List<StandIn.AnimationClipOverride> overrides = new List<StandIn.AnimationClipOverride>();

        internal AnimationClip GetOverride(string original)
        {
            if (overrides != null)
            {
                foreach (StandIn.AnimationClipOverride o in overrides)
                {
                    if (o != null && o.original == original && o.clip != null)
                    {
                        return o.clip;
                    }
                }
            }
            return null;
        }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip over = GetOverride(name);
                if (over != null)
                {
                    return over;
                }
                RuntimeAnimatorController c = runtimeAnimatorController;
                if (c is AnimatorOverrideController o)
                {
                    return o[name];
                }
                if (c != null && c.states != null)
                {
                    foreach (StandIn.AnimatorStateData s in c.states)
                    {
                        if (s != null && s.clip != null && s.clip.name == name)
                        {
                            return s.clip;
                        }
                    }
                }
                return null;
            }
            set
            {
                if (overrides == null)
                {
                    overrides = new List<StandIn.AnimationClipOverride>();
                }
                overrides.RemoveAll(o => o == null || o.original == name);
                if (value != null)
                {
                    overrides.Add(new StandIn.AnimationClipOverride { original = name, clip = value });
                }
            }
        }
    }

    public class Motion : Object
    {
        public float averageDuration => this is AnimationClip c ? c.length : 0f;

        public bool isLooping => this is AnimationClip c && c.loop;
    }

    public sealed class AnimationClip : Motion
    {
        // Data: {"$type": "AnimationClip", "name": "Attack", "length": 0.5, "loop": false,
        //        "values": [{"path": "Child/Grandchild", "component": "CanvasGroup", "property": "alpha", "value": 1}],
        //        "events": [{"time": 0.5, "functionName": "Hit"}]}
        // The values are the clip's animated properties, set on the animator's object (or the child at "path") when
        // its state is entered ("GameObject" "active" sets the object's active flag, as Unity's clips animate IsActive,
        // so a clip may show an object that is off). The events are its AnimationEvents: at their time in the state the method is called
        // by name on the animator's object, as SendMessage does.
        public float length = 1f;
        [SerializeField] internal bool loop;
        [SerializeField] internal List<StandIn.AnimatedValue> values = new List<StandIn.AnimatedValue>();
        [SerializeField] internal List<StandIn.AnimationEventData> events = new List<StandIn.AnimationEventData>();

        // Sends the events whose time lies in [from, to) seconds of the clip.
        internal void Fire(GameObject target, float from, float to)
        {
            foreach (StandIn.AnimationEventData e in events)
            {
                if (e.time >= from && e.time < to)
                {
                    target.SendMessage(e.functionName);
                }
            }
        }

        internal void Apply(GameObject target)
        {
            foreach (StandIn.AnimatedValue v in values)
            {
                Transform at = target.transform;
                foreach (string part in (v.path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries))
                {
                    at = at?.children.Find(c => c.gameObject.name == part);
                }
                if (at != null && v.component == "GameObject")
                {
                    at.gameObject.SetActive(v.value != 0f);
                    continue;
                }
                foreach (Component c in at != null ? at.gameObject.components : new List<Component>())
                {
                    if (c.GetType().Name != v.component)
                    {
                        continue;
                    }
                    var p = c.GetType().GetProperty(v.property);
                    object value = p.PropertyType == typeof(bool) ? v.value != 0f : (object)v.value;
                    p.SetValue(c, value);
                }
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        // The default clip (Unity's "Animation" field); plays for its length on the frame clock.
        [SerializeField] internal AnimationClip clip;
        internal bool playing;
        internal float time;

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            playing = true;
            time = 0f;
            return true;
        }

        void Update()
        {
            if (!playing)
            {
                return;
            }
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                if (clip.loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    playing = false;
                    time = 0f;
                }
            }
        }

        void OnDisable()
        {
            playing = false;
        }
    }
}

namespace UnityEngine.StandIn
{
    internal enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    [Serializable]
    internal class AnimatorStateData
    {
        public string name = "";
        public int layer;
        public float length;
        public float speed = 1f;
        public AnimationClip clip;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    [Serializable]
    internal class AnimatorConditionData
    {
        public AnimatorConditionMode mode = AnimatorConditionMode.If;
        public string parameter = "";
        public float threshold;
    }

    [Serializable]
    internal class AnimatorTransitionData
    {
        public string from = "Any";
        public string to = "";
        public List<AnimatorConditionData> conditions = new List<AnimatorConditionData>();
        public bool hasExitTime;
        public float exitTime = 1f;
        public bool canTransitionToSelf;
    }

    [Serializable]
    internal class AnimatedValue
    {
        public string path = "";
        public string component = "";
        public string property = "";
        public float value;
    }

    [Serializable]
    internal class AnimationEventData
    {
        public float time;
        public string functionName = "";
    }

    [Serializable]
    internal class AnimationClipOverride
    {
        public string original = "";
        public AnimationClip clip;
    }
}
