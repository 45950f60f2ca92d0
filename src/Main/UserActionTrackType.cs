namespace Main
{
    /// <summary>
    /// User actions sent as the talk's track code.
    /// </summary>
    public enum UserActionTrackType
    {
        NONE = 0,
        COUPON_VIEW = 1,
    }
}
