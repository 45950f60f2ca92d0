/*
 * Models a user's coupon: its numeric state, its read flag, the coupon's master data, and tallies
 * over lists of coupons. A coupon is visible when its state is READABLE or USABLE, and it is
 * unread when it is visible and not yet read. Count builds its totals from these two derived
 * flags.
 */
using System;
using fentedor.Util;

namespace Main
{
    [Serializable]
    public class CouponModel
    {
        public enum StateType
        {
            READABLE = 1,
            USABLE = 2,
            USED = 3,
            INVALIDATION = 4
        }

        [Serializable]
        public class Master
        {
            public int id;
            public string title;
            public string remark;
            public string term;
            public string imageUrl;
            public long startedAt;
            public long finishedAt;
            public long createdAt;
            public long updatedAt;

            /// <summary>
            /// finishedAt is read as Unix milliseconds and shown in local time; the Japanese
            /// characters in the pattern pass through as literal text.
            /// </summary>
            public string finishedAtString {
                get { return DateUtil.TimestampToDateTime (finishedAt)
                        .ToString ("有効期限yyyy年M月d日HH:mmまで"); }
            }
        }

        [Serializable]
        public class Count
        {
            public int numCoupons;
            public int numVisibleCoupons;
            public int numUnreadCoupons;

            /// <summary>
            /// Counts every coupon, the visible ones and the unread ones. For example, states 1, 2,
            /// 3 with read flags false, true, false give totals of 3, 2 and 1, since only the first
            /// coupon is both visible and unread. A null array throws.
            /// </summary>
            public static Count WithUnReadFrom (CouponModel[] ls)
            {
                var numUnreads = 0;
                for (int i = 0, max = ls.Length; i < max; i++)
                {
                    if (!ls [i].unread)
                    {
                        continue;
                    }
                    numUnreads++;
                }
                return new Count () {
                    numCoupons = ls.Length,
                    numVisibleCoupons = _CountVisibles (ls),
                    numUnreadCoupons = numUnreads
                };
            }

            /// <summary>
            /// Works like WithUnReadFrom, except that the unread count is left at 0.
            /// </summary>
            public static Count From (CouponModel[] ls)
            {
                return new Count () {
                    numCoupons = ls.Length,
                    numVisibleCoupons = _CountVisibles (ls),
                    numUnreadCoupons = 0
                };
            }
            
            protected static int _CountVisibles (CouponModel[] ls)
            {
                var num = 0;
                for (int i = 0, max = ls.Length; i < max; i++)
                {
                    if (ls [i].visible)
                    {
                        num++;
                    }
                }
                return num;
            }
        }

        public int couponId;
        public int state;
        public bool read;
        public long createdAt;
        public long updatedAt;
        public Master coupon;

        /// <summary>
        /// This is a plain cast, so state values outside 1..4 give an unnamed enum value, which
        /// visible treats as hidden.
        /// </summary>
        public StateType stateType {
            get { return (StateType)state; }
        }

        public bool visible {
            get {
                var stateType = this.stateType;
                return stateType == StateType.READABLE || stateType == StateType.USABLE;
            }
        }

        public bool unread {
            get { return !read && visible; }
        }
    }
}
