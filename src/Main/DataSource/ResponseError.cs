/*
 * Error read from API replies, and also passed to observers as an exception.
 */
using System;

namespace Main.DataSource
{
    [Serializable]
    public class ResponseError : Exception
    {
        public int code;
        public string title = string.Empty;
        public string text = string.Empty;

        /// <summary>
        /// Every transport failure maps to code -1 with fixed user-facing text; the exception's
        /// details are dropped.
        /// </summary>
        public static ResponseError FromSystemException(Exception e)
        {
            return new ResponseError
            {
                code = -1,
                title = "通信に失敗しました",
                text = "通信状況を確認して再試行してください。",
            };
        }
    }
}
