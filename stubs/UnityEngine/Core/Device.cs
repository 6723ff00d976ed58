// Stands in for the Unity engine: the device (Screen, Input, SystemInfo, Handheld, LayerMask, Physics2D). No screen,
// location or physics here: they answer as an idle device; the screen is touched only where the host taps.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static LocationService location { get; } = new LocationService();
        public static bool GetKeyDown(KeyCode key) { return false; }
        // The finger touches the screen only where the host says so (Player.Tap): for one frame.
        public static bool GetMouseButtonDown(int button) { return button == 0 && StandIn.Player.Tapped; }
    }

    // Location is off on this device, as when the user has not allowed it, unless the host turns it
    // on (StandIn.Player.LocationEnabled): then it runs at once, at latitude and longitude 0.
    public class LocationService
    {
        public bool isEnabledByUser { get { return StandIn.Player.LocationEnabled; } }
        public LocationServiceStatus status { get; private set; } = LocationServiceStatus.Stopped;
        public LocationInfo lastData { get { return new LocationInfo(); } }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get { return 0f; } }
        public float longitude { get { return 0f; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn"; } }
        public static string operatingSystem { get { return System.Environment.OSVersion.ToString(); } }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public enum Space { World = 0, Self = 1 }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        // Built-in layer names only; the project's own layers are set in the editor, which is not here (-1).
        public static int NameToLayer(string layerName) { return System.Array.IndexOf(builtIn, layerName); }
    }

    public class Collider2D : Component
    {
        [SerializeField] Vector2 m_Offset;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    // The Java bridge of an Android player. There is no Java VM here: the API level (SDK_INT) reads as
    // StandIn.Player.AndroidApiLevel, any other static field as its type's default.
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName)
        {
            return fieldName == "SDK_INT" ? (T)(object)StandIn.Player.AndroidApiLevel : default(T);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
        public Transform transform { get { return collider?.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point) { return null; }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
    }
}
