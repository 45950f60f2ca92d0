using System;

namespace Main
{
    /// <summary>
    /// Tutorial tips seen; 1 means seen and 0 not yet.
    /// </summary>
    [Serializable]
    public class TutorialOptionsModel
    {
        public int talkViewTips;

        public bool doneTalkViewTips {
            get { return talkViewTips != 0; }
        }
    }
}
