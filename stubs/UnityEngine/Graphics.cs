/* Stand-in for the Unity engine (UnityEngine): assets and scene parts that only hold data: Texture2D (a pixel
   array), Sprite, Mesh (vertices and colours, as TextMeshPro pushes them), and the components Renderer/MeshRenderer,
   Collider/BoxCollider, Light and ParticleSystem. */
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            pixels = new Color[width * height];
            Array.Fill(pixels, Color.white);
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        // pivot comes normalized (0..1) and is kept in pixels, as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height) throw new ArgumentException("Sprite rect outside the texture");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = Array.Empty<Vector3>();
        Color32[] m_Colors32 = Array.Empty<Color32>();
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Color32[] colors32 { get => (Color32[])m_Colors32.Clone(); set => m_Colors32 = (Color32[])value.Clone(); }
    }

    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }

    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public sealed class Light : Behaviour { }
    public sealed class ParticleSystem : Component { }
}
