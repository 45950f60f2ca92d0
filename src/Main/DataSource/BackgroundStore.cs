/*
 * Persists the background URL string in PlayerPrefs. An empty string means nothing was saved, and
 * each Save is written to disk right away.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class BackgroundStore
    {
        public BackgroundStore()
        {
        }

        public string Load()
        {
            return PlayerPrefs.GetString("background_url", string.Empty);
        }

        public void Save(string backgroundUrl)
        {
            PlayerPrefs.SetString("background_url", backgroundUrl);
            PlayerPrefs.Save();
        }
    }
}
