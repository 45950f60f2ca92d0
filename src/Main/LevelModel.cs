/*
 * A serializable level snapshot; TalkLogEntity carries one in its level field.
 */
using System;

namespace Main
{
    [Serializable]
    public class LevelModel
    {
        public int lv;
        public int hearts;
        public int addedHearts;
        public bool coupon;
        public string bonusMessage;
    }
}
