/*
 * PlayerPrefs has no long type, so the news date is saved as its decimal string. Load returns that
 * string, or "0" when unset.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class NewsStore
    {
        public NewsStore()
        {
        }

        public string Load()
        {
            return PlayerPrefs.GetString("news_date", "0");
        }

        public void Save(long newsDate)
        {
            PlayerPrefs.SetString("news_date", newsDate.ToString());
            PlayerPrefs.Save();
        }
    }
}
