// Stand-in for the Unity engine: Resources (TextAssets from the Resources folder that ships with the game,
// prefabs registered by the start program, blank art) and TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }
        public byte[] bytes { get { return _bytes; } }
        public string text
        {
            get
            {
                var n = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, n, _bytes.Length - n);
            }
        }
    }

    public static class Resources
    {
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // The file <Resources>/<path>.<any extension>.
        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            var prefab = Engine.Prefab(path);
            if (prefab != null)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            // Any file of that name loads as a TextAsset of its raw bytes, so Load(path) on an
            // image gives a TextAsset, unlike Unity.
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = FindFile(path);
                if (file != null) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            }
            // The app's art is not shipped: images and sounds load as blank assets.
            return Placeholders.BlankAsset(type, Path.GetFileName(path));
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded; the operation is done at once, where Unity's completes later.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
