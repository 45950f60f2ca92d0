namespace Main
{
    /// <summary>
    /// Stage state machine event names.
    /// </summary>
    public enum PlayMakerEventType
    {
        TALK,
        TALK_LOG,
        COUPON,
        PREFERENCE,
        TUTORIAL,
    }
}
