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
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Turns typed command lines into input on the Engine and reports back through the output
    /// writer. Execute echoes each line, runs one command, then hands the engine the quit check and
    /// this line's settle seconds. If the game asks to quit during that time, or the line is quit,
    /// Ended becomes true and Run reads no further lines.
    /// </summary>
    public sealed class CommandRunner
    {
        /// <summary>
        /// Reflection flags for public and private instance members, so the game's private
        /// serialized fields can be read and matched, not only its public ones.
        /// </summary>
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Receives the echo of each command, every error message, the screen dump and the inspect
        /// result.
        /// </summary>
        readonly TextWriter output;

        public CommandRunner(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Seconds the game runs after each command. A wait line replaces it for that line only;
        /// screen, inspect and unknown commands use zero so that reading the game does not advance
        /// it.
        /// </summary>
        public float SettleSeconds { get; set; } = 1f;
        /// <summary>
        /// Set by quit or by the game's own quit request; Boot clears it, so a runner can be booted
        /// again and go on running lines.
        /// </summary>
        public bool Ended { get; private set; }
        /// <summary>
        /// The text that Screen built most recently, so callers such as tests can read it again
        /// without describing the scene a second time.
        /// </summary>
        public string LastScreen { get; private set; } = "";

        // What Unity's player does at launch: the paths, the scenes, the first scene. Booting again in the same
        // process (tests) starts from a reset engine and empty game message tables, as a new process would.
        public void Boot(string persistentDataPath = null)
        {
            // Resets the engine before anything else, so objects and state from an earlier boot in
            // this process do not survive into the new run.
            Engine.Reset();
            // Each enum in the game's assembly whose name ends in "Messages" closes
            // AbstractMessenger<T>. Its static delegates table is emptied when that field exists
            // and is a dictionary, so listeners registered by the previous run's objects are
            // dropped.
            foreach (Type messages in typeof(GameManager).Assembly.GetTypes().Where(t => t.IsEnum && t.Name.EndsWith("Messages", StringComparison.Ordinal)))
            {
                var delegates = typeof(AbstractMessenger<>).MakeGenericType(messages).GetField("delegates")?.GetValue(null) as IDictionary;
                delegates?.Clear();
            }
            // A restart passes the previous data folder here, so the game finds the files and
            // prefs it saved before.
            GameScenes.Register(persistentDataPath);
            SceneManager.LoadScene(GameScenes.FirstScene);
            // The player's mouse rests mid-screen.
            Engine.SetMousePosition(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f));
            // Cleared last, after the scene load, so a runner that had ended is live again once
            // Boot returns.
            Ended = false;
        }

        public void Run(IEnumerable<string> lines)
        {
            foreach (string line in lines)
            {
                // Once quit, or the game's own quit, ends the runner, every remaining line is
                // skipped without an echo.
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
            // Blank lines and lines starting with # are skipped entirely: no echo and no settle
            // time, so scripts can hold comments.
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
            {
                return;
            }
            output.WriteLine("> " + line);
            // The first word, lowercased, is the command and the trimmed rest is its argument. For
            // example, "Click  Start 2" gives command "click" and arg "Start 2", while "quit"
            // gives an empty arg.
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            // Starts from the default settle time; the cases below may replace it for this line
            // only.
            float settle = SettleSeconds;
            switch (command)
            {
                case "click":
                    Click(arg);
                    break;
                case "press":
                    Press(arg);
                    break;
                case "mouse":
                    Mouse(arg);
                    break;
                case "wheel":
                    // Parsed with the invariant culture, so "1.5" is read the same on any machine
                    // locale; "1,5" is rejected.
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float notches))
                    {
                        Wheel(notches);
                    }
                    else
                    {
                        output.WriteLine("wheel: notches expected");
                    }
                    break;
                case "tile":
                    Tile(arg);
                    break;
                case "wait":
                    // The parsed number becomes this line's settle time, so "wait 3" simply lets
                    // the game run 3 seconds. A bad number settles zero and prints a message.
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
                case "inspect":
                    Inspect(arg);
                    settle = 0f;
                    break;
                case "restart":
                    // The player quits (Unity saves PlayerPrefs then) and runs the program again on the same data folder.
                    string folder = Engine.PersistentDataPath;
                    UnityEngine.PlayerPrefs.Save();
                    Boot(folder);
                    break;
                case "quit":
                    // Returns before the settle step, so quitting runs no further frames.
                    Ended = true;
                    return;
                default:
                    output.WriteLine("unknown command '" + command + "' (click, press, mouse, wheel, tile, wait, screen, inspect, restart, quit)");
                    settle = 0f;
                    break;
            }
            // Every command except quit ends here, giving the game its settle time with the quit
            // request as the stop check.
            Engine.RunUntil(() => Engine.QuitRequested, settle);
            // The game may call Application.Quit during the command or the settle time; the runner
            // then ends as well and reports it.
            if (Engine.QuitRequested)
            {
                Ended = true;
                output.WriteLine("(the game quit: Application.Quit)");
            }
        }

        // `click <name> <n>`: the n-th active object of that name with a selectable (clones share their prefab's name).
        void Click(string name)
        {
            // A trailing number picks the n-th match, counting from 1. For example, "Slot 2" skips
            // one active object named Slot that has a Selectable and takes the next one. An n of 0
            // or less skips nothing, so it gives the first match. Without a trailing number, the
            // whole text, spaces included, goes to FindUI.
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
                // ClickAt returns the object that took the click, or null when nothing responded.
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

        /// <summary>
        /// Walks up the parent chain from t; true when root is t itself or one of its ancestors.
        /// </summary>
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
        // else the first action whose name starts so; `A+B` presses several together. Tapped for one frame, or held
        // for the seconds given after the name.
        void Press(string arg)
        {
            // "press Confirm" taps once; "press Up+Confirm 0.5" holds both for half a second.
            // Words after the seconds are ignored, and a negative hold counts as a tap.
            string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            float hold = 0f;
            if (parts.Length == 0 || (parts.Length > 1 && !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out hold)))
            {
                output.WriteLine("press: a name, then seconds to hold it, expected");
                return;
            }
            // Every name is resolved before anything is pressed, so one unknown name in an A+B
            // chord presses none of them.
            var inputs = new List<Action<bool, bool>>();
            foreach (string name in parts[0].Split('+'))
            {
                Action<bool, bool> input = FindInput(name);
                if (input == null)
                {
                    output.WriteLine("press: no action, key or control named '" + name + "'");
                    return;
                }
                inputs.Add(input);
            }
            // With no hold, each input is tapped for one frame. With a hold, each is set down, the
            // engine runs the hold seconds, and then each is released.
            inputs.ForEach(input => input(true, hold <= 0f));
            if (hold > 0f)
            {
                Engine.Seconds(hold);
                inputs.ForEach(input => input(false, false));
            }
        }

        // The input as (down, for one frame only) => ...: an action's first key or gamepad binding, a key or a control.
        static Action<bool, bool> FindInput(string name)
        {
            // Lookup order: an action by exact field or action name, then a KeyCode, then a
            // gamepad InputControlType, then the first action whose name starts with the text.
            // All-digit names skip the enum parses because Enum.TryParse accepts numeric strings,
            // and "5" would then be taken as whichever key has the value 5.
            Action<bool, bool> input = FindAction(name, false);
            if (input == null && !name.All(char.IsDigit) && Enum.TryParse(name, true, out KeyCode key))
            {
                input = (down, once) => Key(key, down, once);
            }
            else if (input == null && !name.All(char.IsDigit) && Enum.TryParse(name, true, out InputControlType control))
            {
                input = (down, once) => Control(control.ToString(), down, once);
            }
            return input ?? FindAction(name, true);
        }

        /// <summary>
        /// A tap goes through PressKey; a hold sets the key's state until it is set again.
        /// </summary>
        static void Key(KeyCode key, bool down, bool once)
        {
            if (once)
            {
                Engine.PressKey(key);
            }
            else
            {
                Engine.SetKey(key, down);
            }
        }

        /// <summary>
        /// A held control is driven as an analog value: 1 while down, 0 on release.
        /// </summary>
        static void Control(string control, bool down, bool once)
        {
            if (once)
            {
                Engine.PressControl(control);
            }
            else
            {
                Engine.SetControl(control, down ? 1f : 0f);
            }
        }

        // The mouse moves to a screen position; holding a button where one is named, it travels there over a few frames (a drag).
        void Mouse(string arg)
        {
            string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The optional third word selects the button: index 0 is left, 1 is right and 2 is
            // middle. An unknown word gives -1 and fails the check below.
            int button = parts.Length > 2 ? Array.IndexOf(new[] { "left", "right", "middle" }, parts[2].ToLowerInvariant()) : -1;
            if (parts.Length < 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) || (parts.Length > 2 && button < 0))
            {
                output.WriteLine("mouse: x y in screen pixels, then left, right or middle for a drag, expected");
                return;
            }
            // The move starts from wherever the mouse already is, so successive mouse lines chain.
            Vector3 from = Input.mousePosition, to = new Vector3(x, y, 0f);
            // The button goes down and one frame runs before any movement, so the press registers
            // at the starting point.
            if (button >= 0)
            {
                Engine.SetMouseButton(button, true);
                Engine.Frames(1);
            }
            // A drag takes 10 frames, each at i/10 of the way, with the last one exactly on the
            // target. For example, a drag from 0,0 to 100,50 passes 10,5 on its first frame. A
            // plain move jumps in one frame.
            int steps = button >= 0 ? 10 : 1;
            for (int i = 1; i <= steps; i++)
            {
                Engine.SetMousePosition(Vector3.Lerp(from, to, i / (float)steps));
                Engine.Frames(1);
            }
            if (button >= 0)
            {
                // The button is released at the destination; the line's settle time runs the
                // frames that follow.
                Engine.SetMouseButton(button, false);
            }
        }

        // The wheel turned by some notches (positive: away from the player) for one frame.
        static void Wheel(float notches)
        {
            // Each notch is 0.1 on the axis, so 3 notches give 0.3 for one frame. The axis is then
            // zeroed so the scrolling does not continue.
            Engine.SetAxis("Mouse ScrollWheel", notches * 0.1f);
            Engine.Frames(1);
            Engine.SetAxis("Mouse ScrollWheel", 0f);
        }

        /// <summary>
        /// Gathers every PlayerAction field of every PlayerActionSet that a live component holds,
        /// then matches the text case-insensitively against the field name or the action's Name.
        /// The first match in component order wins, so a set held by two components does no harm.
        /// </summary>
        static Action<bool, bool> FindAction(string name, bool byPrefix)
        {
            var actions = new List<(string field, string actionName, PlayerAction action)>();
            foreach (Component c in Engine.LiveComponents())
            {
                foreach (object set in FieldValues(c).OfType<PlayerActionSet>())
                {
                    foreach (FieldInfo f in set.GetType().GetFields(AnyInstance).Where(f => f.FieldType == typeof(PlayerAction)))
                    {
                        var action = (PlayerAction)f.GetValue(set);
                        // The Name property is read by reflection and may be missing; the field
                        // name then stands for both.
                        string actionName = typeof(PlayerAction).GetProperty("Name", AnyInstance)?.GetValue(action) as string;
                        actions.Add((f.Name, actionName ?? f.Name, action));
                    }
                }
            }
            Func<string, bool> exact = s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase);
            Func<string, bool> prefix = s => s.StartsWith(name, StringComparison.OrdinalIgnoreCase);
            var found = byPrefix ? actions.FirstOrDefault(a => prefix(a.field) || prefix(a.actionName))
                : actions.FirstOrDefault(a => exact(a.field) || exact(a.actionName));
            // When nothing matches, found is the default tuple with a null action, and the result
            // is null.
            return found.action == null ? null : PressBinding(found.action);
        }

        static IEnumerable<object> FieldValues(object target)
        {
            // Walks the component's own class chain and stops at UnityEngine's assembly, so only
            // game-declared fields are read. DeclaredOnly keeps inherited fields from being
            // yielded again at each level.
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

        // The action's first key or gamepad binding, as the player would press it.
        static Action<bool, bool> PressBinding(PlayerAction action)
        {
            // Reads the action's private bindings list and looks inside each binding delegate's
            // closure. The first non-empty Key[] found gives all those keys pressed together, each
            // turned into the KeyCode with the same number. The first string found gives a gamepad
            // control name. Bindings that yield neither give null.
            var bindings = typeof(PlayerAction).GetField("bindings", AnyInstance)?.GetValue(action) as IEnumerable;
            foreach (Delegate binding in bindings ?? new Delegate[0])
            {
                object closure = binding.Target;
                foreach (FieldInfo f in closure?.GetType().GetFields(AnyInstance) ?? new FieldInfo[0])
                {
                    if (f.GetValue(closure) is Key[] keys && keys.Length > 0)
                    {
                        return (down, once) => Array.ForEach(keys, k => Key((KeyCode)(int)k, down, once));
                    }
                    if (f.GetValue(closure) is string control)
                    {
                        return (down, once) => Control(control, down, once);
                    }
                }
            }
            return null;
        }

        // A member of an active object's components, as the editor's inspector shows it: `inspect <GameObject> <field[.field]>`.
        void Inspect(string arg)
        {
            // Splits into at most two parts, so the object name is the first word and everything
            // after it is the member path.
            string[] parts = arg.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            GameObject go = parts.Length == 2 ? Engine.Find(parts[0]) : null;
            if (go == null)
            {
                output.WriteLine("inspect: an active object's name and a field expected");
                return;
            }
            string[] path = parts[1].Split('.');
            // Starts from the first component on that object that has a member named like the
            // path's first segment. The loop then reads that member from it, and each later
            // segment from the value before it.
            object value = Engine.LiveComponents().FirstOrDefault(c => c.gameObject == go && Member(c, path[0]) != null);
            foreach (string name in path)
            {
                // A null value partway along the path also reports the next segment as missing.
                MemberInfo m = value == null ? null : Member(value, name);
                if (m == null)
                {
                    output.WriteLine("inspect: no field '" + name + "'");
                    return;
                }
                value = m is FieldInfo f ? f.GetValue(value) : ((PropertyInfo)m).GetValue(value);
            }
            output.WriteLine("  " + arg + " = " + Format(value));
        }

        /// <summary>
        /// Walks the class chain level by level, because reflection does not return a base class's
        /// private fields when asked on a derived type. At each level a field is preferred over a
        /// property of the same name.
        /// </summary>
        static MemberInfo Member(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, AnyInstance | BindingFlags.DeclaredOnly) ?? t.GetProperty(name, AnyInstance | BindingFlags.DeclaredOnly);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Unity objects print their name, and a null or destroyed one prints "null". Collections
        /// other than strings print their items recursively, so a list of 1.5 and 2 prints "[1.5,
        /// 2]". Everything else prints with the invariant culture.
        /// </summary>
        static string Format(object value)
        {
            if (value is UnityEngine.Object o)
            {
                return o ? o.name : "null";
            }
            if (value is IEnumerable items && !(value is string))
            {
                return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
            }
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // The screen: active scene, play time, game-state stack, then the visible texts and selectables in hierarchy order.
        public string Screen()
        {
            var sb = new StringBuilder();
            var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
            // The game-state stack is printed only when a GameManager exists in the scene.
            string states = gameManager ? "[" + string.Join(", ", GameManager.States) + "]" : "(no GameManager)";
            // The header line looks like "--- screen: scene X, t=12.3s, states [...]". The
            // hidden-cursor note appears only when the cursor is hidden.
            sb.AppendFormat(CultureInfo.InvariantCulture, "--- screen: scene {0}, t={1:0.0}s, states {2}{3}\n",
                SceneManager.GetActiveScene().name, Time.time, states, Cursor.visible ? "" : ", mouse cursor hidden");
            // The camera where a scene has one (CameraController.Instance would create one without its settings).
            if (UnityEngine.Object.FindObjectOfType<CameraController>() is CameraController view && view.Camera && view.Camera.enabled)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "  (camera at {0:0.0}, {1:0.0}, size {2:0.0})\n", view.transform.position.x, view.transform.position.y, view.CameraSize);
            }
            // The fader is mentioned only while it visibly covers the screen, above 1% opacity.
            if (ScreenFader.Instance && ScreenFader.Instance.GetComponent<CanvasGroup>() is CanvasGroup fader && fader.alpha > 0.01f)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "  (screen fader at {0:0.00})\n", fader.alpha);
            }
            DescribeSounds(sb);
            DescribeBoard(sb);
            // The roots are copied into a list before describing them, so any change to the object
            // set during the walk cannot disturb the loop.
            foreach (GameObject root in Engine.GameObjects().Where(g => g.transform.parent == null).ToList())
            {
                Describe(root, sb);
            }
            LastScreen = sb.ToString();
            return LastScreen;
        }

        static void Describe(GameObject go, StringBuilder sb)
        {
            // Inactive objects, and objects whose own CanvasGroup is faded out, are skipped
            // together with their entire subtree, since the recursion below is never reached.
            if (!go.activeInHierarchy || Hidden(go))
            {
                return;
            }
            Graphic graphic = (Graphic)go.GetComponent<TMP_Text>() ?? go.GetComponent<Text>();
            string text = graphic is TMP_Text tmp ? tmp.text : (graphic as Text)?.text;
            // Text is listed only when both its canvas alpha and its colour alpha exceed 1%;
            // newlines are escaped so each entry stays on one line.
            if (!string.IsNullOrEmpty(text) && graphic.canvasRenderer.GetAlpha() > 0.01f && graphic.color.a > 0.01f)
            {
                sb.Append("  text   ").Append(go.name).Append(": \"").Append(text.Replace("\n", "\\n")).Append("\"\n");
            }
            if (go.GetComponent<Image>() is Image image && image.overrideSprite != null && image.enabled && image.canvasRenderer.GetAlpha() > 0.01f)
            {
                sb.Append("  image  ").Append(go.name).Append(": ").Append(image.overrideSprite.name).Append('\n');
            }
            var selectable = go.GetComponent<Selectable>();
            // Enabled selectables are listed whether or not they show text, marked when not
            // interactable or when they hold the EventSystem's selection.
            if (selectable != null && selectable.enabled)
            {
                sb.Append("  button ").Append(go.name).Append(selectable.IsInteractable() ? "" : " (not interactable)")
                    .Append(EventSystem.current && EventSystem.current.currentSelectedGameObject == go ? " (selected)" : "").Append('\n');
            }
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Describe(go.transform.GetChild(i).gameObject, sb);
            }
        }

        // What the player hears: each source playing or paused (music, ambience, effects), its clip and volume.
        static void DescribeSounds(StringBuilder sb)
        {
            // The private m_Playing flag stays set while a source is paused, so paused sources are
            // listed too, marked paused because isPlaying is false.
            FieldInfo playing = typeof(AudioSource).GetField("m_Playing", AnyInstance);
            foreach (AudioSource source in Engine.LiveComponents().OfType<AudioSource>().Where(s => s.isActiveAndEnabled && s.clip && (bool)playing.GetValue(s)))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "  (sound {0} at volume {1:0.00}{2})\n", source.clip.name, source.volume, source.isPlaying ? "" : ", paused");
            }
        }

        // The battle board as the camera shows it: the units on their tiles, the tiles the game coloured (deploy and
        // move tiles blue, sprint tiles yellow, skill ranges red, areas green), the tiles taken out and the tiles' effects.
        static void DescribeBoard(StringBuilder sb)
        {
            // A hidden grid (a cinematic's) still has the units standing on its tiles.
            var grid = Engine.LiveComponents().OfType<global::Grid>().FirstOrDefault();
            // Outside a battle there is no grid, so no board lines are printed.
            if (grid == null)
            {
                return;
            }
            // Tile coordinates print as whole numbers, for example "3,2".
            Func<global::Tile, string> at = t => (int)t.Coordinates.x + "," + (int)t.Coordinates.y;
            var units = Engine.LiveComponents().OfType<Unit>().Where(u => u.gameObject.activeInHierarchy && u.IsAlive && u.CurrentTile != null);
            sb.Append("  board  ").Append(string.Join(", ", units.Select(u => u.LocalizedName + " " + at(u.CurrentTile)))).Append('\n');
            FieldInfo fill = typeof(global::Tile).GetField("fillRenderer", AnyInstance);
            // A fill colour must equal the palette colour exactly, so a tile whose fill is tinted
            // or faded appears in none of these lists.
            foreach (var (color, name) in new[] { (DCColors.tileBlue, "blue"), (DCColors.tileYellow, "yellow"), (DCColors.tileRed, "red"), (DCColors.tileGreen, "green") })
            {
                var tiles = grid.tileList.Where(t => t.gameObject.activeInHierarchy && fill.GetValue(t) is SpriteRenderer r && r.enabled && r.color == color).ToList();
                if (tiles.Count > 0)
                {
                    sb.Append("  board  ").Append(name).Append(" tiles ").Append(string.Join(" ", tiles.Select(at))).Append('\n');
                }
            }
            // The tiles taken out of the board (a broken barrel's): the grid no longer shows them and no unit walks there.
            var gone = grid.tileList.Where(t => !t.walkable).ToList();
            // Tiles that are not walkable are listed as gone.
            if (gone.Count > 0)
            {
                sb.Append("  board  gone tiles ").Append(string.Join(" ", gone.Select(at))).Append('\n');
            }
            // The effects drawn on tiles (a fire, thorns).
            var effects = grid.tileList.Where(t => t.effect).ToList();
            if (effects.Count > 0)
            {
                sb.Append("  board  effects ").Append(string.Join(", ", effects.Select(t => t.effect.LocalizedName + " " + at(t)))).Append('\n');
            }
            // The grid as the options style it: the outlines and shadows, and whether uncoloured tiles are filled.
            FieldInfo plain = typeof(global::Tile).GetField("isDefaultColor", AnyInstance);
            // The style is read from the first tile still at its default colour, so highlighted
            // tiles do not colour the reading. When every tile is coloured, this line is left out.
            // An outline counts as faded when its alpha is below 1.
            if (grid.tileList.FirstOrDefault(t => (bool)plain.GetValue(t)) is global::Tile tile)
            {
                Func<string, SpriteRenderer> renderer = name => (SpriteRenderer)typeof(global::Tile).GetField(name, AnyInstance).GetValue(tile);
                SpriteRenderer outline = renderer("outlineRenderer");
                sb.Append("  board  grid outlines ").Append(!outline.enabled ? "off" : outline.color.a < 1f ? "faded" : "full").Append(", shadows ")
                    .Append(renderer("shadowRenderer").enabled ? "on" : "off").Append(", plain tiles ").Append(renderer("fillRenderer").enabled ? "filled" : "unfilled").Append('\n');
            }
        }

        // The battle cursor walks to the tile as the d-pad or the arrow keys move it (PlayerController.OnTileMove: one
        // press a step), then Return confirms it (OnConfirm). The host looks where the cursor is, as the player sees it.
        void Tile(string arg)
        {
            string[] parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Coordinates must be two integers, so "tile 2 1" is valid and "tile 2.5 1" is
            // rejected.
            if (parts.Length != 2 || !int.TryParse(parts[0], out int x) || !int.TryParse(parts[1], out int y))
            {
                output.WriteLine("tile: x y expected");
                return;
            }
            PlayerController player = PlayerController.Instance;
            var grid = UnityEngine.Object.FindObjectOfType<global::Grid>();
            // Requires a live PlayerController and a grid that has a tile at those coordinates.
            if (player == null || grid == null || !grid.tiles.ContainsKey(new Vector2(x, y)))
            {
                output.WriteLine("tile: no battle tile at " + x + " " + y);
                return;
            }
            FieldInfo hovered = typeof(PlayerController).GetField("hoveredTile", AnyInstance);
            var keys = new[] { (KeyCode.RightArrow, new Vector2(1, 0)), (KeyCode.LeftArrow, new Vector2(-1, 0)), (KeyCode.UpArrow, new Vector2(0, 1)), (KeyCode.DownArrow, new Vector2(0, -1)) };
            // Each step presses one arrow key, runs two frames and reads the hovered tile again.
            // It stops on the target and gives up after 64 steps. For example, from 0,0 to 2,1 it
            // presses Right twice, then Up once, then Return.
            for (int step = 0; ; step++)
            {
                var at = hovered.GetValue(player) as global::Tile;
                // With no hovered tile, the delta is NaN and never equals zero. The key stays
                // RightArrow, since at is null, and one press is tried.
                Vector2 delta = new Vector2(x, y) - (at != null ? at.Coordinates : new Vector2(float.NaN, float.NaN));
                if (delta == Vector2.zero)
                {
                    break;
                }
                if (step == 64)
                {
                    output.WriteLine("tile: the battle cursor does not reach " + x + " " + y);
                    return;
                }
                // The arrow whose grid step (turned a quarter when the options mirror the moves) leads toward the tile, x first.
                KeyCode key = keys[0].Item1;
                foreach (var (k, d) in keys)
                {
                    // With mirrored moves, each key's step turns a quarter: RightArrow's (1,0)
                    // becomes (0,-1), so to go down the cursor is sent Right.
                    Vector2 move = player.mirrorMoveDirection ? new Vector2(d.y, -d.x) : d;
                    // While x still differs, the key whose step points the same way along x is
                    // taken; after that, the one matching along y.
                    if (at != null && (delta.x != 0f ? move.x * delta.x > 0f : move.y * delta.y > 0f))
                    {
                        key = k;
                        break;
                    }
                }
                Engine.PressKey(key);
                Engine.Frames(2);
                // A press that leaves the hovered tile unchanged, including still null, means the
                // battle is not taking input, and nothing is confirmed.
                if (ReferenceEquals(hovered.GetValue(player), at))
                {
                    output.WriteLine("tile: the battle cursor does not move (no control of the battle now)");
                    return;
                }
            }
            // Return is pressed only once the cursor stands on the target tile.
            Engine.PressKey(KeyCode.Return);
        }

        static bool Hidden(GameObject go)
        {
            var group = go.GetComponent<CanvasGroup>();
            // A disabled CanvasGroup hides nothing; an enabled one hides its object at 1% alpha or
            // below.
            return group != null && group.enabled && group.alpha <= 0.01f;
        }
    }
}
