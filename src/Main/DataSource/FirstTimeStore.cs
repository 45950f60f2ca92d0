/*
 * Stores an integer first-time flag in PlayerPrefs, defaulting to 0 when unset. Save flushes to
 * disk right away.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class FirstTimeStore
    {
        public FirstTimeStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("first_time", 0);
        }

        public void Save(int firstTime)
        {
            PlayerPrefs.SetInt("first_time", firstTime);
            PlayerPrefs.Save();
        }
    }
}
