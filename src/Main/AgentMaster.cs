/*
 * A plain record of an agent's id, name and two descriptions.
 */
namespace Main
{
    public class AgentMaster
    {
        public string id;
        public string name;
        public string shortDescription;
        public string description;
    }
}
