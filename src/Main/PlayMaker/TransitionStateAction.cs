/*
 * Plays a fade in or fade out and finishes the state when the fade completes. With both a parent
 * and a prefab it creates a new effect and stores it; otherwise it reuses the stored effect
 * object. With no effect available, or an unknown fade type, it finishes at once.
 */
using mg;
using UnityEngine;
using HutongGames.PlayMaker;
namespace Main.PlayMaker {
	public class TransitionStateAction : FsmStateAction
	{
		public FsmGameObject parent;
		public UIEffectFadeInOut effectPrefab;
		public FsmGameObject effectGameObject;
		public UIEffectFadeInOut.FadeType fadeType = UIEffectFadeInOut.FadeType.IN;

		public override void OnEnter()
		{
			UIEffectFadeInOut effect = null;

			// ★NULLチェックをして行う
			if ((null != parent.Value) && (null != effectPrefab))
			{
				effect = Object.Instantiate(
					effectPrefab,
					parent.Value.transform);

				effectGameObject.Value = effect.gameObject;
			}
			else if (null != effectGameObject.Value)
			{
				effect = effectGameObject.Value.GetComponent<UIEffectFadeInOut>();
			}

			if (null == effect)
			{
				Finish();
				return;
			}

			switch (fadeType)
			{
				case UIEffectFadeInOut.FadeType.IN:
					effect.FadeIn(
						0.03f,
						10,
						() =>
						{
							Finish();
						});
					break;

				case UIEffectFadeInOut.FadeType.OUT:
					effect.FadeOut(
						0.03f,
						10,
						() =>
						{
							Finish();
						});
					break;
				default:
					Finish();
					break;
			}
		}
    }

} // Main.PlayMaker
