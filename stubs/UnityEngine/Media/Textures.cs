// Stand-in for the Unity engine: textures (pixels kept in memory, PNG loading), sprites and render textures
// (no GPU: a render texture is a size and format that can be made active).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        protected int _width, _height;

        public virtual int width => _width;
        public virtual int height => _height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
            format = textureFormat;
            _pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        /// <summary>Pixels from the bottom row up, as Unity orders them.</summary>
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        /// <summary>Replaces size and pixels with a decoded PNG; false (texture unchanged) for data it cannot read.</summary>
        public bool LoadImage(byte[] data)
        {
            var pixels = Png.Decode(data, out int w, out int h);
            if (pixels == null) return false;
            _width = w;
            _height = h;
            _pixels = pixels;
            format = TextureFormat.RGBA32;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        /// <summary>Stand-in only: a blank sprite (no texture) for empty serialized references.</summary>
        public Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite: the rect is outside the texture");
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _released = new List<RenderTexture>();
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; }
        public RenderTextureFormat format { get; }
        public static RenderTexture active { get; set; }

        /// <summary>Allocates the texture; with no GPU memory to run out of, it always succeeds.</summary>
        public bool Create() => true;

        /// <summary>Contents are not kept by this stand-in, so there is nothing to discard.</summary>
        public void DiscardContents(bool discardColor, bool discardDepth) { }

        /// <summary>Reuses a released temporary texture of the same size and format, else makes one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            int i = _released.FindIndex(t => t != null && t._width == width && t._height == height && t.depth == depthBuffer && t.format == format);
            if (i < 0) return new RenderTexture(width, height, depthBuffer, format);
            var found = _released[i];
            _released.RemoveAt(i);
            return found;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !_released.Contains(temp)) _released.Add(temp);
        }
    }
}
