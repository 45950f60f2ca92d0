/*
 * Keeps an integer start-up flag in PlayerPrefs, defaulting to 0, and flushes on each save.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class StartUpStore
    {
        public StartUpStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("start_up", 0);
        }

        public void Save(int startUpFlag)
        {
            PlayerPrefs.SetInt("start_up", startUpFlag);
            PlayerPrefs.Save();
        }
    }
}
