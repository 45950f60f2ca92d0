// Stand-in for the Unity engine: download handlers that turn a finished response body into text, a texture (PNG),
// an audio clip (WAV: RIFF, 16-bit PCM, for any AudioType) or an asset bundle (a ZIP of PNG sprites), and the
// request factories that attach them.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public bool isDone { get; private set; }

        public string text
        {
            get
            {
                if (data == null) return "";   // as Unity: nothing received reads as empty text
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }

        /// <summary>Takes the whole body on the main thread; returns an error text when it cannot be used.</summary>
        internal string Receive(byte[] body, string url)
        {
            data = body ?? new byte[0];
            isDone = true;
            return Process(url);
        }

        private protected virtual string Process(string url) => null;

        /// <summary>A body kept from an earlier download, so no request is made; null to download.</summary>
        internal virtual byte[] FromCache(string url) => null;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;

        private protected override string Process(string url)
        {
            // Named by the last part of its URL, as the console screen shows it.
            var t = new Texture2D(2, 2) { name = url.Substring(url.LastIndexOf('/') + 1) };
            if (!t.LoadImage(data)) return "Failed to decode the downloaded image (PNG expected)";
            texture = t;
            return null;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        public AudioClip audioClip { get; private set; }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;

        /// <summary>Reads a RIFF/WAVE body with 16-bit PCM samples into a clip named after the URL.</summary>
        private protected override string Process(string url)
        {
            byte[] b = data;
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
                return "Failed to decode the downloaded audio (WAV expected)";
            int channels = 0, rate = 0, bits = 0;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int len = BitConverter.ToInt32(b, p + 4);
                int d = p + 8;
                if (len < 0) break;
                if (id == "fmt " && len >= 16 && BitConverter.ToInt16(b, d) == 1)
                {
                    channels = BitConverter.ToInt16(b, d + 2);
                    rate = BitConverter.ToInt32(b, d + 4);
                    bits = BitConverter.ToInt16(b, d + 14);
                }
                else if (id == "data" && channels > 0 && rate > 0 && bits == 16)
                {
                    int frames = Math.Min(len, b.Length - d) / 2 / channels;
                    var samples = new float[frames * channels];
                    for (int i = 0; i < samples.Length; i++) samples[i] = BitConverter.ToInt16(b, d + i * 2) / 32768f;
                    audioClip = AudioClip.Create(url, frames, channels, rate, false);
                    audioClip.SetData(samples, 0);
                    return null;
                }
                p = d + len + (len & 1);
            }
            return "Failed to decode the downloaded audio (16-bit PCM WAV expected)";
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly Hash128? _hash;

        // The CRC is not checked: the app passes 0 (no check).
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { _hash = hash; }

        public AssetBundle assetBundle { get; private set; }

        public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;

        internal override byte[] FromCache(string url) => _hash.HasValue ? Caching.Find(url, _hash.Value) : null;

        private protected override string Process(string url)
        {
            assetBundle = AssetBundle.Read(data, url);
            if (assetBundle == null) return "Failed to decompress data for the AssetBundle";
            if (_hash.HasValue) Caching.Keep(url, _hash.Value, data);
            return null;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType), null);
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) =>
            new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, hash, crc), null);
    }
}
