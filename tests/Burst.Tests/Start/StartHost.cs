using System;
using System.IO;
using System.Runtime.CompilerServices;
using Assets.Scripts.Configuration;
using GameServer;
using UnityEngine.StandIn;

namespace Burst.Tests.Start
{
    /// <summary>
    /// The host's part at the start, for tests: one game server stand-in for the test run on a
    /// free port (asset-bundle URLs are kept once built, so the port stays the same), the
    /// settings pointed at it, a fresh Unity stand-in and the Startup scene's root objects.
    /// </summary>
    internal static class StartHost
    {
        private static StandInServer _server;

        public static string DataRoot { get; } = Path.Combine(Here(), "data");

        private static string ResourcesRoot { get; } = Path.GetFullPath(Path.Combine(Here(), "..", "..", "..", "002_Assets", "Resources"));

        public static StandInServer Server
        {
            get { return _server ?? (_server = new StandInServer(DataRoot, 0)); }
        }

        /// <summary>A fresh player and PlayerPrefs, the server answering from dataRoot.</summary>
        public static void Begin(string dataRoot)
        {
            Player.Reset();
            Player.ResourcesRoot = ResourcesRoot;
            Player.ClockRate = 1;
            Player.PersistentDataPath = Path.Combine(Path.GetTempPath(), "burst-start-" + Guid.NewGuid().ToString("N"));
            Serve(dataRoot);
        }

        /// <summary>The server answering from dataRoot, the settings pointing at it.</summary>
        public static void Serve(string dataRoot)
        {
            Server.DataRoot = dataRoot;
            var settings = ClientSettings.Instance;
            settings.AndroidApiUrl = Server.BaseUrl;
            settings.NotGamingApiUrl = Server.BaseUrl + "notgaming/";
            settings.AssetBundleUrl = Server.BaseUrl + "assetbundles/";
        }

        /// <summary>
        /// As stubs/UnityPlayer creates them, the log collector held off: a test builds only part
        /// of its scenes, and the exceptions of the parts it leaves out would come up as the
        /// game's error notice.
        /// </summary>
        public static void CreateStartupScene()
        {
            UnityPlayer.StartupScene.Create();
            UnityEngine.Object.FindObjectOfType<UnhandledLogCollector>().enabled = false;
        }

        private static string Here([CallerFilePath] string sourceFile = null)
        {
            return Path.GetDirectoryName(sourceFile);
        }
    }
}
