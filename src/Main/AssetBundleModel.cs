/*
 * A singleton slot for one AssetBundle shared across the program. The setter only stores the
 * reference, so later reads return whichever bundle was assigned last.
 */
using System;
using UnityEngine;

namespace Main
{
    [Serializable]
    public class AssetBundleModel
    {
        protected AssetBundle _assetBundle;
        protected static AssetBundleModel _instance;

        protected AssetBundleModel ()
        {
        }

        public AssetBundle assetBundle {
            set { _assetBundle = value; }
            get { return _assetBundle; }
        }

        public static AssetBundleModel instance {
            get { return _instance ?? (_instance = new AssetBundleModel ()); }
        }
    }
}
