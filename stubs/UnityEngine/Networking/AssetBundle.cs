// Stand-in for the Unity engine: asset bundles, their cache and version hashes. The bundle format of this stand-in
// is a ZIP of PNG images: entry "stamp_1.png" becomes a Texture2D and a Sprite named "stamp_1". The bundle's own
// name is the file name in its URL; loading that name with sub-assets gives every sprite in entry order.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private readonly List<Sprite> _sprites = new List<Sprite>();

        /// <summary>Reads the ZIP body; null when it is not a ZIP or holds no PNG.</summary>
        internal static AssetBundle Read(byte[] zip, string url)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(new Uri(url).AbsolutePath) };
            try
            {
                using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
                foreach (var entry in archive.Entries)
                {
                    if (!entry.Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) continue;
                    using var s = entry.Open();
                    var bytes = new MemoryStream();
                    s.CopyTo(bytes);
                    var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(entry.Name) };
                    if (!texture.LoadImage(bytes.ToArray())) continue;
                    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = texture.name;
                    bundle._sprites.Add(sprite);
                }
            }
            catch (InvalidDataException) { return null; }
            return bundle._sprites.Count > 0 ? bundle : null;
        }

        /// <summary>The named asset with its sub-assets of type T: the bundle's own name stands for the atlas of all sprites.</summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            var sprites = string.Equals(name, this.name, StringComparison.OrdinalIgnoreCase)
                ? _sprites
                : _sprites.Where(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)).ToList();
            return sprites.Cast<Object>().Concat(sprites.Select(s => s.texture)).OfType<T>().ToArray();
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly string _hex;

        private Hash128(string hex) { _hex = hex; }

        /// <summary>Reads up to 32 hex digits; missing digits are 0.</summary>
        public static Hash128 Parse(string hashString)
        {
            var hex = new string((hashString ?? "").ToLowerInvariant().Where(Uri.IsHexDigit).Take(32).ToArray());
            return new Hash128(hex.PadRight(32, '0'));
        }

        public bool isValid => ToString() != new string('0', 32);
        public override string ToString() => _hex ?? new string('0', 32);
        public bool Equals(Hash128 other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is Hash128 h && Equals(h);
        public override int GetHashCode() => ToString().GetHashCode();
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }

    /// <summary>Downloaded bundles kept by file name and version hash for the life of the program.</summary>
    public static class Caching
    {
        private static readonly Dictionary<string, byte[]> _bundles = new Dictionary<string, byte[]>();

        private static string Key(string url, Hash128 hash) =>
            (Uri.TryCreate(url, UriKind.Absolute, out var uri) ? Path.GetFileName(uri.AbsolutePath) : url) + "@" + hash;

        public static bool ClearCache()
        {
            _bundles.Clear();
            return true;
        }

        /// <summary>True when that version is cached (its last use would be refreshed).</summary>
        public static bool MarkAsUsed(string url, Hash128 hash) => _bundles.ContainsKey(Key(url, hash));

        internal static byte[] Find(string url, Hash128 hash) => _bundles.TryGetValue(Key(url, hash), out var b) ? b : null;

        internal static void Keep(string url, Hash128 hash, byte[] bundle) => _bundles[Key(url, hash)] = bundle;
    }
}
