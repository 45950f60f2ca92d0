using System;
using fentedor.Util;

namespace Main
{
    /// <summary>
    /// One talk line from the server or from the local master. A line with no agent id is the
    /// user's own.
    /// </summary>
    [Serializable]
    public class TalkLogModel : TalkLogEntity
    {
        public enum CommandCodeType
        {
            NONE = 0,
            SLEEP = 1,
            REMINDER_UPDATED = 2,
            REPRO_EVENT_TRACKING = 3,
            SPECIAL_COUPON = 4,
            QUIZ_ONGOING = 5,
            TUNE_INFO = 6,
        }

        public TalkLogModel()
        {
        }

        public TalkLogModel(TalkLogEntity e)
        {
            id = e.id;
            agentId = e.agentId;
            saying = e.saying;
            voice = e.voice;
            emotionCode = e.emotionCode;
            expressionCode = e.expressionCode;
            motionCode = e.motionCode;
            commandCode = e.commandCode;
            commandData = e.commandData;
            createdAt = e.createdAt;
            level = e.level;
            var local = e as AgentLocalTalkMaster;
            _asleep = local != null && local.situation == Situation.SLEEP;
        }

        protected bool _asleep;

        public SpeakerType speakerType {
            get { return string.IsNullOrEmpty(agentId) ? SpeakerType.USER : SpeakerType.AGENT; }
        }

        /// <summary>
        /// The line that puts the agent to sleep, or a local line said while asleep (it keeps the agent asleep).
        /// </summary>
        public bool sleep {
            get { return commandCode == (int)CommandCodeType.SLEEP || _asleep; }
        }

        public string dateTimeString {
            get { return DateUtil.TimestampToDateTime(createdAt).ToString("M/d HH:mm"); }
        }
    }
}
