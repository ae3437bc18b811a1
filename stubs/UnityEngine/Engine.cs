// Stand-in for the Unity player loop: messages (Awake, OnEnable, Start, Update, OnDisable,
// OnDestroy, OnApplicationQuit) in Unity's order, coroutines, delayed Destroy, scene loading by
// build index, and a clock that moves a fixed step per frame. Engine itself is not a Unity type:
// it is what the host calls to run frames and build scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time per frame.</summary>
        public static float FrameStep = 1f / 60f;

        /// <summary>Builds the scene of a build index: the host's part.</summary>
        public static Action<int> SceneBuilder;

        /// <summary>Exceptions thrown by the game's messages and coroutines, logged and counted as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static bool BuildingAssets;
        internal static int SuspendMessages;
        internal static int ActiveScene;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static int? pendingScene;

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.isAsset && !go.destroyed).ToArray();
        }

        /// <summary>Objects made inside this call are prefabs: assets that take no messages.</summary>
        public static T Asset<T>(Func<T> make)
        {
            bool was = BuildingAssets;
            BuildingAssets = true;
            try
            {
                return make();
            }
            finally
            {
                BuildingAssets = was;
            }
        }

        /// <summary>Loads a scene at once, as the player does at start.</summary>
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.keepOnLoad && go.transform.parent == null && !go.destroyed)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            ActiveScene = buildIndex;
            Time.levelLoadTime = Time.time;
            SuspendMessages++;
            try
            {
                SceneBuilder?.Invoke(buildIndex);
            }
            finally
            {
                SuspendMessages--;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.isAsset && !go.destroyed)
                {
                    Activated(go);
                }
            }
        }

        internal static void RequestScene(int buildIndex)
        {
            pendingScene = buildIndex;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, audio and particles, then end-of-frame destroys and scene loads.</summary>
        public static void Frame()
        {
            // Frames here never send FixedUpdate or LateUpdate: the order is Start, Update, then
            // coroutines, then ticking components, whereas Unity also runs FixedUpdate steps and
            // sends LateUpdate after coroutines each frame.
            Time.Advance(FrameStep);

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }

            foreach (MonoBehaviour mb in Behaviours())
            {
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (co.Ready())
                    {
                        co.Step();
                    }
                }
            }

            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    (c as ITicking)?.Tick(FrameStep);
                }
            }

            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (pendingDestroys[i].Value <= Time.time)
                {
                    Object obj = pendingDestroys[i].Key;
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
            objects.RemoveAll(go => go.destroyed);

            if (pendingScene.HasValue)
            {
                int scene = pendingScene.Value;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.CeilToInt(seconds / FrameStep - 0.0001f);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Quits as the player does: OnApplicationQuit to every live script, then everything is destroyed.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.isActiveAndEnabled)
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
            Clear();
        }

        /// <summary>Destroys every object, assets too, and restarts the clock: a fresh player for a test.</summary>
        public static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.destroyed)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            pendingDestroys.Clear();
            pendingScene = null;
            Exceptions.Clear();
            Time.Reset();
            Input.Reset();
            // Each Clear reseeds Random with one fixed value, so every test sees the same
            // sequence; the Unity player seeds it differently on each run.
            Random.InitState(12345);
        }

        private static MonoBehaviour[] Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.isAsset || go.destroyed)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list.ToArray();
        }

        internal static void ComponentAdded(Component c)
        {
            if (SuspendMessages == 0 && c is MonoBehaviour mb && c.gameObject.Live)
            {
                Awaken(mb);
            }
        }

        private static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.Live)
            {
                Send(mb, "OnEnable");
            }
        }

        /// <summary>Awake (the first time) and OnEnable for the scripts of a hierarchy that has become live.</summary>
        internal static void Activated(GameObject go)
        {
            if (SuspendMessages > 0)
            {
                return;
            }
            foreach (GameObject node in LiveNodes(go))
            {
                foreach (Component c in node.components.ToArray())
                {
                    if (c is MonoBehaviour mb && node.Live)
                    {
                        Awaken(mb);
                    }
                }
            }
        }

        internal static void Deactivated(GameObject go)
        {
            if (SuspendMessages > 0)
            {
                return;
            }
            foreach (GameObject node in ActiveSelfNodes(go))
            {
                foreach (Component c in node.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        mb.StopAllCoroutines();
                        if (mb.enabled)
                        {
                            Send(mb, "OnDisable");
                        }
                    }
                }
            }
        }

        private static List<GameObject> LiveNodes(GameObject go)
        {
            List<GameObject> nodes = new List<GameObject>();
            if (go.Live)
            {
                AddActiveSelf(go, nodes);
            }
            return nodes;
        }

        private static List<GameObject> ActiveSelfNodes(GameObject go)
        {
            List<GameObject> nodes = new List<GameObject>();
            AddActiveSelf(go, nodes);
            return nodes;
        }

        private static void AddActiveSelf(GameObject go, List<GameObject> nodes)
        {
            nodes.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    AddActiveSelf(child.gameObject, nodes);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                bool live = go.Live;
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        mb.StopAllCoroutines();
                        if (live && mb.enabled)
                        {
                            Send(mb, "OnDisable");
                        }
                        Send(mb, "OnDestroy");
                    }
                    c.destroyed = true;
                }
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                go.destroyed = true;
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it too, but logs
                // an error saying the Transform can't be destroyed.
                if (comp is Transform)
                {
                    return;
                }
                if (comp is MonoBehaviour mb && mb.awoken)
                {
                    mb.StopAllCoroutines();
                    if (comp.gameObject.Live && mb.enabled)
                    {
                        Send(mb, "OnDisable");
                    }
                    Send(mb, "OnDestroy");
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        private static MethodInfo FindMessage(Type type, string message)
        {
            string key = type.FullName + "." + message;
            if (!messageCache.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageCache[key] = method;
            }
            return method;
        }

        /// <summary>Sends a message as Unity does: a missing method is fine, an exception is logged and the frame goes on.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo method = FindMessage(mb.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(mb, null);
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }

    internal interface ITicking
    {
        void Tick(float deltaTime);
    }

    public sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private float resumeAt;
        private int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (done || yieldFrame >= Time.frameCount)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.time >= resumeAt - 0.00001f;
            }
            if (waitingOn is WaitForSecondsRealtime)
            {
                return Time.realtimeSinceStartup >= resumeAt - 0.00001f;
            }
            if (waitingOn is Coroutine other)
            {
                return other.done;
            }
            if (waitingOn is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            return true;
        }

        internal void Step()
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w)
                {
                    resumeAt = Time.time + w.seconds;
                }
                else if (current is WaitForSecondsRealtime r)
                {
                    resumeAt = Time.realtimeSinceStartup + r.waitTime;
                }
                return;
            }
            if (!done)
            {
                Stop();
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public override bool keepWaiting
        {
            // Always false in this stub, unlike Unity, where keepWaiting stays true until waitTime
            // real seconds have passed; Coroutine.Ready checks WaitForSecondsRealtime against its
            // own resume time first, so coroutine waits still last.
            get { return false; }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static float levelLoadTime;

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step;
            time += deltaTime;
            // Real time here is just the sum of frame steps, so it moves only when frames run and
            // never differs from game time except through resets; in Unity it follows the wall
            // clock.
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = levelLoadTime = 0f;
            frameCount = 0;
        }
    }

    /// <summary>Button and axis state and the mouse position, set by the host.</summary>
    public static class Input
    {
        private static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetButton(string buttonName)
        {
            // A button that was never set reads as not held; Unity throws an ArgumentException for
            // a button not defined in the Input Manager.
            return buttons.TryGetValue(buttonName, out bool held) && held;
        }

        public static float GetAxis(string axisName)
        {
            // An axis that was never set reads as 0; Unity throws an ArgumentException for an axis
            // not defined in the Input Manager.
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static void SetButton(string buttonName, bool held)
        {
            buttons[buttonName] = held;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void Reset()
        {
            buttons.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        private static readonly object gate = new object();

        public static void Log(object message)
        {
            Write(message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Write("Error: " + message);
        }

        private static void Write(object message)
        {
            // The save thread logs too.
            lock (gate)
            {
                Console.Out.WriteLine(message);
            }
        }
    }

    public static class Application
    {
        private static string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");

        /// <summary>The save folder; it exists whenever it is asked for, as the player makes it.</summary>
        public static string persistentDataPath
        {
            get
            {
                System.IO.Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; this setter lets the host point saves at
            // another folder.
            set
            {
                dataPath = value;
            }
        }
        /// <summary>
        /// Only stored here: nothing in the stub reads it, unlike Unity, where it decides whether
        /// the player keeps running without focus.
        /// </summary>
        public static bool runInBackground;

        public static void OpenURL(string url)
        {
            // Only logs the URL; Unity opens it in the system's browser or handler.
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed fields the host can overwrite; in Unity these are read-only properties giving the
        /// actual window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Cursor
    {
        /// <summary>
        /// Only a stored flag here; in Unity setting it shows or hides the system cursor.
        /// </summary>
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        private static int level;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
