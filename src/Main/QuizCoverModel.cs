/*
 * A singleton wrapping one bool, active, which is false until it is set. Every caller of instance
 * reads and writes the same object.
 */
using System;

namespace Main
{
    [Serializable]
    public class QuizCoverModel {
        protected bool _active;
        protected static QuizCoverModel _instance;
        
        protected QuizCoverModel ()
        {
        }

        public bool active {
            get { return _active; }
            set { _active = value; }
        }
        
        public static QuizCoverModel instance {
            get {
                return _instance ?? (_instance = new QuizCoverModel ());
            }
        }
    }
}
