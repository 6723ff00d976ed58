// Stands in for the Unity engine: Camera (nothing is rendered; it keeps what is set).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public float orthographicSize { get; set; } = 5f;

        // An orthographic camera looking down +z at its own position, over a Screen-sized viewport.
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var h = orthographicSize * 2f;
            var w = h * Screen.width / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * w, c.y + (p.y - 0.5f) * h, c.z + p.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var h = orthographicSize * 2f;
            var w = h * Screen.width / Screen.height;
            var c = transform.position;
            return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
    }
}
