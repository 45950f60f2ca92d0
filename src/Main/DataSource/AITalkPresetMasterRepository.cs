/*
 * Lazily created singleton that loads every AITalk preset row once and answers lookups by agent
 * and emotion. The constructor reads the whole store into a dictionary keyed
 * "agentId-emotionType", and FindBy rebuilds that key from its arguments, so both places must
 * format the parts the same way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main.DataSource
{
    public class AITalkPresetMasterRepository
    {
        protected Dictionary<string, AITalkPresetMaster> _cache;
        protected static AITalkPresetMasterRepository _instance;

        public static AITalkPresetMasterRepository instance
        {
            get
            {
                return _instance ?? (_instance = new AITalkPresetMasterRepository());
            }
        }

        protected AITalkPresetMasterRepository()
        {
            _cache = new Dictionary<string, AITalkPresetMaster>();
            var store = new AITalkPresetMasterStore();
            var array = store.Load();
            for (int i = 0, max = array.Length; i < max; i++)
            {
                var m = array[i];
                // When two rows give the same key, the last row loaded wins. Example: agent "x"
                // with emotion 2 gives the key "x-2".
                var key = m.agentId + "-" + m.emotionType;
                _cache[key] = m;
            }
        }

        public AITalkPresetMaster FindBy(string agentId, int emotion = 0)
        {
            // Emotion defaults to 0, so FindBy("x") looks up "x-0". A miss logs a warning and
            // returns null.
            var key = agentId + "-" + emotion;
            if (_cache.ContainsKey(key))
            {
                return _cache[key];
            }
            Debug.LogWarning("* null AITalkPresetMaster : " + key);
            return null;
        }
    }
}
