// Stands in for the Unity player at the program's start: it does the host's part and no more.
// It starts the game server stand-in on the port the settings asset names, creates the root
// objects of the first scene (Startup), runs the frame loop, prints each request and each scene
// load, and ends when the program asks for a scene that isn't written (every scene after Startup).
using System;
using System.Linq;
using Assets.Scripts.Configuration;
using GameServer;
using UnityEngine;
using UnityEngine.StandIn;

namespace UnityPlayer
{
    public static class Program
    {
        private const double TimeoutSeconds = 120;

        public static int Main(string[] args)
        {
            var data = args.Length > 0 ? args[0] : StandInServer.DefaultDataRoot();
            var port = new Uri(ClientSettings.Instance.AndroidApiUrl).Port;

            using (var server = new StandInServer(data, port))
            {
                server.Requested += (method, path, status) => Console.WriteLine($"[request] {method} {path} -> {status}");
                Console.WriteLine($"[player] game server stand-in on {server.BaseUrl}, serving {server.DataRoot}");

                Console.WriteLine("[player] scene Startup");
                StartupScene.Create();
                // Only Startup is written: the first scene asked for ends the run.
                var ended = Player.RunUntil(() => Player.SceneLoads.Count > 0 || Player.QuitRequested, TimeoutSeconds);
                var unwritten = Player.SceneLoads.FirstOrDefault();

                foreach (var exception in Player.Exceptions)
                    Console.WriteLine("[exception] " + exception);
                if (!ended)
                {
                    Console.WriteLine($"[player] no scene load within {TimeoutSeconds} s: stopping.");
                    return 1;
                }
                Console.WriteLine(unwritten != null ? $"[player] scene {unwritten} is not written: stopping." : "[player] quit.");
                return 0;
            }
        }
    }

    /// <summary>
    /// The root objects of the Startup scene: StartupInitializer and the singletons the start
    /// finds there (GlobalObject, which StartupInitializer writes the device keys to before its
    /// own fallback would create one; the global navigator with its notice dialogs, sub menus,
    /// overlays and scene history; the loading overlay), and the objects kept across scenes that
    /// nothing else creates: the sound and voice players, local notifications, billing, the log
    /// collector, video recording and the server clock (kept by the object it sits on). Their
    /// other fields are left to the blank placeholders a scene would fill.
    /// </summary>
    public static class StartupScene
    {
        public static void Create()
        {
            new GameObject("GlobalObject").AddComponent<GlobalObject>();
            var navigator = new GameObject("GlobalNavigator");
            navigator.AddComponent<Canvas>();
            var canvasGroup = navigator.AddComponent<CanvasGroup>();
            navigator.AddComponent<GlobalNavigatorController>().GlobalNavigatorCanvasGroup = canvasGroup;
            navigator.AddComponent<GlobalSceneHistory>();
            var notices = new GameObject("NoticeManager");
            notices.transform.SetParent(navigator.transform, false);
            notices.AddComponent<NoticeManager>().GlobalNavigatorCanvasGroup = canvasGroup;
            Child<GlobalNavigatorSubMenuManager>(navigator);
            Child<GlobalNavigatorOverlayManager>(navigator);

            new GameObject("Loading").AddComponent<Loading>();
            Root<GlobalAudioMixer>();
            Root<BgmController>();
            Root<SystemSeController>();
            Root<VoiceController>();
            Root<LocalNotificationManager>();
            Root<GoogleIABController>();
            Root<UnhandledLogCollector>();
            Root<EveryplayController>();
            var clock = new GameObject("NtpDateTime");
            clock.AddComponent<DontDestroyOnLoad>();
            clock.AddComponent<NtpDateTime>();
            new GameObject("StartupInitializer").AddComponent<StartupInitializer>();
        }

        private static void Root<T>() where T : Component
        {
            new GameObject(typeof(T).Name).AddComponent<T>();
        }

        private static void Child<T>(GameObject parent) where T : Component
        {
            var child = new GameObject(typeof(T).Name);
            child.transform.SetParent(parent.transform, false);
            child.AddComponent<T>();
        }
    }
}
