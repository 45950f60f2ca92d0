/*
 * Loads per-agent transition rows from CSV. After the id and agent id columns, each row names a
 * previous state, a relay motion and the next state by numeric id, in that order. int.Parse throws
 * on any non-numeric id cell.
 */
namespace Main.DataSource
{
    public class Live2DMotionStateTransitionMasterStore
    {
        public Live2DMotionStateTransitionMasterStore()
        {
        }

        public Live2DMotionStateTransitionMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            return loader.Execute<Live2DMotionStateTransitionMaster>("Data/Master/Live2DMotionStateTransitionMaster", p =>
            {
                return new Live2DMotionStateTransitionMaster
                {
                    id = int.Parse(p[0]),
                    agentId = p[1],
                    preStateId = int.Parse(p[2]),
                    relayMotionId = int.Parse(p[3]),
                    nextStateId = int.Parse(p[4]),
                };
            });
        }
    }
}
