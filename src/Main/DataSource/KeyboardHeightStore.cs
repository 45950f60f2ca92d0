/*
 * Remembers a keyboard height float in PlayerPrefs and returns 0 when nothing has been stored.
 * Save writes to disk immediately.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class KeyboardHeightStore
    {
        public KeyboardHeightStore()
        {
        }

        public float Load()
        {
            return PlayerPrefs.GetFloat("keyboard_height", 0f);
        }

        public void Save(float height)
        {
            PlayerPrefs.SetFloat("keyboard_height", height);
            PlayerPrefs.Save();
        }
    }
}
