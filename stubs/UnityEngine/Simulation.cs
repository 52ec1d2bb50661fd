// Stand-in for the Unity player loop: the host's entry points (frames, taps, pause, quit) and simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One entry a thing that an OnGUI pass would have drawn, in screen pixels.</summary>
    public sealed class GuiRecord
    {
        public string Kind;
        public Rect Rect;
        public string Text;
    }

    /// <summary>What the host drives: one call runs one frame, as Unity's player loop does.</summary>
    public static class Simulation
    {
        /// <summary>
        /// Each frame advances time by exactly this step, with no wall clock behind it, unlike
        /// Unity, where the frame time follows real time and Application.targetFrameRate.
        /// </summary>
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<System.Action> posted = new List<System.Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Dictionary<string, int> levels = new Dictionary<string, int>();
        private static string pendingLevel;
        private static bool quitSent;

        /// <summary>Where Resources.Load looks (the Resources folder beside the program by default).</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Application.persistentDataPath; PlayerPrefs live in a file there.</summary>
        public static string DataPath = Path.Combine(AppContext.BaseDirectory, "persistent");

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by the scripts' messages since the last Reset, in order.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>What the last frame's OnGUI passes drew.</summary>
        public static readonly List<GuiRecord> Drawn = new List<GuiRecord>();

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(o => !o.destroyed).ToArray();
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && !mb.destroyed) list.Add(mb);
                }
            }
            return list;
        }

        /// <summary>Runs something at the start of the next frame (the way a device's message arrives).</summary>
        public static void Post(System.Action action) { posted.Add(action); }

        /// <summary>Queues a tap at screen pixels (x, y from the top left); text is what a text field tapped there receives.</summary>
        public static void Tap(float x, float y, string text = null) { Input.QueueTap(x, y, text); }

        /// <summary>
        /// Queues a drag of one finger from (x0, y0) to (x1, y1) in screen pixels: down at the start, one step a frame
        /// for the given frames, up at the end on the frame after.
        /// </summary>
        public static void Drag(float x0, float y0, float x1, float y1, int frames) { Input.QueueDrag(x0, y0, x1, y1, frames); }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI.</summary>
        public static void Frame()
        {
            if (QuitRequested) return;
            Time.BeginFrame(FrameStep);
            Input.BeginFrame();

            System.Action[] toRun = posted.ToArray();
            posted.Clear();
            foreach (System.Action a in toRun) a();

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started || mb.destroyed) continue;
                mb.started = true;
                Invoke(mb, "Start", null);
            }
            FlushDestroy();

            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.started && !mb.destroyed) Invoke(mb, "FixedUpdate", null);
                Time.EndFixed();
                FlushDestroy();
            }

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && !mb.destroyed) Invoke(mb, "Update", null);
            FlushDestroy();

            StepCoroutines();
            FlushDestroy();

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && !mb.destroyed) Invoke(mb, "LateUpdate", null);
            FlushDestroy();

            Drawn.Clear();
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.started).OrderByDescending(b => b.guiDepth).ToArray())
            {
                if (mb.destroyed || FindMethod(mb.GetType(), "OnGUI") == null) continue;
                GUI.BeginPass();
                // OnGUI runs once per behaviour per frame here, where Unity calls it several times
                // a frame, once for each GUI event, such as layout, repaint and input.
                Invoke(mb, "OnGUI", null);
                mb.guiDepth = GUI.depth;
            }
            Input.EndFrame();
            FlushDestroy();

            if (pendingLevel != null) FinishLevelLoad();
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                Broadcast("OnApplicationQuit", null);
                PlayerPrefs.Save();
            }
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool pause) { Broadcast("OnApplicationPause", pause); }

        /// <summary>Sends a message to every live behaviour that defines it.</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Behaviours()) Invoke(mb, message, arg);
        }

        /// <summary>Drops every object, coroutine and input and sets time back to 0, as a fresh start of the player.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            waits.Clear();
            destroyQueue.Clear();
            posted.Clear();
            levels.Clear();
            Drawn.Clear();
            Exceptions.Clear();
            pendingLevel = null;
            QuitRequested = quitSent = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static void Invoke(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, an exception in a message is logged and the frame goes on.
                Exceptions.Add(e.InnerException);
                Console.Error.WriteLine("Exception in {0}.{1}: {2}", target.GetType().Name, name, e.InnerException);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null) StartCoroutine((MonoBehaviour)target, routine);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (Waiting(co)) continue;
                Advance(co);
            }
        }

        private static readonly Dictionary<Coroutine, object> waits = new Dictionary<Coroutine, object>();

        private static bool Waiting(Coroutine co)
        {
            object w;
            if (!waits.TryGetValue(co, out w)) return false;
            bool wait = false;
            if (w is float) wait = Time.time < (float)w;
            else if (w is AsyncOperation) wait = !((AsyncOperation)w).isDone;
            else if (w is Coroutine) wait = !((Coroutine)w).done;
            else if (w is int) wait = Time.frameCount <= (int)w;
            if (!wait) waits.Remove(co);
            return wait;
        }

        private static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Exceptions.Add(e);
                    Console.Error.WriteLine("Exception in coroutine of {0}: {1}", co.owner.GetType().Name, e);
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    co.stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is WaitForSeconds) waits[co] = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is AsyncOperation || y is Coroutine) waits[co] = y;
                else waits[co] = Time.frameCount;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // ---- destruction and scenes ----

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour) Invoke(c, "OnDestroy", null);
                    c.destroyed = true;
                }
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                foreach (Coroutine co in coroutines.Where(c => c.owner.gameObject == go).ToArray()) coroutines.Remove(co);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                if (comp is MonoBehaviour) Invoke(comp, "OnDestroy", null);
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        internal static AsyncOperation LoadLevel(string name)
        {
            pendingLevel = name;
            return new AsyncOperation { readyFrame = Time.frameCount + 1 };
        }

        private static void FinishLevelLoad()
        {
            string name = pendingLevel;
            pendingLevel = null;
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            // The scenes themselves are not here; a level comes with what every Unity scene starts with: its camera.
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            int index;
            if (!levels.TryGetValue(name, out index))
            {
                // Indices are handed out in the order in which names are first loaded, starting at
                // 1, where Unity passes the scene's index in the build settings.
                index = levels.Count + 1;
                levels[name] = index;
            }
            Application.loadedLevelName = name;
            Broadcast("OnLevelWasLoaded", index);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        private static float frameDelta;

        internal static void BeginFrame(float step)
        {
            frameCount++;
            // Real time grows by the fixed step, not by the wall clock as in Unity, so it moves in
            // step with frames and ignores timeScale.
            realtimeSinceStartup += step;
            unscaledDeltaTime = step;
            frameDelta = step * timeScale;
            deltaTime = frameDelta;
            time += frameDelta;
        }

        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            deltaTime = fixedDeltaTime;
        }

        internal static void EndFixed() { deltaTime = frameDelta; }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = frameDelta = 0f;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
    }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Stored only; the simulated frame step does not change with it, unlike in Unity.
        /// </summary>
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Always reports a Linux player, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { return Simulation.DataPath; } }
        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>Loads no content (engine scenes are not here); at the end of the frame objects go and OnLevelWasLoaded is sent.</summary>
        public static void LoadLevel(string name) { Simulation.LoadLevel(name); }

        public static AsyncOperation LoadLevelAsync(string name) { return Simulation.LoadLevel(name); }

        public static void Quit() { Simulation.QuitRequested = true; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;

        /// <summary>The handler gets every message of Debug.Log/LogWarning/LogError.</summary>
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720 in this stub, where Unity reports the real
        /// display or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>The player log: messages go to the console (errors and warnings to stderr).</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); Tell(message, LogType.Log); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); Tell(message, LogType.Warning); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); Tell(message, LogType.Error); }

        private static void Tell(object message, LogType type)
        {
            // The stack trace passed to the handler is always empty here, where Unity passes one.
            if (Application.logCallback != null) Application.logCallback(message == null ? "Null" : message.ToString(), string.Empty, type);
        }
    }
}
