/*
 * One logged talk line of an agent: what is said, the voice, numeric emotion, expression, motion
 * and command codes, command data, creation time and a level snapshot.
 */
using System;

namespace Main
{
    [Serializable]
    public class TalkLogEntity
    {
        public int id;
        public string agentId;
        public string saying;
        public string voice;
        public int emotionCode;
        public int expressionCode;
        public int motionCode;
        public int commandCode;
        public string commandData;
        public long createdAt;
        public LevelModel level;
    }
}
