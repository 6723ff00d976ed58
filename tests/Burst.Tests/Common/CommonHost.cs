using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using Burst.Tests.Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Common
{
    /// <summary>
    /// The program started up to its TopScene request on the start's data (global objects, notices,
    /// navigator, asset-bundle manifest), then the server answering from this part's data; the
    /// requests it gets are recorded.
    /// </summary>
    public abstract class CommonHost : IDisposable
    {
        public static string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "Common", "data");

        private readonly ConcurrentQueue<string> _requests = new ConcurrentQueue<string>();
        private readonly Action<string, string, int> _record;

        protected CommonHost()
        {
            _record = (method, path, status) => _requests.Enqueue($"{path} {status}");
            StartHost.Server.Requested += _record;
            Prime31.StandIn.LocalNotifications.Scheduled.Clear();
        }

        public virtual void Dispose()
        {
            StartHost.Server.Requested -= _record;
            Player.Reset();
        }

        /// <summary>Requests of the path (as "path status"), in order.</summary>
        protected string[] Requests(string path)
        {
            return _requests.Where(x => x.StartsWith(path + " ")).ToArray();
        }

        /// <summary>
        /// The music's and the system sounds' state is static, kept for the app's life: back to
        /// none playing or loaded, as at a fresh start.
        /// </summary>
        protected static void ResetSound()
        {
            foreach (var (type, name) in new[] { (typeof(BgmController), "_playingBgm"), (typeof(BgmController), "_preparingBgm"), (typeof(BgmController), "_playingGroup"), (typeof(BgmController), "Source"), (typeof(SystemSeController), "_source") })
            {
                type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
            }

            foreach (var (type, name) in new[] { (typeof(BgmController), "BgmObjects"), (typeof(BgmController), "_loadedClip"), (typeof(SystemSeController), "NewSeObjectReferences"), (typeof(SystemSeController), "OldSeObjectReferences"), (typeof(SystemSeController), "_loadedClip") })
            {
                ((IDictionary)type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }

            typeof(SystemSeController).GetField("_preparing", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        protected static void Begin()
        {
            StartHost.Begin(StartHost.DataRoot);
            // The loaded scene's own navigator settings come with it, as a scene holds them.
            Action<string> settings = scene => new GameObject("GlobalNavigatorSettings").AddComponent<GlobalNavigatorSettings>();
            Player.SceneLoadRequested += settings;
            StartHost.CreateStartupScene();
            var started = Player.RunUntil(() => Application.loadedLevelName == "TopScene", 20);
            Player.SceneLoadRequested -= settings;
            Assert.True(started, "no start");
            StartHost.Serve(DataRoot);
        }
    }
}
