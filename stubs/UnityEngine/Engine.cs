// Stand-in for the Unity engine: time, input, layers, application, resources, debug output and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds engine-wide static state that EngineLoop advances each frame. Time sums the host's
    /// frame lengths, capped and scaled, and deltaTime returns the fixed step while a fixed step
    /// runs. Input keeps presses until EngineLoop clears the per-frame sets. Input axes and layers
    /// are read from text files under ProjectSettings beside the program the first time they are
    /// needed.
    /// </summary>
    public static class Time
    {
        static float frameDelta;
        static bool inFixed;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : frameDelta; } }
        /// <summary>
        /// This value only advances by the summed frame lengths, so it stands still within a frame,
        /// whereas Unity reads a real clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = Math.Min(dt, 0.3333f) * timeScale;
            time += frameDelta;
        }
        internal static void BeginFixed() { inFixed = true; fixedTime += fixedDeltaTime; }
        internal static void EndFixed() { inFixed = false; }
        internal static void Reset() { time = unscaledTime = fixedTime = frameDelta = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixed = false; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, LeftAlt,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
    }

    /// <summary>
    /// Keys and joystick axes that the host presses, releases and sets; the axes and buttons
    /// come from the project's input settings (ProjectSettings/InputManager.txt).
    /// </summary>
    public static class Input
    {
        class Axis { public string name, joystick; public KeyCode positive, negative; }
        static List<Axis> axes;
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static Dictionary<string, float> joystick = new Dictionary<string, float>();
        static int resetFrame = -1;

        public static void PressKey(KeyCode k) { if (held.Add(k)) down.Add(k); }
        public static void ReleaseKey(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        public static void SetJoystickAxis(string axis, float value) { joystick[axis] = value; }

        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); joystick.Clear(); resetFrame = -1; }

        static bool Blocked { get { return resetFrame == Time.frameCount; } }

        static List<Axis> Entries(string name)
        {
            if (axes == null)
            {
                axes = new List<Axis>();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.txt")))
                {
                    if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                    string[] p = line.Split('|').Select(s => s.Trim()).ToArray();
                    axes.Add(new Axis
                    {
                        name = p[0],
                        positive = p.Length > 1 && p[1] != "" ? (KeyCode)Enum.Parse(typeof(KeyCode), p[1]) : KeyCode.None,
                        negative = p.Length > 2 && p[2] != "" ? (KeyCode)Enum.Parse(typeof(KeyCode), p[2]) : KeyCode.None,
                        joystick = p.Length > 3 && p[3] != "" ? p[3] : null
                    });
                }
            }
            List<Axis> found = axes.Where(a => a.name == name).ToList();
            if (found.Count == 0) throw new ArgumentException("Input Axis " + name + " is not setup.");
            return found;
        }

        public static float GetAxis(string axisName)
        {
            float best = 0;
            foreach (Axis a in Entries(axisName))
            {
                // Keys give -1, 0 or 1 at once, with none of the gravity and sensitivity smoothing
                // that Unity's axis settings apply to keyboard axes.
                float v = a.joystick != null
                    ? (joystick.ContainsKey(a.joystick) ? joystick[a.joystick] : 0f)
                    : (held.Contains(a.positive) ? 1f : 0f) - (held.Contains(a.negative) ? 1f : 0f);
                if (Math.Abs(v) > Math.Abs(best)) best = v;
            }
            return Blocked ? 0f : best;
        }
        public static bool GetButtonDown(string name) { return !Blocked && Entries(name).Any(a => down.Contains(a.positive) || down.Contains(a.negative)); }
        public static bool GetKey(KeyCode k) { return !Blocked && held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return !Blocked && down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return !Blocked && up.Contains(k); }
        public static bool anyKey { get { return !Blocked && held.Count > 0; } }
        public static bool anyKeyDown { get { return !Blocked && down.Count > 0; } }
        public static void ResetInputAxes() { resetFrame = Time.frameCount; }
    }

    public struct LayerMask
    {
        static Dictionary<int, string> layers;
        public int value;

        static Dictionary<int, string> Layers
        {
            get
            {
                if (layers == null)
                {
                    layers = new Dictionary<int, string>();
                    foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.txt")))
                    {
                        int colon = line.IndexOf(':');
                        if (line.StartsWith("#") || colon < 0) continue;
                        layers[int.Parse(line.Substring(0, colon))] = line.Substring(colon + 1).Trim();
                    }
                }
                return layers;
            }
        }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> l in Layers) if (l.Value == layerName) return l.Key;
            return -1;
        }
        public static string LayerToName(int layer) { string n; return Layers.TryGetValue(layer, out n) ? n : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>A folder the host or a test sets; by default SaveData under the working folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "SaveData");
                Directory.CreateDirectory(p);
                return p;
            }
            set { dataPath = value; }
        }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate = -1;
        public static void Quit() { EngineLoop.quitRequested = true; }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        public static int masterTextureLimit;
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the host may point it elsewhere.</summary>
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) { output(Convert.ToString(message)); }
        public static void LogWarning(object message) { output("Warning: " + message); }
        public static void LogError(object message) { output("Error: " + message); }
        /// <summary>
        /// Draws nothing, where Unity shows the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    public static class Resources
    {
        static readonly string[] extensions = { ".txt", ".xml", ".json", ".bytes", "" };

        /// <summary>A text asset from the project's Resources folder, copied beside the program.</summary>
        public static Object Load(string path)
        {
            // Only text files are found, and each is returned as a TextAsset, so Load<T> for any
            // other asset type gives null here, unlike Unity.
            foreach (string ext in extensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}
