using System;

namespace Main
{
    /// <summary>
    /// The user kept in PlayerPrefs. What only lives for one run (login, alert, asset, session,
    /// coupon count, last talked time) is not saved.
    /// </summary>
    [Serializable]
    public class UserModel
    {
        [field: NonSerialized]
        public event mg.Event.EventHandler<LoginModel> InvokeLoginChanged = (_) => {};

        public string userToken;
        public string mainAgentId;
        public int terms;
        public UserAnalyticsModel analytics = new UserAnalyticsModel();
        public UserActionTrackModel actionTrack = new UserActionTrackModel();

        [NonSerialized]
        public AlertModel alert;
        [NonSerialized]
        public AssetModel asset;
        [NonSerialized]
        public bool session;
        [NonSerialized]
        public CouponModel.Count couponCount = new CouponModel.Count();
        [NonSerialized]
        public float lastTalkedAt;

        protected LoginModel _login;

        /// <summary>
        /// Null means not logged in. Setting it raises InvokeLoginChanged.
        /// </summary>
        public LoginModel login {
            get { return _login; }
            set {
                _login = value;
                InvokeLoginChanged(value);
            }
        }

        /// <summary>
        /// The terms count as agreed once terms is 1.
        /// </summary>
        public bool agreeTerms {
            get { return terms == 1; }
        }
    }
}
