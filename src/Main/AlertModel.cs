/*
 * A serializable alert record holding a user token, a title and a message.
 */
using System;

namespace Main
{
    [Serializable]
    public class AlertModel
    {
        public string userToken;
        public string title;
        public string message;
    }
}
