using System;

namespace Main
{
    /// <summary>
    /// How the agent is shown and how often it talks on its own.
    /// </summary>
    [Serializable]
    public class AgentOptionsModel
    {
        public bool visibleFeature;
        public int talkIntervalSeconds = 30;
        public float firstTalkDelaySeconds = 3f;
    }
}
