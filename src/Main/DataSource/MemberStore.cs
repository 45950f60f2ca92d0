/*
 * Stores an integer member flag in PlayerPrefs, 0 when unset, flushing to disk on each save.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class MemberStore
    {
        public MemberStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("neko_member", 0);
        }

        public void Save(int memberFlag)
        {
            PlayerPrefs.SetInt("neko_member", memberFlag);
            PlayerPrefs.Save();
        }
    }
}
