// Stand-in for UnityEngine's asset types (Texture, Texture2D, RenderTexture, Sprite, Material, Shader, Font, AudioClip, TextAsset, Mesh): plain objects holding real pixels and state, PNG through BigGustave.
using System;
using System.Collections.Generic;
using BigGustave;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public enum FilterMode { Bilinear = 1 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    // Pixels are stored row by row from the bottom row up, as Unity does.
    public class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        /// <summary>
        /// The format and mipChain arguments are ignored in this stub; Unity creates the texture in
        /// that format, with a mipmap chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Stand-in only: the blank art (opaque white 64x64) served for a missing texture or image file.
        public static Texture2D Placeholder()
        {
            var t = new Texture2D(64, 64);
            Array.Fill(t.m_Pixels, Color.white);
            return t;
        }

        public Color GetPixel(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            return m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            m_Pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        // Pixels are live already; nothing to upload.
        public void Apply() { }

        // Copies a block of RenderTexture.active (bottom-left origin) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return; // no screen pixels without a renderer
            int sx = (int)source.x, sy = (int)source.y;
            int w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                int srcY = sy + j, dstY = destY + j;
                if (srcY < 0 || srcY >= rt.height || dstY < 0 || dstY >= height) continue;
                for (int i = 0; i < w; i++)
                {
                    int srcX = sx + i, dstX = destX + i;
                    if (srcX < 0 || srcX >= rt.width || dstX < 0 || dstX >= width) continue;
                    m_Pixels[dstY * width + dstX] = rt.pixels[srcY * rt.width + srcX];
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
                }
            }
            return builder.Save();
        }

        // PNG only. Resizes the texture to the image; bytes it can't decode leave it as it is and return false.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(data);
            }
            catch (Exception)
            {
                return false;
            }
            var pixels = new Color[png.Width * png.Height];
            for (int y = 0; y < png.Height; y++)
            {
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    pixels[y * png.Width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            }
            width = png.Width;
            height = png.Height;
            m_Pixels = pixels;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        // Stand-in only: the target's pixels (bottom row first); GL.Clear fills them, ReadPixels reads them.
        public Color[] pixels;

        /// <summary>
        /// depth is ignored and only colour pixels are kept; Unity gives the target a depth buffer
        /// with that many bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Frees the contents; the target comes back blank when used again.
        public void Release()
        {
            pixels = new Color[width * height];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public bool packed => false;
        public float pixelsPerUnit { get; private set; }
        // In pixels from the rect's bottom-left corner, as Unity gives it.
        public Vector2 pivot { get; private set; }

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit,
                                         (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>
        /// extrude and meshType are ignored, as this stub builds no sprite mesh; Unity uses them to
        /// shape the mesh it generates.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f,
                                    uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
            };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with the name asked for, even a name no shader has; Unity
        /// returns null for such a name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_TextureScales = new Dictionary<string, Vector2>(source.m_TextureScales);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTextureScale(string name, Vector2 value) { m_TextureScales[name] = value; }
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // Stand-in only: the silent clip served for a missing sound, named by its Resources path (1 s long).
        public static AudioClip Placeholder(string path) => new AudioClip { name = path, length = 1f };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
        /// <summary>
        /// Assigning vertices here leaves bounds as they were set; Unity recalculates the bounds
        /// when a vertex array is assigned.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }
}

namespace UnityEngine.Rendering
{
    // the blend factors a material's _BlendSrc/_BlendDst take
    public enum BlendMode { Zero = 0, One = 1 }
}
