using System;

namespace Main
{
    /// <summary>
    /// The last user action to report. Once done, the next talk sends its id as the track code.
    /// </summary>
    [Serializable]
    public class UserActionTrackModel
    {
        public int id;
        public bool done;

        public void Step(UserActionTrackType type)
        {
            id = (int)type;
            done = true;
        }
    }
}
