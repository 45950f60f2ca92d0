/*
 * Keeps the asset bundle version number in PlayerPrefs and reads 0 before anything is saved. Save
 * flushes to disk immediately.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class DownloadStore
    {
        public DownloadStore()
        {
        }

        public int Load()
        {
            return PlayerPrefs.GetInt("assetbundle_version", 0);
        }

        public void Save(int version)
        {
            PlayerPrefs.SetInt("assetbundle_version", version);
            PlayerPrefs.Save();
        }
    }
}
