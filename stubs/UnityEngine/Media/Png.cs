// Stand-in for the Unity engine: the PNG reader behind Texture2D.LoadImage (8-bit and lower depths of gray, RGB,
// palette, gray+alpha and RGBA; 16-bit samples keep their high byte; non-interlaced images only).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    internal static class Png
    {
        /// <summary>Decodes a PNG into pixels with the bottom row first (Unity's order); null if it is not a PNG it reads.</summary>
        internal static Color32[] Decode(byte[] png, out int width, out int height)
        {
            width = height = 0;
            if (png == null || png.Length < 8 || png[0] != 0x89 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return null;
            int depth = 0, type = 0, interlace = 0;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= png.Length;)
            {
                int len = (png[p] << 24) | (png[p + 1] << 16) | (png[p + 2] << 8) | png[p + 3];
                string kind = System.Text.Encoding.ASCII.GetString(png, p + 4, 4);
                int d = p + 8;
                if (len < 0 || d + len > png.Length) return null;
                if (kind == "IHDR")
                {
                    width = BigEndian(png, d);
                    height = BigEndian(png, d + 4);
                    depth = png[d + 8];
                    type = png[d + 9];
                    interlace = png[d + 12];
                }
                else if (kind == "PLTE") palette = png.AsSpan(d, len).ToArray();
                else if (kind == "tRNS") alpha = png.AsSpan(d, len).ToArray();
                else if (kind == "IDAT") idat.Write(png, d, len);
                else if (kind == "IEND") break;
                p = d + len + 4;
            }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (width <= 0 || height <= 0 || channels == 0 || interlace != 0 || (type == 3 && palette == null)) return null;

            int bitsPerPixel = channels * depth;
            int stride = (width * bitsPerPixel + 7) / 8;
            int step = Math.Max(1, bitsPerPixel / 8);
            var raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                if (read < raw.Length) return null;
            }

            var pixels = new Color32[width * height];
            var prev = new byte[stride];
            var row = new byte[stride];
            int max = (1 << Math.Min(depth, 8)) - 1;
            for (int y = 0; y < height; y++)
            {
                int f = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
                Unfilter(f, row, prev, step);
                for (int x = 0; x < width; x++)
                {
                    Color32 c;
                    if (type == 3)
                    {
                        int i = Sample(row, x, 0, 1, depth);
                        byte a = alpha != null && i < alpha.Length ? alpha[i] : (byte)255;
                        c = 3 * i + 2 < palette.Length ? new Color32(palette[3 * i], palette[3 * i + 1], palette[3 * i + 2], a) : new Color32(0, 0, 0, a);
                    }
                    else
                    {
                        byte Get(int ch) => (byte)(Sample(row, x, ch, channels, depth) * 255 / max);
                        byte g = Get(0);
                        c = type switch
                        {
                            0 => new Color32(g, g, g, 255),
                            4 => new Color32(g, g, g, Get(1)),
                            2 => new Color32(g, Get(1), Get(2), 255),
                            _ => new Color32(g, Get(1), Get(2), Get(3)),
                        };
                    }
                    pixels[(height - 1 - y) * width + x] = c;
                }
                var t = prev; prev = row; row = t;
            }
            return pixels;
        }

        private static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        /// <summary>One sample of a pixel; 16-bit samples give their high byte, depths below 8 their packed bits.</summary>
        private static int Sample(byte[] row, int x, int ch, int channels, int depth)
        {
            if (depth >= 8) return row[(x * channels + ch) * (depth / 8)];
            int bit = (x * channels + ch) * depth;
            return (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
        }

        private static void Unfilter(int filter, byte[] row, byte[] prev, int step)
        {
            for (int i = 0; i < row.Length; i++)
            {
                int a = i >= step ? row[i - step] : 0, b = prev[i], c = i >= step ? prev[i - step] : 0;
                int add = filter switch
                {
                    1 => a,
                    2 => b,
                    3 => (a + b) >> 1,
                    4 => Paeth(a, b, c),
                    _ => 0,
                };
                row[i] = (byte)(row[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
