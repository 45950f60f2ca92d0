/*
 * Singleton holding every agent master row keyed by id, loaded once from the store on first
 * access. FindById returns one row, or null with a warning; FindAll copies all rows out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main.DataSource
{
    public class AgentMasterRepository
    {
        protected Dictionary<string, AgentMaster> _cache;

        protected static AgentMasterRepository _instance;

        public static AgentMasterRepository instance
        {
            get
            {
                return _instance ?? (_instance = new AgentMasterRepository());
            }
        }

        protected AgentMasterRepository()
        {
            _cache = new Dictionary<string, AgentMaster>();
            var store = new AgentMasterStore();
            var array = store.Load();
            for (int i = 0, max = array.Length; i < max; i++) {
                var m = array[i];
                // A repeated id overwrites the earlier row.
                _cache[m.id] = m;
            }
        }

        public AgentMaster[] FindAll()
        {
            // The array is sized from Count up front and filled in the dictionary's enumeration
            // order, which is not a documented ordering.
            var array = new AgentMaster[_cache.Count];
            var i = 0;
            foreach(var key in _cache.Keys){
                array[i++] = _cache[key];
            }
            return array;
        }

        public AgentMaster FindById(string id)
        {
            if (_cache.ContainsKey(id)) {
                return _cache[id];
            }
            Debug.LogWarning("* null character master id : " + id);
            return null;
        }
    }
}
