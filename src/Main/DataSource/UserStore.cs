/*
 * Keeps the user model as JSON in PlayerPrefs and creates a new empty model when none is saved.
 */
using UnityEngine;

namespace Main.DataSource
{
    public class UserStore
    {
        public UserStore()
        {
        }

        public UserModel LoadOrCreate()
        {
            var str = PlayerPrefs.GetString("user", string.Empty);
            return string.IsNullOrEmpty(str) ? new UserModel() : JsonUtility.FromJson<UserModel>(str);
        }

        public void Save(UserModel user)
        {
            var str = JsonUtility.ToJson(user);
            // Save does not flush, so this write persists only once PlayerPrefs is next saved.
            PlayerPrefs.SetString("user", str);
        }
    }
}
