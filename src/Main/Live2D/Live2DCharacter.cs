/*
 * Wraps a Live2D SimpleModel on the same object. Play forwards motion and expression codes, and
 * Update advances the model and the lip sync each frame. A hit on touch or flick raises
 * InvokeTouch with the single part name "*".
 */
using System;
using UnityEngine;

namespace Main.Live2D
{
	public class Live2DCharacter : MonoBehaviour, ICharacter, ICharacterTouch, ICharacterFacePosition
	{
		[SerializeField]
		protected Transform _facePosition;

		protected v2.SimpleModel _cubismModel;
		protected Live2DLipSync _lipSync;

		public event mg.Event.EventHandler<string[]> InvokeTouch = (_) => {};

		public Live2DCharacter ()
		{
		}

		public void Play (int motionCode, int expressionCode)
		{
			Debug.Log (string.Format ("Play : motion {0}, expression {1}", motionCode, expressionCode));
			this._cubismModel.PlayMotion (motionCode, expressionCode);
		}

		public void LipSync (AudioSource audioSource)
		{
			if (null != audioSource) {
				// A new lip sync is built on each call, pairing the given source with this model;
				// a null source clears it.
				this._lipSync = new Live2DLipSync (audioSource, this._cubismModel);
			} else {
				this._lipSync = null;
			}
		}

		public void OnTouch (Vector3 screenPoint)
		{
			if (this._cubismModel.IsTouched (screenPoint)) {
				this.InvokeTouch (new string[]{ "*" });
			}
		}

		public void OnFlick (Vector3 screenPoint)
		{
			if (this._cubismModel.IsFlicked (screenPoint)) {
				this.InvokeTouch (new string[]{ "*" });
			}
		}

		public Vector3 GetFacePosition ()
		{
			// Returns the serialized face transform's local position, or zero with a warning when
			// it is unset.
			if (null != this._facePosition) {
				return this._facePosition.localPosition;
			}
			Debug.LogWarning ("* null face position");
			return Vector3.zero;
		}

		private void Awake ()
		{
			// Awake runs before Actor.Start calls LipSync, so the model is already cached by then.
			this._cubismModel = GetComponent<Live2D.v2.SimpleModel> ();
		}

		private void Update ()
		{
			if (null != this._cubismModel) {
				this._cubismModel.UpdateModel ();
			}

			if (null != this._lipSync) {
				this._lipSync.UpdateLipSync ();
			}
		}
	}
}
