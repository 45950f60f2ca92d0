/*
 * Links an agent to its master record; latestTalk is left out of serialization.
 */
using System;

namespace Main
{
    public class ActorModel
    {
        public string agentId;
        public AgentMaster characterMaster;

        [NonSerialized]
        public TalkModel latestTalk;
    }
}
