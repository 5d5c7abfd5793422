// Stand-in for the Unity engine (not the engine itself): the player loop, scenes, time, input,
// the console, saved preferences and the screen. Engine is the stand-in's own entry point for the
// host program: it steps frames as Unity's player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly List<Object> doomed = new List<Object>();
        internal static bool building;
        internal static string pendingScene;

        /// <summary>
        /// One frame: a scene asked for is loaded, then Start, trigger contacts, Update, coroutines,
        /// LateUpdate, and the objects destroyed during the frame go.
        /// </summary>
        public static void Step(float seconds = 1f / 60f)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.realtimeSinceStartup += seconds;
            if (pendingScene != null)
            {
                LoadScene();
            }
            List<MonoBehaviour> ordered = behaviours.OrderBy(b => b.executionOrder).ToList();
            foreach (MonoBehaviour behaviour in ordered.Where(b => b.live))
            {
                Begin(behaviour);
            }
            Physics.SendTriggerMessages();
            Send(ordered, "Update");
            foreach (MonoBehaviour behaviour in ordered.Where(b => !b.destroyed && b.gameObject.activeInHierarchy))
            {
                foreach (IEnumerator routine in behaviour.coroutines.ToList())
                {
                    if (!routine.MoveNext())
                    {
                        behaviour.coroutines.Remove(routine);
                    }
                }
            }
            Send(ordered, "LateUpdate");
            Input.down.Clear();
            // OnDestroy may destroy more, such as a material, in the same frame.
            while (doomed.Count > 0)
            {
                Object obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        /// <summary>
        /// A new run of the player: every object goes, kept ones too, and time and input start
        /// afresh.
        /// </summary>
        public static void Reset()
        {
            kept.Clear();
            foreach (GameObject obj in objects.Where(o => o.transform.parent == null).ToList())
            {
                DestroyNow(obj);
            }
            pendingScene = null;
            Time.timeScale = 1f;
            Input.down.Clear();
            Input.axes.Clear();
        }

        /// <summary>
        /// Start runs once, before the behaviour's first Update, even for one that came into play
        /// during the frame.
        /// </summary>
        private static void Begin(MonoBehaviour behaviour)
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
        }

        private static void Send(List<MonoBehaviour> ordered, string message)
        {
            foreach (MonoBehaviour behaviour in ordered.Where(b => b.live))
            {
                Begin(behaviour);
                if (behaviour.live)
                {
                    behaviour.Send(message);
                }
            }
        }

        private static void LoadScene()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            if (!SceneManager.builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject obj in objects.Where(o => o.transform.parent == null && !kept.Contains(o)).ToList())
            {
                DestroyNow(obj);
            }
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (MonoBehaviour behaviour in behaviours.OrderBy(b => b.executionOrder).ToList())
            {
                behaviour.Sync();
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            return new[] { root }.Concat(root.transform.children.SelectMany(child => Tree(child.gameObject)));
        }

        internal static void Keep(Object target)
        {
            GameObject obj = target as GameObject ?? (target as Component)?.gameObject;
            if (obj != null)
            {
                kept.Add(obj);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Component component)
            {
                obj = component is Transform ? (Object)component.gameObject : component;
            }
            IEnumerable<Component> parts = obj is GameObject root
                ? Tree(root).SelectMany(o => o.components).ToList()
                : obj is Component single ? new[] { single } : Enumerable.Empty<Component>();
            foreach (MonoBehaviour behaviour in parts.OfType<MonoBehaviour>())
            {
                if (behaviour.live)
                {
                    behaviour.live = false;
                    behaviour.Send("OnDisable");
                }
                if (behaviour.awoken)
                {
                    behaviour.Send("OnDestroy");
                }
                behaviours.Remove(behaviour);
            }
            foreach (Component part in parts)
            {
                part.destroyed = true;
                part.gameObject.components.Remove(part);
                if (part is Transform transform)
                {
                    transform.SetParent(null, false);
                    objects.Remove(part.gameObject);
                    kept.Remove(part.gameObject);
                    part.gameObject.destroyed = true;
                }
            }
            obj.destroyed = true;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;

        /// <summary>
        /// The frame's time times timeScale, fixed at the start of the frame.
        /// </summary>
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        E = 101
    }

    /// <summary>
    /// The host sets the axes, the keys and the cursor; a key is down only in the next frame.
    /// </summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static void SetAxis(string axisName, float value) => axes[axisName] = Math.Sign(value);
        public static void PressKey(KeyCode key) => down.Add(key);
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Ends the run: the host listens to quitting.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>
    /// Kept in a text file, one key=value a line, so that values outlive the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string location = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program", "PlayerPrefs.txt");
        private static Dictionary<string, float> values;

        /// <summary>
        /// The file; setting it reads the values again, as at the next start.
        /// </summary>
        public static string path
        {
            get { return location; }
            set
            {
                location = value;
                values = null;
            }
        }

        private static Dictionary<string, float> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(location)
                        ? File.ReadAllLines(location).Select(line => line.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
                        : new Dictionary<string, float>();
                }
                return values;
            }
        }

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out float value) ? value : defaultValue;
        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(location)));
            File.WriteAllLines(location, Values.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// Prints to the console; there is no renderer, so the lines and rays draw nothing.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("[error] " + message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 direction, Color color)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>
        /// The host registers the code that builds a scene, as a scene file would hold it.
        /// </summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>
        /// The scene is swapped at the next frame; objects given to DontDestroyOnLoad stay.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
