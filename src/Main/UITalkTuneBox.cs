/*
 * Shows the current track from TuneModel and plays or stops its preview. Play disables the button
 * and user input, then downloads the preview clip in a coroutine and gives it to the audio player.
 * Update then runs a fade in 10 ms steps and watches the remaining time, stopping when it reaches
 * zero or rises. Stopping, pausing and failed downloads restore input through
 * InvokeTalkIntervalActive and InvokeInputBoxEnable. isTunePlaying is the flag the coroutine,
 * Update and the play button all read.
 */
using System.Collections;
using mg.Event;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Main
{
    public class UITalkTuneBox : MonoBehaviour
    {
		#region inspector
		[SerializeField]
		protected Text _tuneName;
		[SerializeField]
		protected Text _artistsName;
		[SerializeField]
		protected Button _playStopButton;
		[SerializeField]
		protected Button _iTunesLinkButton;
		[SerializeField]
		protected Text _nowLoadingText;
		#endregion

		#region field
		protected bool isTunePlaying;
		protected bool isTuneFinishedCheck;
		protected float BeforeRemainingTime;
		protected bool isTuneFade;
		protected float elapsedTime;
		private const string NOW_LOADING = "Now Loading ...";
		#endregion

		#region property
		public event EventHandler<string> InvokeTuneStopSend = delegate { };
		public event EventHandler<bool> InvokeTalkIntervalActive = delegate { };
		public event EventHandler<bool> InvokeInputBoxEnable = delegate { };
		#endregion

		public UITalkTuneBox setObjectActive(bool state)
		{
			gameObject.SetActive(state);
			return this;
		}

		public UITalkTuneBox setTuneInfo()
		{
			// Visibility comes from the model. Auto play fires only if the box ended up active,
			// and AutoPlay is cleared first so a later setTuneInfo does not start it again.
			setObjectActive(TuneModel.instance.BoxVisible);
			_tuneName.text = TuneModel.instance.TrackName;
			_artistsName.text = TuneModel.instance.ArtistName;

			if (gameObject.activeSelf && TuneModel.instance.AutoPlay)
			{
				TuneModel.instance.AutoPlay = false;
				_TunePlayBGM();
			}
			return this;
		}

		void Start()
		{
			isTunePlaying = false;
			isTuneFinishedCheck = false;
			isTuneFade = false;

			_iTunesLinkButton.onClick.AddListener(delegate
			{
				Analytics.instance.Track("【楽曲】iTunesマーク押す");
				UnityEngine.Application.OpenURL(TuneModel.instance.TrackViewURL);
			});

			_playStopButton.onClick.AddListener(delegate
			{
				Analytics.instance.Track("【楽曲】再生・ポーズボタン押す");
				// isTunePlaying becomes true only once a clip arrives, and the button is not
				// interactable during the download.
				if (!isTunePlaying)
				{
					_TunePlayBGM();
				}
				else
				{
					_TuneStopBGM();
				}
			});
		}

        /// <summary>
        /// Downloads the preview URL as an MPEG clip and hands it to the shared AudioPlayer.
        /// Without a clip the button, the loading text and the input are put back.
        /// </summary>
        private IEnumerator GetAudioClip()
        {
            using (var request = UnityWebRequestMultimedia.GetAudioClip(TuneModel.instance.PreviewURL, AudioType.MPEG))
            {
		        yield return request.Send();

                if (request.isNetworkError)
                {
                    Debug.Log(request.error);
                }
                else
                {
                    var audioClip = DownloadHandlerAudioClip.GetContent(request);
                    if (audioClip != null)
                    {
						isTunePlaying = true;
						_playStopButton.interactable = true;
						_nowLoadingText.text = string.Empty;
						Analytics.instance.Track("【楽曲】曲再生回数");
						// Seeds the previous remaining time with the clip length, which Update
						// uses as its first baseline.
						BeforeRemainingTime = audioClip.length;
			            fentedor.Audio.AudioPlayer.Instance.PlayTune(audioClip);
                    }
                }
            }
            // After a network error or an empty clip, isTunePlaying is still false, so the button,
            // the loading text and input are restored here.
            if (!isTunePlaying)
            {
                _playStopButton.interactable = true;
                _nowLoadingText.text = string.Empty;
                _UserInputControl(true);
            }
        }

		void Update()
		{
			if (isTunePlaying)
			{
				// FadeInitTune runs once per play, because isTuneFade is reset only by
				// _TuneStopBGM and by pausing.
				if (!isTuneFade)
				{
					fentedor.Audio.AudioPlayer.Instance.FadeInitTune(5f);
					isTuneFade = true;
				}

				if (isTuneFade)
				{
					elapsedTime += Time.deltaTime;

                    // FadeInitTune sizes its step for 100 calls a second, so one step is taken for
                    // every 10 ms of summed frame time.
                    while (elapsedTime >= 0.01f)
                    {
				        fentedor.Audio.AudioPlayer.Instance.FadeTune();
						elapsedTime -= 0.01f;
                    }
				}

				var remainingTime = fentedor.Audio.AudioPlayer.Instance.TuneRemainingTime();
				if (remainingTime <= 0)
				{
					_TuneStopBGM();
				}
				else
				{
					// This flag is set only while time remains and is cleared at the end of every
					// frame, so the rise check below runs only on frames where the tune has not
					// ended.
					isTuneFinishedCheck = true;
				}

                if (isTuneFinishedCheck)
                {
                    var difference = (BeforeRemainingTime - remainingTime);

                    // Mathf.Sign returns 1 for zero, so an unchanged time passes. A rise, such as
                    // 0.4 then 29.8 giving -29.4, stops the tune; otherwise the new time becomes
                    // the baseline.
                    if (Mathf.Sign(difference) == -1)
                    {
                        _TuneStopBGM();
                    }
                    else
                    {
                        BeforeRemainingTime = remainingTime;
                    }
                }
				isTuneFinishedCheck = false;
			}
		}

		protected void _TunePlayBGM()
		{
			_playStopButton.interactable = false;
			_nowLoadingText.text = NOW_LOADING;
			_UserInputControl(false);
			StartCoroutine(GetAudioClip());
		}

		protected void _TuneStopBGM()
		{
			isTunePlaying = false;
			isTuneFade = false;
			fentedor.Audio.AudioPlayer.Instance.StopTune();
            _UserInputControl(true);
			InvokeTuneStopSend(string.Empty);
		}

		protected void _UserInputControl(bool state)
		{
			InvokeTalkIntervalActive(state);
			InvokeInputBoxEnable(state);
		}

		/// <summary>
		/// Pausing stops the tune without raising events. Resuming restores input and sends the
		/// stop event, whether or not a tune was playing.
		/// </summary>
		protected void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				isTunePlaying = false;
				isTuneFade = false;
				fentedor.Audio.AudioPlayer.Instance.StopTune();
			}else
			{
				InvokeTuneStopSend(string.Empty);
				InvokeTalkIntervalActive(true);
                InvokeInputBoxEnable(true);
			}
		}
    }
}
