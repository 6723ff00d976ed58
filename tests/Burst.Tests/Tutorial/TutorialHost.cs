using System.IO;
using Burst.Tests.Common;
using Burst.Tests.Start;
using UnityEngine;
using UnityEngine.StandIn;

namespace Burst.Tests.Tutorial
{
    /// <summary>
    /// The program started up to its TopScene request as the common part's tests start it, then
    /// the server answering from this part's data.
    /// </summary>
    public abstract class TutorialHost : CommonHost
    {
        public static new string DataRoot { get; } = Path.Combine(Path.GetDirectoryName(StartHost.DataRoot), "..", "Tutorial", "data");

        /// <summary>The tutorial plays music and sounds: a later test starts from none playing.</summary>
        public override void Dispose()
        {
            base.Dispose();
            ResetSound();
        }

        protected static void BeginOnTutorialData()
        {
            Begin();
            StartHost.Serve(DataRoot);
            Player.Step();
        }

        /// <summary>Runs the frame loop for a while of game time.</summary>
        protected static void Wait(float seconds)
        {
            var end = Time.time + seconds;
            Player.RunUntil(() => Time.time >= end, seconds + 5);
        }
    }
}
