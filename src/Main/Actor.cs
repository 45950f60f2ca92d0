/*
 * Drives a talking character on one game object. A talk plays its voice clip through the required
 * AudioSource at the configured voice volume and sends its motion and expression codes to the
 * child character. Touches on the character are re-raised as reactions. Start must run before
 * Talk, because it caches the audio source and character that Talk uses.
 */
using System;
using mg.Event;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
	[RequireComponent (typeof (AudioSource))]
	public class Actor : MonoBehaviour, IActor, IComponent
	{
		public ActorModel data { get; set; }

		protected AudioSource _audioSource;
		protected ICharacter _character;

		/// <summary>
		/// Starts with an empty handler, so invoking it needs no null check when nobody has
		/// subscribed.
		/// </summary>
		public event mg.Event.EventHandler<ActorReactionModel> InvokeReaction = (_) => {};

		public void Talk (TalkModel talkModel)
		{
			if (null == talkModel) {
				return;
			}

			this.data.latestTalk = talkModel;

			// Stopping first cuts off the previous voice, since PlayOneShot alone would let clips
			// overlap.
			this._audioSource.Stop();
			this._audioSource.volume = App.instance.option.audioOptions.voiceVolumeFloat;
			this._audioSource.PlayOneShot (talkModel.audioClip);

			TalkLogModel talkLog = talkModel.data;
			this._character.Play (talkLog.motionCode, talkLog.expressionCode);

			Resources.UnloadUnusedAssets ();
		}

		public void StopTalk(){
			_audioSource.Stop ();
		}

		private void Start ()
		{
			this._audioSource = GetComponent<AudioSource> ();
			// With no ICharacter child, a do-nothing character keeps the later Play and LipSync
			// calls valid.
			this._character = GetComponentInChildren<ICharacter> () ?? new EmptyCharacter ();
			this._character.LipSync (this._audioSource);

			var touch = GetComponentInChildren<ICharacterTouch> ();
			if (null != touch) {
				touch.InvokeTouch += (string[] partNames) => {
					this.InvokeReaction (new ActorReactionModel (this, partNames));
				};
			}
		}

		/// <summary>
		/// These explicit IComponent members hand back the MonoBehaviour's own name, gameObject and
		/// transform.
		/// </summary>
		string IComponent.name {
			get {
				return base.name;
			}
		}

		GameObject IComponent.gameObject {
			get {
				return base.gameObject;
			}
		}

		Transform IComponent.transform {
			get {
				return base.transform;
			}
		}
	}
}
