/*
 * Plays the opening sequence and raises InvokeComplete when it ends. Start builds a list of timed
 * animations, sorts it by start time, and subscribes to every frame. Each frame adds the frame
 * time and starts the next animation once its start time has passed. When every animation has
 * started and reports done, the next mouse press completes the sequence; the skip button completes
 * it at any moment.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using mg.Event;
using UniRx;
using UniRx.Triggers;

namespace Main
{
	public class UIOpening : MonoBehaviour
	{
		public event mg.Event.EventHandler InvokeComplete = () => {};

		[SerializeField] protected Button _skipButton;
		[SerializeField] protected Transform _container;
		[SerializeField] protected RectTransform _viewport;
		[SerializeField] protected UIOpeningText _openingText1Prefab;

		/// <summary>
		/// Each animation sets done itself when it finishes, and _DoneAnimations reads it.
		/// </summary>
		public abstract class BaseAnimation {
			public float startTime;
			public bool done;

			public abstract void Execute(Rect viewport);
		}

		[Serializable]
		public class SlideInCenter : BaseAnimation {
			public UIOpeningText target;
			public float seconds;
			public float hideDelay;

			public override void Execute(Rect viewport)
			{
				target.gameObject.SetActive(true);
				RectTransform rectTransform = target.GetComponent<RectTransform>();

				// Starts the text at y = -(viewport yMax + half its own height) and moves it to
				// its placed position at linear speed over seconds.
				iTween.MoveFrom(target.gameObject, iTween.Hash(
					"y", -(viewport.yMax + rectTransform.sizeDelta.y * 0.5f),
					"time", seconds,
					"easeType", iTween.EaseType.linear));

				// done is set after the slide time plus hideDelay; with 14 s and 0 s, that is 14 s
				// after Execute.
				Observable.Timer(TimeSpan.FromSeconds(seconds + hideDelay)).Subscribe(_ => {
					done = true;
				});
			}
		}

		private void Start()
		{
			SlideInCenter[] animations = new[] {
				new SlideInCenter() {
					startTime = 1f,
					target = Instantiate(_openingText1Prefab, _container),
					seconds = 14f,
					hideDelay = 0f,
				},
			};

			Array.Sort(animations, (a, b) => (int)(a.startTime - b.startTime));

			int index = 0;
			float totalTime = 0f;
			IDisposable disposable = null;
			disposable = this.UpdateAsObservable().Subscribe(_ => {
				if (index >= animations.Length) {
					if (_DoneAnimations(animations)) {
					    if (Input.GetMouseButtonDown(0)) {
							_Complete(disposable);
					    }
					}
					return;
				}

				totalTime += Time.deltaTime;

				SlideInCenter animation = animations[index];

				// Only one animation can start per frame, because index advances by one each time.
				if (totalTime <= animation.startTime) {
					return;
				}

				animation.Execute(_viewport.rect);
				index++;

			});

			_skipButton.onClick.AddListener(() => {
				_Complete(disposable);
			});
		}

		protected void _Complete(IDisposable disposable)
		{
			Debug.Log("* Complete");
			if (null != disposable) {
				disposable.Dispose();
			}
			InvokeComplete();
		}

		protected bool _DoneAnimations(BaseAnimation[] animations)
		{
			for (int i = 0, n = animations.Length; i < n; i++)
			{
				var animation = animations[i];
				if (!animation.done) {
					return false;
				}
			}

			return true;
		}
    }
}
