/*
 * Routes touch input on the character to other components. A tap or flick that does not hit the UI
 * is forwarded to every ICharacterTouch. An actor reaction starts a local talk unless one is
 * already running. A transform gesture tilts the character camera and steers the eyes, and pinch
 * input zooms the camera. Touch and pinch are enabled and disabled separately. Each Enable/Disable
 * pair subscribes and unsubscribes the handlers and returns this, so calls can be chained.
 */
using System;
using UnityEngine;
using UniRx;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;

namespace Main
{
	/// <summary>
	/// アクター タッチコントローラー
	/// </summary>
	public class ActorTouchController
	{
		#region vars
		/// <summary>ローカルトークコントローラー</summary>
		protected ActorLocalTalkController _actorTalkLocalController;
		/// <summary>タップ</summary>
		protected TapGesture _tapGesture;
		/// <summary>キャラクター操作</summary>
		protected ICharacterTouch[] _characterTouches;
		/// <summary>フリック</summary>
		protected FlickGesture _flickGesture;
		/// <summary>キャラクターカメラ</summary>
		protected CharacterCameraController _characterCameraController;
		/// <summary>トランスフォーム</summary>
		protected TransformGesture _transformGesture;
		/// <summary>ピンチ</summary>
		protected PinchInput _pinchInput;
		/// <summary>瞬き</summary>
		protected ICharacterEyes[] _characterEyes;
		#endregion
		#region public
		public ActorTouchController() {
		}
		/// <summary>
		/// タッチアニメーションを有効にする
		/// </summary>
		public ActorTouchController EnableTouchReaction(ActorLocalTalkController controller, TapGesture tapGesture, FlickGesture flickGesture, ICharacterTouch[] characterTouches)
		{
            // Without an actor, nothing is stored or subscribed, and the call still returns this.
            var actor = controller.actor;
            if (null != actor)
            {
                _actorTalkLocalController = controller;
                tapGesture.Tapped += _OnTapped;
                _tapGesture = tapGesture;
                flickGesture.Flicked += _OnFlicked;
                _flickGesture = flickGesture;
                _characterTouches = characterTouches;
                actor.InvokeReaction += _OnReaction;
            }
			// Calling this again without DisableTouchReaction adds the handlers a second time.
			return this;
		}
		/// <summary>
		/// タッチアニメーションを無効にする
		/// </summary>
		public ActorTouchController DisableTouchReaction()
		{
            // The actor and each gesture are detached only if EnableTouchReaction stored them, so
            // a second call, or one after a skipped setup, does nothing.
            var actor = null != _actorTalkLocalController ? _actorTalkLocalController.actor : null;
            if (null != actor)
            {
                actor.InvokeReaction -= _OnReaction;
            }
            if (null != _tapGesture)
            {
                _tapGesture.Tapped -= _OnTapped;
            }
			if (null != _flickGesture)
			{
				_flickGesture.Flicked -= _OnFlicked;
			}
            _actorTalkLocalController = null;
			_characterTouches = null;
			return this;
		}
		/// <summary>
		/// ピンチを有効にする
		/// </summary>
		public ActorTouchController EnablePinch(CharacterCameraController characterCameraController, TransformGesture transformGesture, PinchInput pinchInput, ICharacterEyes[] eyes = null)
		{
			_characterCameraController = characterCameraController;
			transformGesture.StateChanged += _OnStateChanged;
			_transformGesture = transformGesture;
			pinchInput.InvokePinch += _OnPinchInput;
			_pinchInput = pinchInput;
			// A null eyes argument becomes an empty array, so _OnStateChanged can loop without a
			// null check.
			_characterEyes = eyes == null ? new ICharacterEyes[]{} : eyes;
			return this;
		}
		/// <summary>
		/// ピンチを無効にする
		/// </summary>
		public ActorTouchController DisablePinch()
		{
			// The gesture and pinch fields keep their references after this. A later DisablePinch
			// only repeats the unsubscription.
			_characterCameraController = null;
			if (null != _transformGesture)
			{
				_transformGesture.StateChanged -= _OnStateChanged;
			}
			if (null != _pinchInput)
			{
				_pinchInput.InvokePinch -= _OnPinchInput;
			}
			return this;
		}
		#endregion
		#region private
		/// <summary>
		/// ピンチ
		/// </summary>
		protected void _OnPinchInput(float f)
		{
			_characterCameraController.UpdateZoom(f);
		}
		/// <summary>
		/// 状態遷移
		/// </summary>
		protected void _OnStateChanged(object sender, GestureStateChangeEventArgs e)
		{
			// The tilt follows the vertical delta on every state change, including the final one.
			_characterCameraController.UpdateTilt(_transformGesture.DeltaPosition.y);
			// The eyes follow the moving finger and look ahead again when it lets go.
			bool moving = e.State == Gesture.GestureState.Began || e.State == Gesture.GestureState.Changed;
			foreach (var eyes in _characterEyes) {
				if (moving) eyes.UpdateLookAt(_transformGesture.ScreenPosition); else eyes.EndLookAt();
			}
		}
		/// <summary>
		/// リアクション
		/// </summary>
		protected void _OnReaction(ActorReactionModel data)
		{
			// This handler is subscribed only after EnableTouchReaction saw a non-null actor, so
			// the controller field is set here.
			Debug.Log("Reaction : " + data.actor.data.agentId);

            // ビジー中はリアクションさせない
            if (_actorTalkLocalController.busy)
            {
                return;
            }
            var talkModel = data.actor.data.latestTalk;
            // A sleeping latest talk picks the SLEEP situation. No latest talk, or an awake one,
            // gives DEFAULT.
            var situation = (talkModel != null && talkModel.data.sleep) ? Situation.SLEEP : Situation.DEFAULT;
            _actorTalkLocalController.ExecuteLocalTalk(situation);
		}
		/// <summary>
		/// タップ
		/// </summary>
		protected void _OnTapped(System.Object sender, EventArgs e) {
			var screenPosition = _tapGesture.ScreenPosition;

			// Touches that the hit test reports as landing on UI are left to the UI and never
			// reach the character.
			if (fentedor.Util.InputUtil.HitTestUI(screenPosition)) {
				return;
			}
			Debug.Log("[LOG]Tap Gesture");

			var touches = _characterTouches;
			// The two-argument Vector3 constructor sets z to 0.
			var tapPosition = new Vector3(screenPosition.x, screenPosition.y);

			for (int i = 0, size = touches.Length; i < size; i++) {
				touches[i].OnTouch(tapPosition);
			}
		}
		/// <summary>
		/// フリック
		/// </summary>
		protected void _OnFlicked(System.Object sender, EventArgs e) {
			var screenPosition = _flickGesture.ScreenPosition;

			if (fentedor.Util.InputUtil.HitTestUI(screenPosition)) {
				return;
			}
			Debug.Log("[LOG]Flick Gesture");

			var touches = _characterTouches;
			var flickPosition = new Vector3(screenPosition.x, screenPosition.y);

			// The same position goes to every registered character, in array order.
			for (int i = 0, size = touches.Length; i < size; i++) {
				touches[i].OnFlick(flickPosition);
			}
		}
		#endregion
	}
}
