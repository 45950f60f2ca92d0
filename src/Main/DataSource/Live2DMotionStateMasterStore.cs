/*
 * Loads Live2D motion state rows from CSV: id, agent id, state name and an underscore-separated
 * list of motion ids.
 */
using System;

namespace Main.DataSource
{
    public class Live2DMotionStateMasterStore
    {
        public Live2DMotionStateMasterStore()
        {
        }

        public Live2DMotionStateMaster[] Load()
        {
            var loader = new fentedor.DataSource.CSVLoader();
            return loader.Execute<Live2DMotionStateMaster>("Data/Master/Live2DMotionStateMaster", p =>
            {
                // "3_7_12" becomes [3, 7, 12], in order. An empty cell splits into one empty
                // string, which int.Parse rejects.
                var motions = p[3].Split('_');
                var motionIds = new int[motions.Length];
                for (int i = 0, max = motionIds.Length; i < max; ++i)
                {
                    motionIds[i] = int.Parse(motions[i]);
                }
                return new Live2DMotionStateMaster
                {
                    id = int.Parse(p[0]),
                    agentId = p[1],
                    name = p[2],
                    motionIds = motionIds,
                };
            });
        }
    }
}
