/*
 * Singleton in-memory cache of talk logs keyed by id, filled by Put and read back by FindLatest.
 * The constructor loads nothing, so the cache starts empty on each run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Main.DataSource
{
    public class TalkLogRepository
    {
        protected Dictionary<int, TalkLogModel> _cache = new Dictionary<int, TalkLogModel>();
        protected static TalkLogRepository _instance;

        public static TalkLogRepository instance
        {
            get
            {
                return _instance ?? (_instance = new TalkLogRepository());
            }
        }

        protected TalkLogRepository()
        {
        }

        public TalkLogModel[] FindLatest(int limit)
        {
            var ids = _cache.Keys.ToList();
            // Walks the ids from highest to lowest, collecting up to limit entries with a
            // non-empty saying. Skipped entries do not count toward the limit.
            ids.Sort((a, b) => b - a);
            var ret = new List<TalkLogModel>();
            for(int i = 0, max = ids.Count; i < max; ++ i)
            {
                if(ret.Count >= limit){
                    break;
                }
                var m = _cache[ids[i]];
                if(string.IsNullOrEmpty(m.saying)){
                    continue;
                }
                ret.Add(m);
            }
            // Returns the result in ascending id order. Example: ids 1 to 5, with 4 empty and a
            // limit of 2, collects 5 then 3 and returns [3, 5]. A limit of 0 or less returns an
            // empty array.
            ret.Sort((a, b) => a.id - b.id);
            return ret.ToArray();
        }

        public void Put(TalkLogModel o)
        {
            // A log with an existing id replaces the earlier one.
            _cache[o.id] = o;
        }

        public void Put(TalkLogModel[] ls)
        {
            for(int i = 0, max = ls.Length; i < max; ++ i){
                var o = ls[i];
                _cache[o.id] = o;
            }
        }
    }
}
