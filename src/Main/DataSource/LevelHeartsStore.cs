/*
 * Stores the level hearts count in PlayerPrefs with a default of 0, flushing to disk on every
 * save.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class LevelHeartsStore
    {
        public LevelHeartsStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("level_hearts", 0);
        }

        public void Save(int hearts)
        {
            PlayerPrefs.SetInt("level_hearts", hearts);
            PlayerPrefs.Save();
        }
    }
}
