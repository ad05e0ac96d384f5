// Stand-in for InControl.PlayerActionSet, PlayerAction, PlayerOneAxisAction, PlayerTwoAxisAction (InControl input
// package; not rebuilt). Bindings read the stand-in engine's keys, mouse and gamepad controls for real.
using System;
using System.Collections.Generic;

namespace InControl
{
    public class PlayerAction : OneAxisInputControl
    {
        private readonly List<Func<float>> bindings = new List<Func<float>>();

        /// <summary>
        /// InControl exposes Name publicly; here it is internal, so game code can't read it.
        /// </summary>
        internal string Name { get; }

        /// <summary>
        /// InControl's constructor is public and takes the owning set as well as the name; here
        /// only CreatePlayerAction can build an action.
        /// </summary>
        internal PlayerAction(string name) { Name = name; }

        public void AddDefaultBinding(params Key[] keys)
        {
            // Several keys in one binding form a chord: all must be held.
            bindings.Add(() =>
            {
                foreach (var key in keys)
                {
                    if (!InputSource.Key(key)) return 0f;
                }
                return keys.Length > 0 ? 1f : 0f;
            });
        }

        public void AddDefaultBinding(Mouse control) { bindings.Add(() => InputSource.Mouse(control)); }

        public void AddDefaultBinding(InputControlType control)
        {
            var name = control.ToString();
            bindings.Add(() => InputSource.Control(name));
        }

        // The binding with the largest magnitude wins, as in InControl.
        internal void Update()
        {
            float value = 0f;
            foreach (var binding in bindings)
            {
                float v = binding();
                if (Math.Abs(v) > Math.Abs(value)) value = v;
            }
            Commit(value);
        }
    }

    public class PlayerOneAxisAction : OneAxisInputControl
    {
        private readonly PlayerAction negative, positive;

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            negative = negativeAction;
            positive = positiveAction;
        }

        internal void Update() { Commit(positive.thisValue - negative.thisValue); }
    }

    public class PlayerTwoAxisAction : TwoAxisInputControl
    {
        private readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        internal void Update()
        {
            Commit(positiveX.thisValue - negativeX.thisValue, positiveY.thisValue - negativeY.thisValue);
        }
    }

    public abstract class PlayerActionSet
    {
        private readonly List<PlayerAction> actions = new List<PlayerAction>();
        private readonly List<PlayerOneAxisAction> oneAxisActions = new List<PlayerOneAxisAction>();
        private readonly List<PlayerTwoAxisAction> twoAxisActions = new List<PlayerTwoAxisAction>();

        protected PlayerActionSet() { InputManager.AttachPlayerActionSet(this); }

        public PlayerAction CreatePlayerAction(string name)
        {
            var action = new PlayerAction(name);
            actions.Add(action);
            return action;
        }

        public PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            var action = new PlayerOneAxisAction(negativeAction, positiveAction);
            oneAxisActions.Add(action);
            return action;
        }

        public PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeXAction, PlayerAction positiveXAction,
            PlayerAction negativeYAction, PlayerAction positiveYAction)
        {
            var action = new PlayerTwoAxisAction(negativeXAction, positiveXAction, negativeYAction, positiveYAction);
            twoAxisActions.Add(action);
            return action;
        }

        public void Destroy() { InputManager.DetachPlayerActionSet(this); }

        internal void Update()
        {
            foreach (var a in actions) a.Update();
            foreach (var a in oneAxisActions) a.Update();
            foreach (var a in twoAxisActions) a.Update();
        }
    }
}
