using System;

namespace Main
{
    /// <summary>
    /// Usage counts kept with the user.
    /// </summary>
    [Serializable]
    public class UserAnalyticsModel
    {
        public int numTalkRequests;

        public void IncrementTalkRequests()
        {
            numTalkRequests++;
        }
    }
}
