/*
 * A singleton holding one integer, LayerParts, which starts at 0. All code that goes through
 * instance shares the same value.
 */
using System;

namespace Main
{
    [Serializable]
    public class TouchReactionModel {
        protected int _layerParts;
        protected static TouchReactionModel _instance;
        
        protected TouchReactionModel ()
        {
        }

        public int LayerParts {
            get { return _layerParts; }
            set { _layerParts = value; }
        }
        
        public static TouchReactionModel instance {
            get { return _instance ?? (_instance = new TouchReactionModel ()); }
        }
    }
}
