// Stands in for the Unity engine: asset types. There is no art: each is a blank placeholder that keeps what is set on it.
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public Vector2 pivot { get; set; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        internal Material() { }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        // A material has the properties that were set on it (color always).
        public bool HasProperty(string name) { return name == "_Color"; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public sealed class Font : Object { }

    // A clip with no sound: zero length, so whatever plays it ends at once.
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class RuntimeAnimatorController : Object { }

    public sealed class AnimationClip : Object
    {
        public float length { get { return 0f; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }
}
