using System;

namespace Main
{
    /// <summary>
    /// Remote asset location with its version and size.
    /// </summary>
    [Serializable]
    public class AssetModel
    {
        public string userToken;
        public string assetUrl;
        public int version;
        public int size;

        /// <summary>
        /// The version as the bundle cache's hash, as Caching.MarkAsUsed is given it.
        /// </summary>
        public UnityEngine.Hash128 code()
        {
            return UnityEngine.Hash128.Parse(version.ToString());
        }
    }
}
