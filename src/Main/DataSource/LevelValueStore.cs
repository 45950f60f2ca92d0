/*
 * Stores the level number in PlayerPrefs. Unlike the other counters it defaults to 1, and each
 * save flushes immediately.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class LevelValueStore
    {
        public LevelValueStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("level_value", 1);
        }

        public void Save(int level)
        {
            PlayerPrefs.SetInt("level_value", level);
            PlayerPrefs.Save();
        }
    }
}
