/*
 * Opens a Live2D model's mouth in step with an AudioSource. Each update measures the source's
 * output loudness, smooths it against the previous value, and writes it, scaled by 20, to the
 * ParamMouthOpenY parameter.
 */
using UnityEngine;

namespace Main.Live2D
{
	public class Live2DLipSync
	{
		protected AudioSource _audioSource;
		protected Live2D.v2.SimpleModel _cubismModel;
		protected live2d.ALive2DModel _live2DModel;
		protected float _lastVolume;
		protected float _volume;
		protected float _scaleVolume = 20.0f;

		public Live2DLipSync (AudioSource audioSource, Live2D.v2.SimpleModel cubismModel)
		{
			this._audioSource = audioSource;
			this._cubismModel = cubismModel;
		}

		public void UpdateLipSync ()
		{
			if (null == this._audioSource || null == this._cubismModel) {
				return;
			}

			// The underlying model is fetched lazily and that frame is skipped; while it stays
			// null, the fetch repeats each frame.
			if (null == this._live2DModel) {
				this._live2DModel = this._cubismModel.live2DModel;
				return;
			}

			float currentVolume = this._GetCurrentVolume (this._audioSource);
			// Small changes move slowly (10%), drops of more than 0.2 move at 30%, and larger
			// rises move at 80%. For example, last 0.02 and current 0.05 give 0.023, a mouth value
			// of 0.46.
			if (Mathf.Abs (this._lastVolume - currentVolume) < 0.2f) {
				this._volume = this._lastVolume * 0.9f + currentVolume * 0.1f;
			} else if (this._lastVolume - currentVolume > 0.2f) {
				this._volume = this._lastVolume * 0.7f + currentVolume * 0.3f;
			} else {
				this._volume = this._lastVolume * 0.2f + currentVolume * 0.8f;
			}
			this._lastVolume = this._volume;

			float mouthOpenValue = this._volume * this._scaleVolume;
			this._live2DModel.setParamFloat ("ParamMouthOpenY", mouthOpenValue);
		}

		/// <returns>The current volume.</returns>
		/// <param name="audio">Audio.</param>
		protected float _GetCurrentVolume (AudioSource audio)
		{
			// The mean absolute value of 256 samples from channel 0 of the current output.
			float[] data = new float[256];
			float sum = 0;
			audio.GetOutputData (data, 0);
			foreach (float s in data) {
				sum += Mathf.Abs (s);
			}

			return sum / 256;
		}
	}
}
