/*
 * Singleton component that turns an incoming local notification payload string into a C# event for
 * subscribers.
 */
using System;
using UnityEngine;

namespace Main.DataSource
{
    public class LocalNotificationReceiver : MonoBehaviour
    {
        protected static LocalNotificationReceiver _instance;

        public static LocalNotificationReceiver instance
        {
            get
            {
                // Under Unity's operator, a destroyed component compares equal to null, so a new
                // "[Native]" object is created in that case.
                if (null != _instance) {
                    return _instance;
                }

                var go = new GameObject("[Native]");
                return _instance = go.AddComponent<LocalNotificationReceiver>();
            }
        }

        /// <summary>
        /// Because it starts with an empty handler, InvokeReceive never needs a null check, even
        /// when nothing is subscribed.
        /// </summary>
        public event mg.Event.EventHandler<string> InvokeReceive = _ => {};

        protected LocalNotificationReceiver()
        {
        }

        /// <summary>
        /// Forwards the JSON string to every subscriber without parsing it.
        /// </summary>
        public void OnReceiveLocalNotification(string userInfoJsonString)
        {
            InvokeReceive(userInfoJsonString);
        }
    }
}
