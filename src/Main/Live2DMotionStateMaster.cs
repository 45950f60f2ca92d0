/*
 * Lists the motion ids for one named state of an agent.
 */
namespace Main
{
    public class Live2DMotionStateMaster
    {
        public int id;
        public string agentId;
        public string name;
        public int[] motionIds;
    }
}
