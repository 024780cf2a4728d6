/* Stand-in for the Unity engine (UnityEngine): assets and scene parts that only hold data: Texture2D (its
   size), Sprite, Mesh (vertices, as TextMeshPro pushes them), and the components Renderer/MeshRenderer,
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
        /// <summary>
        /// Filter and wrap mode are dropped here and can't be read back; Unity keeps both.
        /// </summary>
        public FilterMode filterMode { set { } }
        public TextureWrapMode wrapMode { set { } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>
        /// SetPixel and Apply do nothing here; Unity stores the pixel and Apply uploads it.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height) throw new ArgumentException("Sprite rect outside the texture");
            return new Sprite();
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = Array.Empty<Vector3>();
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Color32[] colors32 { set { } }
    }

    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }

    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public sealed class Light : Behaviour { }
    public sealed class ParticleSystem : Component { }
}
