/*
 * Links a previous state id and a next state id through a relay motion, per agent.
 */
namespace Main
{
    public class Live2DMotionStateTransitionMaster
    {
        public int id;
        public string agentId;
        public int preStateId;
        public int relayMotionId;
        public int nextStateId;
    }
}
