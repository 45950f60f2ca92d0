/*
 * Serializable reply envelope: typed payload plus an error that is checked before the data is
 * used.
 */
using System;

namespace Main.DataSource.APIServer
{
    [Serializable]
    public class Response<T>
    {
        public T data;
        public ResponseError error;
    }
}
