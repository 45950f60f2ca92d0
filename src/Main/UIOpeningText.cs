/*
 * Hide passes its text to FadeInOut.FadeIn with a 0.05 interval and 40 steps, and hands onComplete
 * on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using fentedor.Tween;

namespace Main
{
	public class UIOpeningText : MonoBehaviour
	{
		[SerializeField] protected Text _text;

		public void Hide(Action onComplete)
		{
			new FadeInOut().FadeIn(_text, 0.05f, 40, onComplete);
		}
	}
}
