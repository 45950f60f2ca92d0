/*
 * A single shared instance holding the same five values as LevelModel: level, hearts, added
 * hearts, coupon flag and bonus message. Each is exposed through a plain get/set property.
 * bonusMessage starts as an empty string rather than null, and the others start at their type
 * defaults.
 */
using System;

namespace Main
{
    [Serializable]
    public class LevelHeartModel
    {
        protected int _lv;
        protected int _hearts;
        protected int _addedHearts;
        protected bool _coupon;
        protected string _bonusMessage = string.Empty;
        protected static LevelHeartModel _instance;
        
        protected LevelHeartModel ()
        {
        }

        public int lv {
            get { return _lv; } 
            set { _lv = value; }
        }
        public int hearts {
            get { return _hearts; }
            set { _hearts = value; }
        }
        public int addedHearts {
            get { return _addedHearts; } 
            set { _addedHearts = value; } 
        }
        public bool coupon {
            get { return _coupon; } 
            set { _coupon = value; } 
        }
        public string bonusMessage {
            get { return _bonusMessage; } 
            set { _bonusMessage = value; }
        }
        
        /// <summary>
        /// Created on first access and never reset afterwards.
        /// </summary>
        public static LevelHeartModel instance {
            get {
                return _instance ?? (_instance = new LevelHeartModel ());
            }
        }
    }
}
