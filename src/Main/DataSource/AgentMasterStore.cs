/*
 * Reads the agent master CSV resource and maps columns 0 to 3 to id, name, short description and
 * description. All four stay strings, so no parsing can fail here.
 */
namespace Main.DataSource
{
    public class AgentMasterStore
    {
        public AgentMasterStore()
        {
        }

        public AgentMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            return loader.Execute<AgentMaster>("Data/Master/AgentMaster", p =>
            {
                return new AgentMaster
                {
                    id = p[0],
                    name = p[1],
                    shortDescription = p[2],
                    description = p[3],
                };
            });
        }
    }
}
