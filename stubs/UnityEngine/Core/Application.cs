// Stands in for the Unity engine: Application (platform, genuine check, level loads, URLs, log events).
using System;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get { return Player.Platform; } }
        public static bool isPlaying { get { return true; } }

        // This build is not altered.
        public static bool genuine { get { return true; } }

        public static string persistentDataPath { get { return Player.PersistentDataPath; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }

        public static void LoadLevel(string name) { Player.LoadScene(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Player.LoadScene(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Player.LoadScene(name, true); }

        // No browser here: the address asked for is printed.
        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }

        /// <summary>
        /// Unlike Unity, the process keeps running: only a flag is set for the host, and a line is
        /// printed.
        /// </summary>
        public static void Quit()
        {
            Player.QuitRequested = true;
            Console.WriteLine("[quit]");
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            foreach (LogCallback handler in logMessageReceived.GetInvocationList())
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("Exception in a log handler: " + e); }
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
        IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17,
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
