/*
 * A reminder with an id, title and text; fireDateTime turns time into a local DateTime through
 * DateUtil.
 */
using System;
using fentedor.Util;

namespace Main
{
    [Serializable]
    public class ReminderModel
    {
        public int id;
        public string title;
        public string text;
        public long time; // Timestamp millisec.

        public DateTime fireDateTime {
            get { return DateUtil.TimestampToDateTime(this.time); }
        }
    }
}
