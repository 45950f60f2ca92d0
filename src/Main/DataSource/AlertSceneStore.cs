/*
 * Persists one scene name in PlayerPrefs under "alert_scene". Load yields an empty string when
 * nothing was saved, and Save flushes to disk immediately.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class AlertSceneStore
    {
        public AlertSceneStore()
        {
        }

        public string Load()
        {
            return PlayerPrefs.GetString("alert_scene", string.Empty);
        }

        public void Save(string sceneName)
        {
            PlayerPrefs.SetString("alert_scene", sceneName);
            PlayerPrefs.Save();
        }
    }
}
