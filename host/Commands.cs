// The host's input commands (no Unity counterpart): typed lines become player input on the stand-in engine,
// and `screen` prints what the player sees. Used by the program and by the tests alike.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    public sealed class CommandRunner
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly TextWriter output;

        public CommandRunner(TextWriter output)
        {
            this.output = output;
        }

        public float SettleSeconds { get; set; } = 1f;
        public bool Ended { get; private set; }
        public string LastScreen { get; private set; } = "";

        // What Unity's player does at launch: the paths, the scenes, the first scene. Booting again in the same
        // process (tests) starts from a reset engine and empty game message tables, as a new process would.
        public void Boot(string persistentDataPath = null)
        {
            Engine.Reset();
            foreach (Type messages in typeof(GameManager).Assembly.GetTypes().Where(t => t.IsEnum && t.Name.EndsWith("Messages", StringComparison.Ordinal)))
            {
                var delegates = typeof(AbstractMessenger<>).MakeGenericType(messages).GetField("delegates")?.GetValue(null) as IDictionary;
                delegates?.Clear();
            }
            GameScenes.Register(persistentDataPath);
            SceneManager.LoadScene(GameScenes.FirstScene);
            Ended = false;
        }

        public void Run(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                if (Ended)
                {
                    break;
                }
                Execute(line);
            }
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
            {
                return;
            }
            output.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            float settle = SettleSeconds;
            switch (command)
            {
                case "click":
                    Click(arg);
                    break;
                case "press":
                    Press(arg);
                    break;
                case "tile":
                    output.WriteLine("tile: no battle grid to point at yet");
                    settle = 0f;
                    break;
                case "wait":
                    if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out settle))
                    {
                        output.WriteLine("wait: seconds expected");
                        settle = 0f;
                    }
                    break;
                case "screen":
                    output.Write(Screen());
                    settle = 0f;
                    break;
                case "quit":
                    Ended = true;
                    return;
                default:
                    output.WriteLine("unknown command '" + command + "' (click, press, tile, wait, screen, quit)");
                    settle = 0f;
                    break;
            }
            Engine.RunUntil(() => Engine.QuitRequested, settle);
            if (Engine.QuitRequested)
            {
                Ended = true;
                output.WriteLine("(the game quit: Application.Quit)");
            }
        }

        // `click <name> <n>`: the n-th active object of that name with a selectable (clones share their prefab's name).
        void Click(string name)
        {
            int space = name.LastIndexOf(' ');
            GameObject go = space > 0 && int.TryParse(name.Substring(space + 1), out int n)
                ? Engine.GameObjects().Where(g => g.name == name.Substring(0, space) && g.activeInHierarchy && g.GetComponent<Selectable>()).Skip(n - 1).FirstOrDefault()
                : Engine.FindUI(name);
            if (go == null)
            {
                output.WriteLine("click: no active button or selectable named '" + name + "'");
            }
            else
            {
                GameObject taken = Engine.ClickAt(go);
                if (taken == null)
                {
                    output.WriteLine("click: '" + name + "' did not respond (not interactable)");
                }
                else if (!Within(taken.transform, go.transform))
                {
                    output.WriteLine("click: '" + name + "' is covered by '" + taken.name + "', which took the click");
                }
            }
        }

        static bool Within(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        // An action of the game's InControl action sets (by action or field name), else a KeyCode, else a gamepad control,
        // else the first action whose name starts so.
        void Press(string name)
        {
            Action press = FindAction(name, false);
            if (press != null)
            {
                press();
            }
            else if (!name.All(char.IsDigit) && Enum.TryParse(name, true, out KeyCode key))
            {
                Engine.PressKey(key);
            }
            else if (!name.All(char.IsDigit) && Enum.TryParse(name, true, out InputControlType control))
            {
                Engine.PressControl(control.ToString());
            }
            else if ((press = FindAction(name, true)) != null)
            {
                press();
            }
            else
            {
                output.WriteLine("press: no action, key or control named '" + name + "'");
            }
        }

        static Action FindAction(string name, bool byPrefix)
        {
            var actions = new List<(string field, string actionName, PlayerAction action)>();
            foreach (Component c in Engine.LiveComponents())
            {
                foreach (object set in FieldValues(c).OfType<PlayerActionSet>())
                {
                    foreach (FieldInfo f in set.GetType().GetFields(AnyInstance).Where(f => f.FieldType == typeof(PlayerAction)))
                    {
                        var action = (PlayerAction)f.GetValue(set);
                        string actionName = typeof(PlayerAction).GetProperty("Name", AnyInstance)?.GetValue(action) as string;
                        actions.Add((f.Name, actionName ?? f.Name, action));
                    }
                }
            }
            Func<string, bool> exact = s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase);
            Func<string, bool> prefix = s => s.StartsWith(name, StringComparison.OrdinalIgnoreCase);
            var found = byPrefix ? actions.FirstOrDefault(a => prefix(a.field) || prefix(a.actionName))
                : actions.FirstOrDefault(a => exact(a.field) || exact(a.actionName));
            return found.action == null ? null : PressBinding(found.action);
        }

        static IEnumerable<object> FieldValues(object target)
        {
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                {
                    if (typeof(PlayerActionSet).IsAssignableFrom(f.FieldType))
                    {
                        yield return f.GetValue(target);
                    }
                }
            }
        }

        // The action's first key or gamepad binding, pressed for one frame as the player would.
        static Action PressBinding(PlayerAction action)
        {
            var bindings = typeof(PlayerAction).GetField("bindings", AnyInstance)?.GetValue(action) as IEnumerable;
            foreach (Delegate binding in bindings ?? new Delegate[0])
            {
                object closure = binding.Target;
                foreach (FieldInfo f in closure?.GetType().GetFields(AnyInstance) ?? new FieldInfo[0])
                {
                    if (f.GetValue(closure) is Key[] keys && keys.Length > 0)
                    {
                        return () => Array.ForEach(keys, k => Engine.PressKey((KeyCode)(int)k));
                    }
                    if (f.GetValue(closure) is string control)
                    {
                        return () => Engine.PressControl(control);
                    }
                }
            }
            return null;
        }

        // The screen: active scene, play time, game-state stack, then the visible texts and selectables in hierarchy order.
        public string Screen()
        {
            var sb = new StringBuilder();
            var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
            string states = gameManager ? "[" + string.Join(", ", GameManager.States) + "]" : "(no GameManager)";
            sb.AppendFormat(CultureInfo.InvariantCulture, "--- screen: scene {0}, t={1:0.0}s, states {2}\n",
                SceneManager.GetActiveScene().name, Time.time, states);
            if (ScreenFader.Instance && ScreenFader.Instance.GetComponent<CanvasGroup>() is CanvasGroup fader && fader.alpha > 0.01f)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "  (screen fader at {0:0.00})\n", fader.alpha);
            }
            foreach (GameObject root in Engine.GameObjects().Where(g => g.transform.parent == null).ToList())
            {
                Describe(root, sb);
            }
            LastScreen = sb.ToString();
            return LastScreen;
        }

        static void Describe(GameObject go, StringBuilder sb)
        {
            if (!go.activeInHierarchy || Hidden(go))
            {
                return;
            }
            Graphic graphic = (Graphic)go.GetComponent<TMP_Text>() ?? go.GetComponent<Text>();
            string text = graphic is TMP_Text tmp ? tmp.text : (graphic as Text)?.text;
            if (!string.IsNullOrEmpty(text) && graphic.canvasRenderer.GetAlpha() > 0.01f && graphic.color.a > 0.01f)
            {
                sb.Append("  text   ").Append(go.name).Append(": \"").Append(text.Replace("\n", "\\n")).Append("\"\n");
            }
            var selectable = go.GetComponent<Selectable>();
            if (selectable != null && selectable.enabled)
            {
                sb.Append("  button ").Append(go.name).Append(selectable.IsInteractable() ? "" : " (not interactable)").Append('\n');
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Describe(go.transform.GetChild(i).gameObject, sb);
            }
        }

        static bool Hidden(GameObject go)
        {
            var group = go.GetComponent<CanvasGroup>();
            return group != null && group.enabled && group.alpha <= 0.01f;
        }
    }
}
