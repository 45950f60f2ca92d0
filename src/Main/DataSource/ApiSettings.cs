using System;
using UnityEngine;

namespace Main.DataSource
{
    /// <summary>
    /// The API server addresses for each access type, read once from Resources/Settings/ApiSettings.
    /// </summary>
    public static class ApiSettings
    {
        // LOCAL: the API server on this machine; STAGING: a second server, for the debug menu's switch.
        public enum ApiAccessType
        {
            LOCAL,
            STAGING,
        }

        [Serializable]
        public class Data
        {
            public ApiAccessType apiAccessType;
            public string baseUrl;
            public string voiceBaseUrl;
        }

        [Serializable]
        public class SettingsFile
        {
            public Data[] settings;
        }

        private static Data[] _settings;

        public static ApiAccessType type { get; set; }

        /// <summary>
        /// The settings of the current type.
        /// </summary>
        public static Data data
        {
            get
            {
                if (null == _settings)
                {
                    var textAsset = Resources.Load<TextAsset>("Settings/ApiSettings");
                    _settings = JsonUtility.FromJson<SettingsFile>(textAsset.text).settings;
                }
                return Array.Find(_settings, o => o.apiAccessType == type);
            }
        }
    }
}
