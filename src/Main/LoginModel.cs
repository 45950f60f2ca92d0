using System;

namespace Main
{
    /// <summary>
    /// Login state from the server. updatedAt is overwritten with the seconds since app start.
    /// </summary>
    [Serializable]
    public class LoginModel
    {
        public bool isNightTime;
        public bool isBgExists;
        public string imageUrl;
        public bool news;
        public float updatedAt;
    }
}
