/*
 * Fades an image in or out through FadeInOut, and can do so once at Start according to
 * startFadeType; NONE does nothing. Each call builds a new FadeInOut and passes it the step
 * interval, the step count and an optional completion callback, which default to 0.03 s and 10
 * steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using fentedor.Tween;

namespace Main
{
	public class UIEffectFadeInOut : MonoBehaviour
	{
		public enum FadeType {
			NONE = 0,
			IN = 1,
			OUT = 2,
		}

		[SerializeField] protected Image _image;

		public FadeType startFadeType;

		private void Start()
		{
			switch (startFadeType) {
			case FadeType.IN:
				FadeIn();
				break;
			case FadeType.OUT:
				FadeOut();
				break;
			}
		}

		public void FadeOut(float intervalTime = 0.03f, int total = 10, Action onComplete = null)
		{
			new FadeInOut().FadeOut(_image, intervalTime, total, onComplete);
		}

		public void FadeIn(float intervalTime = 0.03f, int total = 10, Action onComplete = null)
		{
			new FadeInOut().FadeIn(_image, intervalTime, total, onComplete);
		}
	}
}
