// Stands in for the Unity engine: the player's one frame loop, on one thread, that the host steps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<string> sceneLoads = new List<string>();
        static readonly List<(string name, bool additive, AsyncOperation op)> pendingScenes = new List<(string, bool, AsyncOperation)>();
        static readonly List<Exception> exceptions = new List<Exception>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double clockRate = 1.0, clockBase, clockMark, lastFrame;
        static string resourcesRoot, persistentDataPath;
        static bool stepping;
        static int tapFrame = -1;
        const double MaximumDeltaTime = 1.0 / 3.0;

        public static event Action<string> SceneLoadRequested;
        public static IReadOnlyList<string> SceneLoads { get { return sceneLoads; } }
        public static IReadOnlyList<Exception> Exceptions { get { return exceptions; } }
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;

        // The Android API level the device answers (android.os.Build.VERSION.SDK_INT): a current one.
        public static int AndroidApiLevel { get; set; } = 34;

        // The device's location service is on (off by default, as Reset leaves it).
        public static bool LocationEnabled { get; set; }

        // Application.Quit was called (the host may end its loop).
        public static bool QuitRequested { get; internal set; }

        // Game time is the real clock times this rate: raise it to fast-forward waits.
        public static double ClockRate
        {
            get { return clockRate; }
            set { clockBase = Now; clockMark = clock.Elapsed.TotalSeconds; clockRate = value; }
        }

        internal static double Now { get { return clockBase + (clock.Elapsed.TotalSeconds - clockMark) * clockRate; } }

        public static string ResourcesRoot
        {
            get { return resourcesRoot ?? (resourcesRoot = FindResources()); }
            set { resourcesRoot = value; }
        }

        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    persistentDataPath = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "Burst");
                }
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set { persistentDataPath = value; }
        }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "002_Assets", "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "002_Assets", "Resources");
        }

        // The finger touches the screen: Input.GetMouseButtonDown(0) answers true during the next frame.
        public static void Tap() { tapFrame = Time.frameCount + 1; }

        internal static bool Tapped { get { return Time.frameCount == tapFrame; } }

        // Runs the action on the main thread at the start of the next frame; callable from any thread.
        public static void Post(Action action) { posted.Enqueue(action); }

        // One frame: posted actions, scene loads, Start, Update, coroutines, LateUpdate, end-of-frame yields, destroys.
        public static void Step()
        {
            if (stepping) throw new InvalidOperationException("Player.Step called from inside a frame");
            stepping = true;
            try
            {
                // As in Unity, a frame counts at most a third of a second (of real time), so a pause
                // between frames (a test's setup, a debugger) does not leap game time ahead.
                var now = Now;
                Time.BeginFrame(Math.Min(now - lastFrame, MaximumDeltaTime * clockRate));
                lastFrame = now;
                while (posted.TryDequeue(out var action))
                {
                    try { action(); } catch (Exception e) { Report(e); }
                }
                LoadPendingScenes();
                var snapshot = behaviours.ToList();
                foreach (var mb in snapshot)
                {
                    if (mb.started || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    if (Messages.Send(mb, "Start") is System.Collections.IEnumerator routine && mb.isActiveAndEnabled)
                        Coroutines.Start(mb, routine, "Start");
                }
                Send(snapshot, "FixedUpdate");
                Send(snapshot, "Update");
                Coroutines.Resume(false);
                Send(snapshot, "LateUpdate");
                Coroutines.Resume(true);
                foreach (var d in pendingDestroys.Where(d => d.time <= Time.time).ToList())
                {
                    pendingDestroys.Remove(d);
                    DestroyNow(d.obj);
                }
            }
            finally { stepping = false; }
        }

        static void Send(List<MonoBehaviour> snapshot, string message)
        {
            foreach (var mb in snapshot)
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled && Messages.Has(mb, message))
                    Messages.Send(mb, message);
        }

        // The device leaves the app (true) or comes back to it (false): OnApplicationPause to every active script.
        public static void Pause(bool paused)
        {
            foreach (var mb in behaviours.ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnApplicationPause"))
                    Messages.Send(mb, "OnApplicationPause", paused);
        }

        // Steps frames until done() answers true (true) or the real-time timeout passes (false).
        public static bool RunUntil(Func<bool> done, double timeoutSeconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                if (done()) return true;
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Step();
                Thread.Sleep(1);
            }
        }

        // Destroys every object (kept ones too), stops coroutines, clears recorded scenes and exceptions.
        public static void Reset()
        {
            pendingDestroys.Clear();
            pendingScenes.Clear();
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList())
                Lifecycle.DestroyGameObject(go);
            sceneObjects.Clear();
            behaviours.Clear();
            Coroutines.Clear();
            while (posted.TryDequeue(out _)) { }
            sceneLoads.Clear();
            exceptions.Clear();
            SceneManager.activeScene = "";
            QuitRequested = false;
            tapFrame = -1;
            LocationEnabled = false;
            PlayerPrefs.Forget();
            Time.timeScale = 1f;
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Register(GameObject go) { sceneObjects.Add(go); }
        internal static void Unregister(GameObject go) { sceneObjects.Remove(go); }
        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void Unregister(MonoBehaviour mb) { behaviours.Remove(mb); }
        internal static List<GameObject> SceneObjects() { return sceneObjects.ToList(); }

        internal static void ScheduleDestroy(Object obj, float delay) { pendingDestroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go) Lifecycle.DestroyGameObject(go);
            else if (obj is Component c) Lifecycle.DestroyComponent(c);
            else if (obj != null) obj.destroyed = true;
        }

        // A scene load: recorded and printed now; the old scene's objects go, and the load completes, next frame.
        internal static AsyncOperation LoadScene(string name, bool additive)
        {
            sceneLoads.Add(name);
            Console.WriteLine("[scene] " + name);
            var op = new AsyncOperation();
            pendingScenes.Add((name, additive, op));
            return op;
        }

        static void LoadPendingScenes()
        {
            foreach (var load in pendingScenes.ToList())
            {
                if (!load.op.allowSceneActivation) { load.op.progress = 0.9f; continue; }
                pendingScenes.Remove(load);
                if (!load.additive)
                {
                    foreach (var go in sceneObjects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
                        Lifecycle.DestroyGameObject(go);
                    SceneManager.activeScene = load.name;
                }
                load.op.Complete();
                try { SceneLoadRequested?.Invoke(load.name); } catch (Exception e) { Report(e); }
                if (load.additive) continue;
                foreach (var mb in behaviours.ToList())
                    if (!mb.destroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnLevelWasLoaded"))
                        Messages.Send(mb, "OnLevelWasLoaded", 0);
            }
        }
    }
}
