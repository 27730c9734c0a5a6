// Stand-in for the Unity engine's player loop and runtime services: the frame loop (Start, Update, coroutines,
// LateUpdate, destruction), Time, Input, Application, Debug. Engine itself is the host's handle, not a Unity class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastStep;
    }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's handle on the engine stand-in: it runs frames and resets the engine between runs.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Coroutine, float> waits = new Dictionary<Coroutine, float>();
        static readonly HashSet<Component> started = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        internal static readonly ConcurrentQueue<string[]> messages = new ConcurrentQueue<string[]>();
        /// <summary>Raised at the start of each frame, after queued native messages, for stand-ins that poll.</summary>
        internal static event Action onFrame;
        public static bool quitRequested { get; internal set; }
        static bool inFrame;

        /// <summary>Runs one frame: native messages, Start of new behaviours, Update, coroutines, LateUpdate,
        /// destruction, then time advances.</summary>
        public static void Frame()
        {
            inFrame = true;
            Input.BeginFrame();
            string[] m;
            while (messages.TryDequeue(out m))
            {
                GameObject go = GameObject.Find(m[0]);
                if (go == null) Debug.LogError("UnitySendMessage: object " + m[0] + " not found");
                else go.SendMessage(m[1], m[2]);
            }
            if (onFrame != null) onFrame();
            foreach (MonoBehaviour b in Live())
                if (started.Add(b)) Invoke(b, "Start");
            foreach (MonoBehaviour b in Live()) if (started.Contains(b)) Invoke(b, "Update");
            RunCoroutines();
            foreach (MonoBehaviour b in Live()) if (started.Contains(b)) Invoke(b, "LateUpdate");
            while (destroyQueue.Count > 0)   // what an OnDestroy destroys goes too
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queued) DestroyNow(o);
            }
            Time.frameCount++;
            Time.time += Time.deltaTime;
            inFrame = false;
        }

        /// <summary>Runs frames until Application.Quit is called or the game time has passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (!quitRequested && Time.time < end) Frame();
        }

        /// <summary>Destroys every object (OnDestroy runs) and clears time, input and the engine's queues.</summary>
        public static void Reset()
        {
            foreach (GameObject g in scene.ToArray()) DestroyNow(g);
            scene.Clear(); destroyQueue.Clear(); coroutines.Clear(); waits.Clear(); started.Clear();
            while (messages.TryDequeue(out _)) { }
            quitRequested = false; inFrame = false;
            Time.time = 0; Time.frameCount = 0;
            Input.keysUp.Clear();
            Resources.assets.Clear();
            Graphics.Reset();
        }

        static List<MonoBehaviour> Live()
        {
            return scene.ToArray().SelectMany(g => g.SelfAndDescendants()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.destroyed).ToList();
        }

        internal static void Invoke(object target, string method, params object[] args)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (mi == null) continue;
                object r = mi.Invoke(target, args);
                if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r, null);
                return;
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            GameObject g = o as GameObject;
            if (g != null)
            {
                Transform t = g.transform;
                foreach (Transform c in t.children.ToArray()) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToArray()) if (c != t) DestroyNow(c);
                if (t.parent != null) t.parent.children.Remove(t);
                t.destroyed = true;
                scene.Remove(g);
            }
            else if (o is Component)
            {
                Component c = (Component)o;
                if (c is MonoBehaviour && c.awoken) Invoke(c, "OnDestroy");
                coroutines.RemoveAll(r => r.owner == c);
                if (c.gameObject != null) c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        /// <summary>Sends OnApplicationPause to every live behaviour, as the device does when the app goes to the
        /// background (true) and returns (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Live()) Invoke(b, "OnApplicationPause", paused);
        }

        /// <summary>A behaviour made with new, on no game object, runs none, as in Unity.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (owner.gameObject == null) { Debug.LogError("Coroutine couldn't be started: " + owner.GetType().Name + " is on no game object"); return null; }
            Coroutine c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in coroutines.Where(r => r.owner == owner && (name == null || r.methodName == name)).ToArray())
            { c.done = true; coroutines.Remove(c); }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner != null && c.owner.gameObject != null && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) continue;
                if (c.lastStep == Time.frameCount || !Ready(c)) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c)
        {
            object current = c.stack.Peek().Current;
            if (current is WaitForSeconds)
            {
                float until;
                if (!waits.TryGetValue(c, out until)) return true;
                if (Time.time < until - 1e-4f) return false;
                waits.Remove(c);
                return true;
            }
            if (current is WWW) return ((WWW)current).isDone;
            if (current is Coroutine) return ((Coroutine)current).done;
            return true;
        }

        /// <summary>Advances the routine to its next yield; a nested IEnumerator runs as part of it.</summary>
        static void Step(Coroutine c)
        {
            c.lastStep = inFrame ? Time.frameCount : Time.frameCount - 1;
            while (c.stack.Count > 0)
            {
                if (c.done) return;
                IEnumerator top = c.stack.Peek();
                if (!top.MoveNext()) { c.stack.Pop(); if (c.stack.Count == 0) break; continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                if (y is WaitForSeconds) waits[c] = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
            c.done = true;
        }
    }

    /// <summary>
    /// Game time moves only when Engine.Frame ends, by a fixed 1/30 s per frame, unlike Unity,
    /// where deltaTime follows the real length of each frame.
    /// </summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>A 30 fps frame, the rate that Common sets, so that runs stay repeatable.</summary>
        public static float deltaTime { get { return 1f / 30; } }
    }

    public static class Input
    {
        internal static readonly HashSet<string> keysUp = new HashSet<string>();
        /// <summary>Stand-in only: the host or a test releases a key; GetKeyUp sees it during the next frame.</summary>
        public static void SetKeyUp(string key) { lock (pending) pending.Add(key); }
        static readonly HashSet<string> pending = new HashSet<string>();
        internal static void BeginFrame() { keysUp.Clear(); lock (pending) { keysUp.UnionWith(pending); pending.Clear(); } }
        public static bool GetKeyUp(string key) { return keysUp.Contains(key); }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        static string dataPath;
        /// <summary>
        /// The value is stored and nothing reads it in this stub, unlike Unity, which paces frames
        /// by it.
        /// </summary>
        public static int targetFrameRate;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>Under the folder that the setting UNITY_PERSISTENT_DATA_PATH names, else under the user's
        /// local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath))
                        dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "NoahUnity");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        /// <summary>
        /// The cache folder sits inside persistentDataPath and is created on each read, unlike
        /// Unity, where temporaryCachePath is a separate cache location.
        /// </summary>
        public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        /// <summary>
        /// Quit only logs and sets the flag that ends Engine.Run, unlike the Unity player, which
        /// closes the application.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); Engine.quitRequested = true; }

        internal static void Log(string condition, LogType type)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + condition);
            if (logMessageReceived != null) logMessageReceived(condition, "", type);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where it is true only in development builds and
        /// in the editor.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Application.Log("" + message, LogType.Log); }
        public static void LogWarning(object message) { Application.Log("" + message, LogType.Warning); }
        public static void LogError(object message) { Application.Log("" + message, LogType.Error); }
        /// <summary>
        /// Break only logs a line, unlike Unity, where it pauses the editor.
        /// </summary>
        public static void Break() { Application.Log("Debug.Break", LogType.Log); }
    }
}
