namespace Main.DataSource
{
    /// <summary>
    /// Server error codes that take over the app. The names are also state machine event names.
    /// </summary>
    public enum FatalErrorType
    {
        FORCE_APP_UPDATE = 900,
        MAINTENANCE = 901,
    }
}
