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
    }
}
