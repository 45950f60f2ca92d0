/*
 * Records the tutorial transition value as an integer in PlayerPrefs, reading 0 when unset. Save
 * flushes immediately.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class TutorialStore
    {
        public TutorialStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("tutorial_transition", 0);
        }

        public void Save(int transition)
        {
            PlayerPrefs.SetInt("tutorial_transition", transition);
            PlayerPrefs.Save();
        }
    }
}
