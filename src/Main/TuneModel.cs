using System;

namespace Main
{
    /// <summary>
    /// Process-wide state of the song preview box.
    /// </summary>
    [Serializable]
    public class TuneModel
    {
        protected string _artistName = string.Empty;
        protected string _trackName = string.Empty;
        protected string _previewURL = string.Empty;
        protected string _trackViewURL = string.Empty;
        protected bool _boxVisible;
        protected bool _tuneTalk;
        protected bool _autoPlay;
        protected static TuneModel _instance;

        protected TuneModel ()
        {
        }

        public string ArtistName {
            get { return _artistName; }
            set { _artistName = value; }
        }
        public string TrackName {
            get { return _trackName; }
            set { _trackName = value; }
        }
        public string PreviewURL {
            get { return _previewURL; }
            set { _previewURL = value; }
        }
        public string TrackViewURL {
            get { return _trackViewURL; }
            set { _trackViewURL = value; }
        }
        public bool BoxVisible {
            get { return _boxVisible; }
            set { _boxVisible = value; }
        }
        /// <summary>
        /// The next talk request reports that a song was recommended.
        /// </summary>
        public bool TuneTalk {
            get { return _tuneTalk; }
            set { _tuneTalk = value; }
        }
        public bool AutoPlay {
            get { return _autoPlay; }
            set { _autoPlay = value; }
        }

        /// <summary>
        /// Hides the box and drops the pending flags. The track is kept, so the same song is not
        /// played again on its own and log cards still name it.
        /// </summary>
        public void InitTuneBox ()
        {
            _boxVisible = false;
            _tuneTalk = false;
            _autoPlay = false;
        }

        public static TuneModel instance {
            get { return _instance ?? (_instance = new TuneModel ()); }
        }
    }
}
