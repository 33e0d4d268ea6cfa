// Stand-in for the Unity engine (UnityEngine.Texture, UnityEngine.Texture2D, UnityEngine.TextureFormat), written from the project's callers.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }

    // Real pixel storage (mip level 0, 8 bits a channel; y = 0 is the bottom row). Nothing is rendered,
    // so a new texture is clear black and ReadPixels reads an opaque black screen.
    public class Texture2D : Texture
    {
        private readonly TextureFormat m_Format;
        private Color32[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("Texture2D size must be positive");
            }
            m_Width = width;
            m_Height = height;
            m_Format = format;
            m_Pixels = new Color32[width * height];
            if (!HasAlpha)
            {
                for (int i = 0; i < m_Pixels.Length; i++)
                {
                    m_Pixels[i].a = 255;
                }
            }
        }

        // A blank placeholder of the given size (downloaded images, assets that are not written).
        internal Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false)
        {
        }

        // A blank 2 x 2 placeholder.
        internal Texture2D() : this(2, 2)
        {
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        private bool HasAlpha
        {
            get { return m_Format != TextureFormat.RGB24; }
        }

        // Outside the texture the coordinates are clamped to the edge.
        public void SetPixel(int x, int y, Color color)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            m_Pixels[y * m_Width + x] = ToStored(color);
        }

        internal Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        // Row by row from the bottom. Level 0 is the stored image; a smaller level is sampled from it.
        public Color[] GetPixels(int miplevel)
        {
            int w = Math.Max(1, m_Width >> miplevel);
            int h = Math.Max(1, m_Height >> miplevel);
            Color[] result = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (miplevel == 0)
                    {
                        result[y * w + x] = m_Pixels[y * w + x];
                    }
                    else
                    {
                        result[y * w + x] = GetPixelBilinear((x + 0.5f) / w, (y + 0.5f) / h);
                    }
                }
            }
            return result;
        }

        // Level 0 only; the colours must cover the whole texture.
        public void SetPixels(Color[] colors, int miplevel)
        {
            if (miplevel != 0)
            {
                return;
            }
            if (colors == null || colors.Length != m_Pixels.Length)
            {
                throw new ArgumentException("SetPixels: the array must hold width x height colours");
            }
            for (int i = 0; i < colors.Length; i++)
            {
                m_Pixels[i] = ToStored(colors[i]);
            }
        }

        // u and v run 0..1 over the texture, clamped at the edges; pixel centres are at (i + 0.5) / size.
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f;
            float fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color c00 = GetPixel(x0, y0);
            Color c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1);
            Color c11 = GetPixel(x0 + 1, y0 + 1);
            Color bottom = Color.Lerp(c00, c10, tx);
            Color top = Color.Lerp(c01, c11, tx);
            return Color.Lerp(bottom, top, ty);
        }

        // Copies the screen rectangle to (destX, destY). Nothing is rendered, so the screen is black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            Color black = new Color(0f, 0f, 0f, 1f);
            Color32 stored = ToStored(black);
            for (int y = destY; y < destY + h && y < m_Height; y++)
            {
                for (int x = destX; x < destX + w && x < m_Width; x++)
                {
                    if (x >= 0 && y >= 0)
                    {
                        m_Pixels[y * m_Width + x] = stored;
                    }
                }
            }
        }

        // The pixels are already stored; there is no GPU copy to update.
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            return ImageCodec.EncodePng(m_Pixels, m_Width, m_Height, HasAlpha);
        }

        // Baseline JPEG at quality 75; alpha is dropped.
        public byte[] EncodeToJPG()
        {
            return ImageCodec.EncodeJpeg(m_Pixels, m_Width, m_Height);
        }

        private Color32 ToStored(Color color)
        {
            Color32 c = new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), HasAlpha ? ToByte(color.a) : (byte)255);
            return c;
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Mathf.Clamp01(value) * 255f);
        }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5,
    }
}
