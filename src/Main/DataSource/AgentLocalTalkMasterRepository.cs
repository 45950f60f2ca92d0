/*
 * Singleton that loads every local talk row once and groups the rows by agent id in load order.
 * One FindBy returns all rows for an agent and the other filters them by situation. They differ on
 * an unknown agent: the first logs a warning and returns null, the second returns an empty array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main.DataSource
{
    public class AgentLocalTalkMasterRepository
    {
        protected Dictionary<string, List<AgentLocalTalkMaster>> _cache;
        protected static AgentLocalTalkMasterRepository _instance;

        public static AgentLocalTalkMasterRepository instance
        {
            get
            {
                return _instance ?? (_instance = new AgentLocalTalkMasterRepository());
            }
        }

        protected AgentLocalTalkMasterRepository()
        {
            _cache = new Dictionary<string, List<AgentLocalTalkMaster>>();
            var store = new AgentLocalTalkMasterStore();
            var array = store.Load();
            for (int i = 0, max = array.Length; i < max; i++) {
                var m = array[i];
                // The first row for an agent creates its list and later rows are appended, so each
                // list keeps the store's row order.
                var list = _cache.ContainsKey(m.agentId) ? _cache[m.agentId] : (_cache[m.agentId] = new List<AgentLocalTalkMaster>());
                list.Add(m);
            }
        }

        public AgentLocalTalkMaster[] FindBy(string agentId)
        {
            if(_cache.ContainsKey(agentId)){
                // ToArray hands back a copy, so callers cannot change the cached list.
                return _cache[agentId].ToArray();
            }
            Debug.LogWarning("* invalid key : " + agentId);
            return null;
        }

        public AgentLocalTalkMaster[] FindBy(string agentId, Situation situation)
        {
            if (!_cache.ContainsKey(agentId)) {
                return new AgentLocalTalkMaster[0];
            }
            var result = new List<AgentLocalTalkMaster>();
            var list = _cache[agentId];
            // Linear scan over the agent's rows; matching rows keep their load order.
            for(int i = 0, max = list.Count; i < max; i ++){
                var m = list[i];
                if(m.situation == situation){
                    result.Add(m);
                }
            }
            return result.ToArray();
        }
    }
}
