/*
 * Reads the agent local talk master CSV resource and maps each row's columns by position: id,
 * agent id, situation, emotion, expression and motion codes, saying text and voice.
 */
namespace Main.DataSource
{
    public class AgentLocalTalkMasterStore
    {
        public AgentLocalTalkMasterStore()
        {
        }

        public AgentLocalTalkMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            // int.Parse throws on a non-numeric cell. The Situation cast accepts any integer, even
            // one that matches no enum member.
            return loader.Execute<AgentLocalTalkMaster>("Data/Master/AgentLocalTalkMaster", p =>
            {
                return new AgentLocalTalkMaster
                {
                    id = int.Parse(p[0]),
                    agentId = p[1],
                    situation = (Situation)int.Parse(p[2]),
                    emotionCode = int.Parse(p[3]),
                    expressionCode = int.Parse(p[4]),
                    motionCode = int.Parse(p[5]),
                    saying = p[6],
                    voice = p[7],
                };
            });
        }
    }
}
