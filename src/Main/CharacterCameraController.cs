/*
 * Moves a camera around a character. A drag tilts it vertically within a band around the target,
 * and a pinch zooms it along z between two fixed limits. Tweened moves bring it to a target, to a
 * face-aligned point, or back to the position it had at construction. Tweens run through iTween,
 * and completion callbacks are fired by a UniRx timer of the same duration.
 */
using System;
using UnityEngine;
using UniRx;

namespace Main
{
	public class CharacterCameraController
	{
		protected Transform _cameraTransform;
		protected Vector3 _defaultPosition;
		protected Transform _targetTransform;

		/// <summary>
		/// Z limits for zoom; Z_FAR also marks where the tilt band shrinks to zero height.
		/// </summary>
		protected float Z_FAR = -4;
		protected float Z_NEAR = -1;

		public CharacterCameraController(Camera camera, Transform target = null)
		{
			_cameraTransform = camera.transform;
			_defaultPosition = _cameraTransform.position;
			_targetTransform = target;
		}

		/// <summary>
		/// y座標を変更する
		/// </summary
		/// <param name="deltaPositionY">Delta position y.</param>
		public void UpdateTilt(float deltaPositionY)
		{
			Vector3 position = this._cameraTransform.position;
			// The delta is subtracted, so a positive delta lowers the camera.
			position.y += -deltaPositionY;

			float targetY = null != this._targetTransform ? this._targetTransform.position.y : 0;

			// Half the distance from the far limit is the allowed offset. For example, z = -2
			// gives h = 1, so with the target at y = 0 the camera stays within [-1, 1]. At z = -4
			// the camera is pinned to the target's y.
			float h = Mathf.Abs(0.5f * (position.z - Z_FAR));
			float topY = h + targetY;
			float bottomY = -h + targetY;
			if (position.y > topY) {
				position.y = topY;
			} else if (position.y < bottomY) {
				position.y = bottomY;
			}
			this._cameraTransform.position = position;
		}

		/// <summary>
		/// ズーム
		/// </summary>
		/// <param name="diff">Diff.</param>
		public void UpdateZoom(float diff)
		{
			Vector3 position = this._cameraTransform.position;
			// Scaled, then clamped. From z = -2, a diff of 500 gives -3, while a diff of -1000
			// would give 0 and is clamped to -1.
			position.z += -diff * 0.002f;
			if (position.z < this.Z_FAR) {
				position.z = this.Z_FAR;
			} else if (position.z > this.Z_NEAR) {
				position.z = this.Z_NEAR;
			}
			this._cameraTransform.position = position;
		}

		/// <summary>
		/// Zooms to.
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="distance">Distance.</param>
		public void ZoomTo(Transform target, Vector3 distance, Action onComplete = null)
		{
			this._MoveTo(target.transform.position + distance, 0.5f, onComplete);
		}

		/// <summary>
		/// 顔の位置を合わせる
		/// </summary>
		/// <param name="target">Target.</param>
		/// <param name="distance">Distance.</param>
		public void ZoomToFacePosition(Transform target, Vector3 distance, ICharacterFacePosition facePosition, Action onComplete = null)
		{
			if (null == facePosition) {
				Debug.LogWarning("* null faceposition");
				this.ZoomTo(target, distance, onComplete);
				return;
			}
			// Unlike MoveFacePosition, this offset is relative to the target's current position
			// plus distance.
			Vector3 movePosition = this._GetMoveFacePosition(facePosition) + target.transform.position + distance;
			this._MoveTo(movePosition, 0.5f, onComplete);
		}

		/// <summary>
		/// 元の位置に戻す
		/// </summary>
		public void BackToDefault(Action onComplete)
		{
			this._MoveTo(this._defaultPosition, 0.2f, onComplete);
		}

		/// <summary>
		/// 顔の位置にあわせる
		/// </summary>
		/// <param name="facePosition">Face position.</param>
		public void MoveFacePosition(ICharacterFacePosition facePosition)
		{
			if (null == facePosition) {
				Debug.LogWarning("* null faceposition");
				return;
			}
			// Jumps at once, with the offset taken from the construction-time position rather than
			// the current one.
			this._cameraTransform.position = this._defaultPosition + this._GetMoveFacePosition(facePosition);
		}

		/// <summary>
		/// 顔の位置から，カメラを移動する位置を取得する
		/// </summary>
		/// <returns>The move face position.</returns>
		/// <param name="facePosition">Face position.</param>
		protected Vector3 _GetMoveFacePosition(ICharacterFacePosition facePosition)
		{
			Vector3 position = facePosition.GetFacePosition();
			// The face point is lowered by a fixed 1.15 units before use.
			position.y -= 1.15f;
			return position;
		}

		protected void _MoveTo(Vector3 position, float time, Action onComplete)
		{
			iTween.MoveTo(this._cameraTransform.gameObject,
				iTween.Hash(
					"x", position.x,
					"y", position.y,
					"z", position.z,
					"time", time
				)
			);
			// The callback runs when the timer ends, not when iTween reports completion, so both
			// depend on the same duration.
			if (null != onComplete) {
				Observable.Timer(TimeSpan.FromSeconds(time))
					.Subscribe(_ => {
						onComplete();
					});
			}
		}
	}
}
