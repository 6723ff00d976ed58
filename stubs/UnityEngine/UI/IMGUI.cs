// Stands in for the Unity engine: the immediate-mode GUI styles (nothing is drawn).
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public Font font { get; set; }
        /// <summary>
        /// Unity's GUIStyle lets its states and padding be assigned; in this stub they are
        /// get-only.
        /// </summary>
        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState hover { get; } = new GUIStyleState();
        public GUIStyleState onHover { get; } = new GUIStyleState();
        public RectOffset padding { get; } = new RectOffset();
    }
}
