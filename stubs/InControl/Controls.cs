// Stand-in for InControl.OneAxisInputControl and InControl.TwoAxisInputControl (InControl input package; not rebuilt).
// A control holds this frame's and last frame's value; InputManager commits every control once per frame.
using System;
using UnityEngine;

namespace InControl
{
    public class OneAxisInputControl
    {
        internal const float FirstRepeatDelay = 0.8f;
        internal const float RepeatDelay = 0.1f;

        internal float stateThreshold;
        internal float thisValue, lastValue;
        internal bool thisState, lastState, repeated;
        private float repeatTimer;
        private bool enabled = true;

        public bool Enabled { get { return enabled; } set { enabled = value; } }
        public float Value { get { InputManager.Sync(); return thisValue; } }
        public bool IsPressed { get { InputManager.Sync(); return thisState; } }
        public bool WasPressed { get { InputManager.Sync(); return thisState && !lastState; } }
        public bool WasReleased { get { InputManager.Sync(); return !thisState && lastState; } }
        public bool WasRepeated { get { InputManager.Sync(); return repeated; } }

        internal void Commit(float value)
        {
            if (!enabled)
            {
                value = 0f;
            }
            lastValue = thisValue;
            lastState = thisState;
            thisValue = value;
            thisState = Math.Abs(value) > stateThreshold;
            repeated = false;
            if (thisState && lastState)
            {
                repeatTimer -= Time.unscaledDeltaTime;
                if (repeatTimer <= 0f)
                {
                    repeated = true;
                    repeatTimer = RepeatDelay;
                }
            }
            else if (thisState)
            {
                repeatTimer = FirstRepeatDelay;
            }
        }
    }

    public class TwoAxisInputControl
    {
        private Vector2 thisValue, lastValue;
        private bool thisState, lastState;

        public OneAxisInputControl Left { get; } = new OneAxisInputControl();
        public OneAxisInputControl Right { get; } = new OneAxisInputControl();
        public OneAxisInputControl Up { get; } = new OneAxisInputControl();
        public OneAxisInputControl Down { get; } = new OneAxisInputControl();

        public float StateThreshold
        {
            set { Left.stateThreshold = Right.stateThreshold = Up.stateThreshold = Down.stateThreshold = value; }
        }

        public Vector2 Value { get { InputManager.Sync(); return thisValue; } }
        public bool HasChanged { get { InputManager.Sync(); return thisValue != lastValue; } }
        public bool WasPressed { get { InputManager.Sync(); return thisState && !lastState; } }

        /// <summary>
        /// A null control converts to false in this stub, unlike InControl, which reads the state
        /// straight from the instance and so throws on null.
        /// </summary>
        public static implicit operator bool(TwoAxisInputControl control)
        {
            InputManager.Sync();
            return control != null && control.thisState;
        }

        // A disabled side reads 0 (its Commit zeroes it).
        internal void Commit(float x, float y)
        {
            Left.Commit(Math.Max(0f, -x));
            Right.Commit(Math.Max(0f, x));
            Up.Commit(Math.Max(0f, y));
            Down.Commit(Math.Max(0f, -y));
            lastValue = thisValue;
            lastState = thisState;
            thisValue = new Vector2(Right.thisValue - Left.thisValue, Up.thisValue - Down.thisValue);
            thisState = Left.thisState || Right.thisState || Up.thisState || Down.thisState;
        }
    }
}
