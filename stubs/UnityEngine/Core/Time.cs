// Stands in for the Unity engine: Time, following the real clock (times Player.ClockRate).
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)Player.Now; } }

        internal static void BeginFrame(double elapsed)
        {
            frameCount++;
            deltaTime = (float)elapsed * timeScale;
            time += deltaTime;
        }
    }
}
