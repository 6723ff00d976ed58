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

        /// <summary>The music's state is static, kept for the app's life: back to none playing, as at a fresh start.</summary>
        protected static void ResetMusic()
        {
            foreach (var name in new[] { "_playingBgm", "_preparingBgm", "_playingGroup", "Source" })
            {
                typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, null);
            }

            foreach (var name in new[] { "BgmObjects", "_loadedClip" })
            {
                ((IDictionary)typeof(BgmController).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            }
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
