/*
 * Serializable envelope for every API call: token, platform-version string and payload.
 */
using System;

namespace Main.DataSource.APIServer
{
    [Serializable]
    public class Request<T>
    {
        public string userToken;
        public string version;
        public T data;
    }
}
