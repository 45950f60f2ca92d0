namespace Main
{
    /// <summary>
    /// When a local line is said; the values are the situation column of AgentLocalTalkMaster.
    /// </summary>
    public enum Situation
    {
        DEFAULT = 0,
        SLEEP = 1,
        AWAKING = 2,
        DETAIL = 3,
        AGENT_DECIDED = 4,
    }
}
