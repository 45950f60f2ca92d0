namespace Main
{
    /// <summary>
    /// Starts the Repro SDK with the app's token.
    /// </summary>
    public static class ReproSettings
    {
        // A placeholder; the real token is not shipped with the code.
        public const string TOKEN = "REPRO_TOKEN";

        public static void Setup ()
        {
            Repro.Setup (TOKEN);
        }

        public static void SetupPushNotification ()
        {
            Repro.EnablePushNotification ();
        }
    }
}
