/*
 * Wraps any payload in the API request envelope, adding the user's token and a version string made
 * from the platform name and the app version.
 */
namespace Main.DataSource
{
    public static class HttpRequestForm
    {
        private static string _platformString;

        private static string _GetPlatformString()
        {
            // Computed once and then cached. iPhone players report "iOS"; every other platform
            // reports its RuntimePlatform name, such as "Android".
            if (string.IsNullOrEmpty(_platformString))
            {
                switch (UnityEngine.Application.platform)
                {
                    case UnityEngine.RuntimePlatform.IPhonePlayer:
                        _platformString = "iOS";
                        break;
                    default:
                        _platformString = UnityEngine.Application.platform.ToString();
                        break;
                }
            }
            return _platformString;
        }

        public static APIServer.Request<T> CreateWith<T>(T data)
        {
            // With app version v on an iPhone, the field reads "iOS-v". Token and version are read
            // on each call, so they reflect the current user.
            return new APIServer.Request<T>
            {
                userToken = App.instance.user.userToken,
                version = (_GetPlatformString() + "-" + App.instance.version),
                data = data,
            };
        }
    }
}
