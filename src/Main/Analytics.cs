/*
 * Wraps Repro.Track for the app's events behind one shared instance that is made on first use.
 * Each method sends a fixed or given event name, with an optional dictionary of ids or titles.
 */
using System.Collections.Generic;

namespace Main
{
    /// <summary>
    /// Sends the app's events to Repro.
    /// </summary>
    public class Analytics
    {
        protected static Analytics _instance;

        protected Analytics ()
        {
        }

        public static Analytics instance {
            // Made on the first read and never replaced here, so every caller uses the same
            // object.
            get { return _instance ?? (_instance = new Analytics ()); }
        }

        public void Track (string eventName)
        {
            Repro.Track (eventName);
        }

        /// <summary>
        /// An event that the agent's talk line asked for.
        /// </summary>
        public void TrackTalk (string eventName, int eventId)
        {
            Repro.Track (eventName, new Dictionary<string, object> { { "eventId", eventId } });
        }

        public void TrackAgentSelected (AgentMaster master)
        {
            Repro.Track ("【完了】キャラクター決定", new Dictionary<string, object> { { "agentId", master.id } });
        }

        public void TrackAgentDetail (IActor actor)
        {
            // With no actor or no actor data, the event is still sent, with an empty agentId.
            var agentId = (null != actor && null != actor.data) ? actor.data.agentId : string.Empty;
            Repro.Track ("【画面】キャラクター詳細", new Dictionary<string, object> { { "agentId", agentId } });
        }

        public void TrackCouponAction (string eventName, CouponModel coupon)
        {
            // The coupon itself is read directly, while a missing coupon.coupon sends an empty
            // title.
            Repro.Track (eventName, new Dictionary<string, object> {
                { "couponId", coupon.couponId },
                { "title", null != coupon.coupon ? coupon.coupon.title : string.Empty }
            });
        }

        public void TrackCouponView ()
        {
            Repro.Track ("【画面】クーポン一覧");
        }
    }
}
