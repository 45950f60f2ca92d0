/*
 * Persists OptionsModel as JSON in PlayerPrefs. Load returns a new default model when nothing is
 * stored.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class OptionsStore
    {
        public OptionsStore()
        {
        }

        public OptionsModel LoadOrCreate()
        {
            var str = PlayerPrefs.GetString("options", string.Empty);
            return string.IsNullOrEmpty(str) ? new OptionsModel() : JsonUtility.FromJson<OptionsModel>(str);
        }

        public void Save(OptionsModel option)
        {
            var jsonString = JsonUtility.ToJson(option);
            // There is no PlayerPrefs.Save here, so the value reaches disk only when PlayerPrefs
            // is next flushed.
            PlayerPrefs.SetString("options", jsonString);
        }
    }
}
