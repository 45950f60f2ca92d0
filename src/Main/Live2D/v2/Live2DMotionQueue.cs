/*
 * Plays Live2D motion files through a MotionQueueManager, one track at a time or as a playlist.
 * The owner calls Update each frame with the model. When the current motion ends, Update raises
 * InvokeMotionEnd once and, if playlist entries remain, starts the next playable one. Playing a
 * single track discards any pending playlist.
 */
using System;
using UnityEngine;
using mg.Event;

namespace Main.Live2D.v2
{
	[Serializable]
	public class Live2DMotionQueue
	{
		public event mg.Event.EventHandler<int> InvokeMotionStart = (_) => {};
		public event mg.Event.EventHandler<int> InvokeMotionEnd = (_) => {};

		public TextAsset[] files;
		public int index;

		protected live2d.MotionQueueManager _manager = new live2d.MotionQueueManager ();
		protected int[] _playList = new int[0];
		protected int _playListIndex;
		protected bool _logEnabled;
		/// <summary>
		/// Set once the end of the current motion has been reported, so the end event fires once
		/// per motion; each successful PlayTrack resets it.
		/// </summary>
		protected bool _finished;

		public Live2DMotionQueue (bool logEnabled = true)
		{
			this._logEnabled = logEnabled;
		}

		public void Start ()
		{
			Play (this.index);
		}

		public void Update (live2d.Live2DModelUnity live2DModel)
		{
			//モーション情報の更新
			this._manager.updateParam (live2DModel);

			//モーションの再生終了を検出して次の再生予約を行う
			if (false == this._finished && this._manager.isFinished ()) {
				this._finished = true;
				// Raised before advancing, so handlers see the index of the motion that just
				// ended.
				this.InvokeMotionEnd (index);
				if (false == this.IsFinished ()) {
					this.NextPlayList ();
				}
			}
		}

		/// <summary>
		/// すべてのキューが終了しているかどうか
		/// </summary>
		/// <returns><c>true</c>, if finished was ised, <c>false</c> otherwise.</returns>
		public bool IsFinished ()
		{
			return this._manager.isFinished () && false == this._playList.Length > this._playListIndex;
		}

		/// <summary>
		/// 次のモーションを再生する
		/// </summary>
		public void Next ()
		{
			// Files that are null are skipped; each slot is tried at most once.
			bool playResult = false;
			int tries = this.files.Length;
			do {
				// PlayTrack sets index before it checks the file, so each failed try moves on.
				// With 3 files, index 0 and a null slot 1, the second try plays slot 2.
				playResult = this.Play (index + 1);
			} while (false == playResult && 0 < --tries);
		}

		/// <summary>
		/// 次のプレイリスト再生する
		/// </summary>
		public void NextPlayList ()
		{
			bool playResult = false;
			do {
				// 再生できるものがない場合は処理を抜ける
				if (this._playListIndex >= this._playList.Length) {
					return;
				}
				// Entries that fail to play are consumed and skipped.
				playResult = this.PlayTrack (this._playList [this._playListIndex++]);
			} while (false == playResult);
		}

		/// <summary>
		/// トラック番号に対応したモーションを再生する（残りのプレイリストは終わる）
		/// </summary>
		/// <param name="i">The index.</param>
		public bool Play (int i)
		{
			this._playList = new int[0];
			return this.PlayTrack (i);
		}

		protected bool PlayTrack (int i)
		{
			if (null == this.files || 0 == this.files.Length) {
				return false;
			}
			//インデックスで再生モーションを指定
			this.index = i % this.files.Length;

			//モーションファイルからデータを取得する
			TextAsset file = this.files [this.index];
			if (file == null) {
				return false;
			}
			live2d.Live2DMotion motion = live2d.Live2DMotion.loadMotion (file.bytes);

			//モーション情報に格納して再生
			this._manager.startMotion (motion, false);

			//モーション再生開始からの終了フラグを初期化
			this._finished = false;
			this.InvokeMotionStart (this.index);

			if (this._logEnabled) {
				Debug.Log ("> play motion : " + index);
			}
			return true;
		}

		public void Play (int[] array)
		{
			this._playList = array;
			this._playListIndex = 0;
			// The new playlist replaces any current one and starts from its first playable entry.
			this.NextPlayList ();
		}
	}
}
