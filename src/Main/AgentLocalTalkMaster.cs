/*
 * A talk log entry that also carries the situation it belongs to.
 */
namespace Main
{
    public class AgentLocalTalkMaster : TalkLogEntity
    {
        public Situation situation;
    }
}
