/*
 * Drives the title screen's idle box. Start may show a stored alert, wires the start, news and
 * coupon buttons to analytics and events, starts a news check and begins blinking the tap-to-start
 * image. The news check downloads the news page, takes the newest timestamp and adds a badge if it
 * is newer than the saved one. Tapping news removes the badge and saves that timestamp, so the
 * badge returns only for newer items. The news tap also writes the news URL into the Root
 * PlayMaker FSM before raising InvokeNews.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using fentedor.Dialog;
using Main.DataSource;
using mg.Event;
using fentedor.Tween;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Main
{
    public class UITitleIdleBox : MonoBehaviour
    {

		#region inspector
        [SerializeField]
        protected Button _startButton;
        [SerializeField]
		protected Button _newsbutton;
		[SerializeField]
		protected Button _couponbutton;
		[SerializeField]
		protected Image _tapToStartImage;
        [SerializeField]
        protected UIBadge _newsBadgePrefab;
		#endregion

		#region field
        protected UIBadge _newsBadge;
        protected long _saveDate;
        protected PlayMakerFSM fsm;
		#endregion

		#region property
		public event EventHandler InvokeStart = delegate {};
		public event EventHandler InvokeNews = delegate { };
		public event EventHandler InvokeCoupon = delegate { };
		protected FadeInOut _tapToStartFade = new FadeInOut();
		#endregion

        void Start()
        {
			var alertSceneName = new AlertSceneStore().Load();
			// The alert shows only when the saved scene name equals the active scene and the user
			// has an alert.
			if (alertSceneName == SceneManager.GetActiveScene().name)
			{
				var alert = App.instance.user.alert;
				if (alert != null)
				{
					AlertDialog.Builder()
						.Title(alert.title)
						.Message(alert.message)
						.Positive(delegate {
							Analytics.instance.Track("【タップ】スペシャルクーポン取得促進アラート確認");
						}, "確認")
						.Build();
				}
			}

            _startButton.onClick.AddListener(delegate
			{
				Analytics.instance.Track("【タップ】スタート");
				InvokeStart();
			});

			_newsbutton.onClick.AddListener(delegate
			{
				Analytics.instance.Track("【タップ】NEWS");
                // _newsBadge stays null until the download finds newer news, so a tap before then,
                // or when nothing is new, saves nothing.
                if (_newsBadge != null)
                {
                    Destroy(_newsBadge.gameObject);
                    new NewsStore().Save(_saveDate);
                }

				// The FSM is looked up on each tap, and the URL is written before InvokeNews so
				// listeners read the new value.
				fsm = GameObject.Find("Root").GetComponent<PlayMakerFSM>();
				fsm.FsmVariables.GetFsmString("webAccessPage").Value     = URLSettings.data.news;

				Debug.Log("[LOG]URL : "+ fsm.FsmVariables.GetFsmString("webAccessPage").Value);
				InvokeNews();
			});

			_couponbutton.onClick.AddListener(delegate
			{
				Analytics.instance.Track("【タップ】クーポン");
				InvokeCoupon();
			});


			_couponbutton.gameObject.SetActive(true);

            _NewsBadgeVisible();

            _BlinkTapToStart(_tapToStartImage);
        }

		protected void _BlinkTapToStart(Image image)
        {
			// FadeIn runs when the image has any alpha and FadeOut when it is fully transparent.
			// Each completion calls this method again, so the blink repeats for as long as the
			// object lives.
			if (image.color.a > 0)
            {
				_tapToStartFade.FadeIn(image, 0.03f, 20, () => { _BlinkTapToStart(image); });
            }
            else
            {
				_tapToStartFade.FadeOut(image, 0.03f, 20, () => { _BlinkTapToStart(image); });
            }
        }


        protected void _NewsBadgeVisible()
        {
            StartCoroutine(GetHtml());
        }



        private IEnumerator GetHtml()
        {
            // Only the first stamp on each line is used. Its digits are joined in order into one
            // number, so zero-padded stamps compare in time order.
            var dateTimeRegex = new Regex("[0-9]{4}-[0-9]{1,2}-[0-9]{1,2} [0-9]{1,2}:[0-9]{1,2}:[0-9]{1,2}");
            var matchStr = string.Empty ;

            using (UnityWebRequest request = UnityWebRequest.Get(URLSettings.data.news))
            {
                yield return request.Send();

                if (request.isNetworkError)
                {
                    Debug.Log(request.error);
                }
                else
                {
                    var text = request.downloadHandler.text;
                    Debug.Log(text);

                    var html = text.Split('\n');
                    var timestamps = new List<long>();
                    for (int i = 0 , max=html.Length; i < max; i++)
                    {
                        if (dateTimeRegex.IsMatch(html[i]))
                        {
                            foreach (var c in dateTimeRegex.Match(html[i]).Value)
                            {
                                if (char.IsNumber(c))
                                {
									matchStr += c;                                    
                                }
                            }

                            timestamps.Add(long.Parse(matchStr));
                            matchStr = string.Empty;
                        }
                    }

                    // If no line holds a stamp, this is 0.
                    _saveDate = MaxDateTime(timestamps.ToArray());
                    Debug.Log(_saveDate);

                    // The badge appears only when the newest stamp number is greater than the
                    // stored one.
                    if (_saveDate > long.Parse(new NewsStore().Load()))
                    {
                        _newsBadge = Instantiate<UIBadge>(_newsBadgePrefab, _newsbutton.transform);
                        _newsBadge.UpdateData();
                    }
                }
            }
        }

        protected long MaxDateTime(long[] dtArray)
        {
            // Empty input gives 0; otherwise it is a linear scan that keeps the larger value.
            if (dtArray.Length == 0) return 0;

            long maxDt = dtArray[0];

            for (int i = 1 , to = dtArray.Length; i < to; i++)
            {
                maxDt = (maxDt > dtArray[i] ? maxDt : dtArray[i]);
            }

            return maxDt;
        }
    }
}
