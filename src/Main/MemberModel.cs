/*
 * A singleton holding two integer flags. Both properties read and write static fields, so every
 * MemberModel object sees the same values, not only the object returned by instance.
 */
using System;

namespace Main
{
    [Serializable]
    public class MemberModel {
        protected static int _confirmOpenFlag;
        protected static int _memberFlag;
        protected static MemberModel _instance;
        
        protected MemberModel ()
        {
        }

        public int confirmOpen {
            get { return _confirmOpenFlag; }
            set { _confirmOpenFlag = value; }
        }

        public int memberFlag {
            get { return _memberFlag; }
            set { _memberFlag = value; }
        }

        public static MemberModel instance {
            get { return _instance ?? (_instance = new MemberModel ()); }
        }
    }
}
