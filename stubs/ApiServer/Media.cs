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
        private static readonly uint[] _crcTable = _MakeCrcTable();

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

        /// <summary>8-bit RGBA PNG (colour type 6, filter 0 on every row).</summary>
        public static byte[] Png(int width, int height, Func<int, int, byte[]> pixel)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) raw.Write(pixel(x, y), 0, 4);
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                raw.Position = 0;
                raw.CopyTo(z);
            }
            var ihdr = new byte[13];
            _PutBE(ihdr, 0, width);
            _PutBE(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            _Chunk(png, "IHDR", ihdr);
            _Chunk(png, "IDAT", idat.ToArray());
            _Chunk(png, "IEND", new byte[0]);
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

        private static void _Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            _PutBE(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xffffffff;
            for (int i = 4; i < 8; i++) crc = _crcTable[(crc ^ head[i]) & 0xff] ^ (crc >> 8);
            foreach (byte b in data) crc = _crcTable[(crc ^ b) & 0xff] ^ (crc >> 8);
            var tail = new byte[4];
            _PutBE(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }

        private static void _PutBE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static uint[] _MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
