// Stand-in for Unity's player (its frame loop, screen and touch), driven by console commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>
        /// Game time runs at a fixed 30 frames a second: each frame moves the clock forward by
        /// exactly 1/30 s whatever real time passes, whereas Unity's clock follows elapsed real
        /// time.
        /// </summary>
        internal const int FramesPerSecond = 30;
        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool started, inFrame, atEndOfFrame;
        internal static int frame;
        internal static double now;
        static bool stopped;
        static readonly List<Button> shownButtons = new List<Button>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        const string Help = "commands: screen | click N | click NAME | type TEXT | key Escape | wait SECONDS | focus | quit";

        public static bool HasQuit { get; internal set; }

        public static void NewScene(string dataPath)
        {
            roots.Clear();
            coroutines.Clear();
            shownButtons.Clear();
            started = inFrame = atEndOfFrame = stopped = false;
            HasQuit = false;
            frame = 0;
            now = 0;
            Input.pressed = KeyCode.None;
            Application.runInBackground = false;
            Directory.CreateDirectory(dataPath);
            // persistentDataPath is the folder given to NewScene, not Unity's fixed folder for the
            // platform.
            Application.persistentDataPath = Path.GetFullPath(dataPath);
            PlayerPrefs.Clear();
            Resources.Clear();
        }

        public static void Begin()
        {
            if (started) return;
            started = true;
            foreach (Transform root in roots.ToArray())
                if (root.gameObject.active) AwakeTree(root.gameObject);
            RunFrame();
            SendToAll("OnApplicationFocus", true);
        }

        public static string Command(string line)
        {
            if (!started) Begin();
            line = (line ?? "").Trim();
            int space = line.IndexOf(' ');
            string name = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            var output = new StringBuilder();
            int frames = 1;
            switch (name)
            {
                case "screen":
                    DumpScreen(output);
                    break;
                case "click":
                    Click(argument, output);
                    break;
                case "type":
                    InputField field = DrawOrder().SelectMany(go => go.GetComponents<InputField>()).FirstOrDefault(f => f.enabled);
                    if (field == null) output.AppendLine("no active input field");
                    else
                    {
                        field.text = argument;
                        output.AppendLine("typed into " + field.name);
                    }
                    break;
                case "key":
                    if (Enum.TryParse(argument, true, out KeyCode key) && key != KeyCode.None)
                    {
                        Input.pressed = key;
                        output.AppendLine("pressed " + key);
                    }
                    else output.AppendLine("unknown key '" + argument + "'");
                    break;
                case "wait":
                    if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) && seconds >= 0)
                        frames = (int)Math.Ceiling(seconds * FramesPerSecond - 1e-9);
                    else { output.AppendLine("wait needs a number of seconds"); frames = 0; }
                    break;
                case "focus":
                    SendToAll("OnApplicationFocus", false);
                    SendToAll("OnApplicationFocus", true);
                    break;
                case "quit":
                    PlayerPrefs.Save();
                    stopped = true;
                    return "";
                default:
                    output.AppendLine(Help);
                    frames = 0;
                    break;
            }
            for (int i = 0; i < frames && !HasQuit; i++) RunFrame();
            return output.ToString();
        }

        public static void Run(TextReader input, TextWriter output)
        {
            if (!started) Begin();
            stopped = false;
            string line;
            while (!HasQuit && !stopped && (line = input.ReadLine()) != null)
            {
                if (line.Trim().Length == 0) continue;
                output.Write(Command(line));
                output.Flush();
            }
            PlayerPrefs.Save();
        }

        #region Frames and messages
        static void RunFrame()
        {
            frame++;
            now = (double)frame / FramesPerSecond;
            inFrame = true;
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
                if (b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // Only Start and Update are sent each frame; Unity's LateUpdate, FixedUpdate and
            // OnEnable never reach behaviours here.
            foreach (MonoBehaviour b in behaviours)
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready) c.Step();
            atEndOfFrame = true;
            foreach (Coroutine c in coroutines.ToArray())
                if (c.ReadyAtEndOfFrame) c.Step();
            atEndOfFrame = inFrame = false;
            Input.pressed = KeyCode.None;
            coroutines.RemoveAll(c => c.done);
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in DrawOrder()) list.AddRange(go.components.OfType<MonoBehaviour>());
            return list;
        }

        static void SendToAll(string message, object argument)
        {
            foreach (MonoBehaviour b in ActiveBehaviours())
                if (b.enabled && b.gameObject.activeInHierarchy) Send(b, message, argument);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        // Awake for every behaviour not yet awoken in an object that is active in the hierarchy, parents first.
        internal static void AwakeTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken && go.activeInHierarchy) Awake(b);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.active && child.gameObject.activeInHierarchy) AwakeTree(child.gameObject);
        }

        // Runs a change of activation or parent: objects leaving the active hierarchy lose their coroutines and
        // sounds; objects entering it get their pending Awake.
        internal static void ChangeHierarchy(GameObject go, Action change)
        {
            bool before = go.activeInHierarchy;
            change();
            bool after = go.activeInHierarchy;
            if (before && !after)
            {
                var owners = new HashSet<MonoBehaviour>();
                Deactivated(go, owners);
                Coroutine.StopAll(owners);
            }
            else if (!before && after && started) AwakeTree(go);
        }

        static void Deactivated(GameObject go, HashSet<MonoBehaviour> owners)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b) owners.Add(b);
                if (c is AudioSource source) source.Stop();
            }
            foreach (Transform child in go.transform.children)
                if (child.gameObject.active) Deactivated(child.gameObject, owners);
        }

        static void Send(MonoBehaviour b, string message, params object[] arguments)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(b, arguments) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
        #endregion

        #region Screen and touch
        // Every object active in the hierarchy, in draw order (hierarchy order, parents before children).
        static List<GameObject> DrawOrder()
        {
            var list = new List<GameObject>();
            void Visit(Transform t)
            {
                if (!t.gameObject.active) return;
                list.Add(t.gameObject);
                foreach (Transform child in t.children) Visit(child);
            }
            foreach (Transform root in roots.ToArray()) Visit(root);
            return list;
        }

        static void DumpScreen(StringBuilder output)
        {
            shownButtons.Clear();
            List<GameObject> order = DrawOrder();
            var visible = new HashSet<GameObject>();
            foreach (GameObject go in order)
            {
                Transform parent = go.transform.parentTransform;
                if (parent != null && !visible.Contains(parent.gameObject)) continue;
                if (go.GetComponents<CanvasGroup>().Any(g => g.enabled && g.alpha <= 0)) continue;
                visible.Add(go);
                foreach (Component c in go.components)
                {
                    if (c is Text text && text.enabled && !string.IsNullOrEmpty(text.text))
                        output.AppendLine("text: " + OneLine(text.text));
                    else if (c is Image image && image.enabled && image.sprite != null)
                        output.AppendLine("image: " + (image.sprite.name.Length > 0 ? image.sprite.name : "(unnamed)"));
                    else if (c is Button button && button.enabled && button.interactable)
                    {
                        shownButtons.Add(button);
                        string why = WhyTouchFails(button, order);
                        output.AppendLine("[" + shownButtons.Count + "] " + go.name + ": " + Label(button) + (why == null ? "" : " (blocked: " + why + ")"));
                    }
                    else if (c is InputField field && field.enabled)
                        output.AppendLine("input: " + OneLine(field.text));
                }
            }
            foreach (GameObject go in order)
                foreach (AudioSource source in go.GetComponents<AudioSource>())
                    if (source.enabled && source.isPlaying && source.clip != null)
                        output.AppendLine("sound: " + source.clip.name + " volume " + source.volume.ToString("0.##", CultureInfo.InvariantCulture));
            if (output.Length == 0) output.AppendLine("(nothing on screen)");
        }

        static string OneLine(string text) => text.Replace("\r\n", " | ").Replace("\n", " | ");

        static string Label(Button button)
        {
            Text label = button.GetComponentsInChildren<Text>().FirstOrDefault(t => t.enabled && !string.IsNullOrEmpty(t.text));
            return label != null ? OneLine(label.text) : button.name;
        }

        static void Click(string argument, StringBuilder output)
        {
            List<GameObject> order = DrawOrder();
            Button button;
            if (int.TryParse(argument, out int number))
            {
                if (number < 1 || number > shownButtons.Count)
                {
                    output.AppendLine("no button " + number + " on the last screen");
                    return;
                }
                button = shownButtons[number - 1];
            }
            else
            {
                button = order.Where(go => go.name == argument).Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null);
                if (button == null)
                {
                    output.AppendLine("no active button named '" + argument + "'");
                    return;
                }
            }
            string why = WhyTouchFails(button, order);
            if (why != null)
            {
                output.AppendLine("click " + button.name + ": the touch did not land: " + why);
                return;
            }
            output.AppendLine("clicked " + button.name);
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Null when a touch on the button lands; otherwise what stops it.
        static string WhyTouchFails(Button button, List<GameObject> order)
        {
            GameObject go = button.gameObject;
            if (!go.activeInHierarchy) return "not active";
            if (!button.enabled || !button.interactable) return "not interactable";
            GraphicRaycaster raycaster = null;
            for (Transform t = go.transform; t != null; t = t.parentTransform)
            {
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.interactable))
                    return "CanvasGroup on '" + t.name + "' is not interactable";
                if (raycaster == null) raycaster = t.GetComponent<GraphicRaycaster>();
            }
            if (raycaster == null) return "no GraphicRaycaster above it";
            if (!raycaster.enabled) return "GraphicRaycaster on '" + raycaster.name + "' is disabled";
            for (int i = order.IndexOf(go) + 1; i < order.Count; i++)
            {
                GameObject other = order[i];
                var rect = (RectTransform)other.transform;
                // Only objects anchored to stretch over their whole parent count as covering,
                // whereas Unity's GraphicRaycaster tests each graphic's real rectangle against the
                // touch point, so smaller images can block there too.
                if (rect.anchorMin != Vector2.zero || rect.anchorMax != Vector2.one || IsUnder(other.transform, go.transform)) continue;
                if (other.GetComponents<Image>().Any(image => image.enabled && image.raycastTarget))
                    return "image '" + other.name + "' covers it";
            }
            return null;
        }

        static bool IsUnder(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parentTransform)
                if (t == ancestor) return true;
            return false;
        }
        #endregion
    }
}
