using System;

namespace Main
{
    /// <summary>
    /// What the talk request sends. reminderIds is set for a reminder talk.
    /// </summary>
    [Serializable]
    public class TalkRequestModel
    {
        public string agentId;
        public string saying;
        public int[] reminderIds;
        public int trackCode;
    }
}
