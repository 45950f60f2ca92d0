/*
 * Loads the news, terms and policy page addresses from a JSON text asset on first access and keeps
 * them for the rest of the run.
 */
using System;
using UnityEngine;

namespace Main
{
    /// <summary>
    /// The web page addresses, read once from Resources/Settings/URLSettings.
    /// </summary>
    public static class URLSettings
    {
        /// <summary>
        /// JsonUtility fills these fields by name, so they must match the asset's keys.
        /// </summary>
        [Serializable]
        public class Data
        {
            public string news;
            public string terms;
            public string policy;
        }

        private static Data _data;

        public static Data data
        {
            get
            {
                // The asset is parsed only while _data is still null.
                if (null == _data)
                {
                    var textAsset = Resources.Load<TextAsset>("Settings/URLSettings");
                    _data = JsonUtility.FromJson<Data>(textAsset.text);
                }
                return _data;
            }
        }
    }
}
