// Stand-in for the app's API server: the media it serves, computed in code (PNG images, the sticker
// bundle as a ZIP of PNGs, speech as raw big-endian PCM, song previews as WAV).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ApiServer
{
    public static class Media
    {
        /// <summary>A stable hash (string.GetHashCode differs per process).</summary>
        public static int Hash(string s)
        {
            int h = 17;
            foreach (char c in s) h = unchecked(h * 31 + c);
            return h & 0x7fffffff;
        }

        /// <summary>RGBA colour from a hue in degrees, full saturation.</summary>
        public static byte[] Hue(int degrees, byte alpha = 255)
        {
            double h = (degrees % 360) / 60.0, x = 1 - Math.Abs(h % 2 - 1);
            double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x }
                : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
            return new[] { (byte)(rgb[0] * 200 + 40), (byte)(rgb[1] * 200 + 40), (byte)(rgb[2] * 200 + 40), alpha };
        }

        /// <summary>An image for a name: "background" is a portrait gradient, others a disc on a tint.</summary>
        public static byte[] Image(string name)
        {
            int hue = Hash(name) % 360;
            if (name == "background")
            {
                return Png(90, 160, (x, y) => {
                    var top = Hue(hue); var bottom = Hue(hue + 60);
                    var c = new byte[4];
                    for (int i = 0; i < 3; i++) c[i] = (byte)(top[i] + (bottom[i] - top[i]) * y / 159);
                    c[3] = 255;
                    return c;
                });
            }
            return Png(64, 64, (x, y) => {
                int dx = x - 32, dy = y - 32;
                return dx * dx + dy * dy < 24 * 24 ? Hue(hue) : Hue(hue + 180, 255);
            });
        }

        /// <summary>Sticker N: a disc of its own colour with N dots, transparent outside.</summary>
        public static byte[] Sticker(int n)
        {
            return Png(64, 64, (x, y) => {
                int dx = x - 32, dy = y - 32;
                if (dx * dx + dy * dy >= 30 * 30) return new byte[] { 0, 0, 0, 0 };
                for (int i = 0; i < n; i++)
                {
                    double a = 2 * Math.PI * i / n;
                    int cx = 32 + (int)(16 * Math.Cos(a)), cy = 32 + (int)(16 * Math.Sin(a));
                    if ((x - cx) * (x - cx) + (y - cy) * (y - cy) < 16) return new byte[] { 255, 255, 255, 255 };
                }
                return Hue(n * 45);
            });
        }

        /// <summary>The sticker bundle: a ZIP holding stamp_0.png .. stamp_7.png (the app sends stamp_N as "@N+1@").</summary>
        public static byte[] StickerBundle()
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    for (int n = 0; n < 8; n++)
                    {
                        using (var s = zip.CreateEntry("stamp_" + n + ".png").Open())
                        {
                            var png = Sticker(n);
                            s.Write(png, 0, png.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>A QR code of the text, as a PNG.</summary>
        public static byte[] Qr(string text)
        {
            var qr = new ZXing.BarcodeWriterPixelData
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions { Width = 200, Height = 200, Margin = 2 },
            }.Write(text);
            return Png(qr.Width, qr.Height, (x, y) => { var v = qr.Pixels[(y * qr.Width + x) * 4]; return new byte[] { v, v, v, 255 }; });
        }

        /// <summary>8-bit RGBA PNG, written by StbImageWriteSharp.</summary>
        public static byte[] Png(int width, int height, Func<int, int, byte[]> pixel)
        {
            var rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++) Array.Copy(pixel(x, y), 0, rgba, (y * width + x) * 4, 4);
            }
            var png = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }

        /// <summary>
        /// Speech: raw signed 16-bit big-endian mono 16 kHz PCM, no header. One 0.1 s syllable per
        /// character (at most 150), its pitch taken from the character.
        /// </summary>
        public static byte[] Speech(string text)
        {
            const int rate = 16000, perChar = rate / 10;
            int chars = Math.Min(text.Length, 150);
            var pcm = new byte[chars * perChar * 2];
            for (int i = 0; i < chars; i++)
            {
                double f = 160 + (text[i] % 16) * 12;
                for (int k = 0; k < perChar; k++)
                {
                    double t = (double)k / rate;
                    short v = (short)(8000 * Math.Sin(Math.PI * k / perChar) * Math.Sin(2 * Math.PI * f * t));
                    int at = (i * perChar + k) * 2;
                    pcm[at] = (byte)(v >> 8);
                    pcm[at + 1] = (byte)v;
                }
            }
            return pcm;
        }

        /// <summary>Song preview: a WAV (RIFF, PCM16 mono 22.05 kHz) of sixteen 0.5 s notes chosen from the url
        /// (8 s: long enough for a person to press stop).</summary>
        public static byte[] Preview(string url)
        {
            const int rate = 22050, perNote = rate / 2, notes = 16;
            int h = Hash(url);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int dataLength = notes * perNote * 2;
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + dataLength);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataLength);
            for (int n = 0; n < notes; n++)
            {
                double f = 262 * Math.Pow(2, ((h >> (n * 4)) % 12) / 12.0);
                for (int k = 0; k < perNote; k++)
                {
                    w.Write((short)(6000 * Math.Sin(Math.PI * k / perNote) * Math.Sin(2 * Math.PI * f * k / rate)));
                }
            }
            w.Flush();
            return ms.ToArray();
        }
    }
}
