/*
 * Plays motions on the scene's SimpleModel through a Live2DMotionStateMachine and shows the chain
 * of motions and the current state name in two texts. The next motion code comes from an IPlayer
 * picked by the inspector's PlayType; Update watches that field and rebuilds the player through a
 * ReactiveProperty. A click on the right half of the screen steps forward and one on the left half
 * steps back. With autoPlay on, a new motion starts once the requested one has ended.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Main;
using Main.Live2D;
using Main.Live2D.v2;

using UniRx;

namespace Develop {
	public class Live2DStateMachineTest : MonoBehaviour {
		[SerializeField]
		protected bool 			_autoPlay = false;

		[SerializeField]
		protected PlayType		_playType = PlayType.ORDER;

		[SerializeField]
		protected Text 			_motionText = null;

		[SerializeField]
		protected Text 			_stateText = null;

		protected bool 			_done = false;

		protected SimpleModel 	_simpleModel = null;

		protected int 			_motionCode = 0;
		protected bool			_random = false;

		protected IPlayer		_player = null;
		protected ReactiveProperty<PlayType> _playTypeProperty = null;

		private void Start() {
			var model = FindObjectOfType<SimpleModel>();

			// Each started motion is appended to the text, so one play can show a chain such as 3
			// -> 5.
			model.motionQueue.InvokeMotionStart += ( motionId )=> {
				if ( 0 < _motionText.text.Length ) {
					_motionText.text += " -> ";
				}
				_motionText.text += motionId;
				_done = false;
			};

			model.motionQueue.InvokeMotionEnd += ( motionId )=> {
				_motionText.text += "/";
				// Only the end of the motion that _Play requested sets _done, which is what
				// autoPlay waits for.
				_done = motionId == _motionCode;
			};

			_simpleModel = model;

			var modelName = model.mocFile.name.IndexOf("girl") != -1 ? "KOTOHA" : "TAKUTO";

			model.SetMotionStateMachine( new Live2DMotionStateMachine( modelName ) );
			model.motionStateMachine.InvokeStateChanged += ( pre, next )=>
			{
				_stateText.text = next.master.name;
			};

			_motionText.text = string.Empty;

			// Codes 0 to 26 are searched; codes without a motion file are skipped through
			// Contains.
			var bundle = new Bundle {
				minMotionCode = 0,
				maxMotionCode = 26,
				simpleModel = model
			};

			_playTypeProperty = new ReactiveProperty<PlayType>( _playType );
			// ReactiveProperty emits its current value on subscribe, so _player already exists for
			// the _Play call below.
			_playTypeProperty.Subscribe( (type) => {
				this._UpdatePlayer( bundle, type );
			});

			this._Play( 1 );
		}

		private void Update()
		{
			// Only an inspector change of _playType reaches the property, which then rebuilds the
			// player.
			if ( _playType != _playTypeProperty.Value ) {
				_playTypeProperty.Value = _playType;
			}

			if ( _autoPlay && _done ) {
				this._Play( 1 );
				return;
			}

			if ( Input.GetMouseButtonDown( 0 ) )
			{
				var pos = Input.mousePosition;
				if ( Screen.width * 0.5f < pos.x ) {
					this._Play( 1 );
				} else {
					this._Play( -1 );
				}
			}
		}

		public class Bundle {
			public int minMotionCode;
			public int maxMotionCode;
			public SimpleModel simpleModel;
		}

		public enum PlayType {
			ORDER,
			RANDOM,
			ALL
		}

		public interface IPlayer {
			int Next( int motionCode = 0, int delta = 0 );
		}

		protected void _UpdatePlayer( Bundle bundle, PlayType playType )
		{
			Debug.Log( "* UPDATE PLAYER : " + playType );

			switch ( playType ) {
			case PlayType.ORDER:
				_player = new OrderPlayer( bundle );
				break;
			case PlayType.RANDOM:
				_player = new RandomPlayer( bundle );
				break;
			case PlayType.ALL:
				_player = new AllPlayer( bundle );
				break;
			default:
				// An unknown type keeps the previous player.
				Debug.LogWarning( "* invalid play type : " + playType );
				break;
			}
		}

		protected void _Play( int deltaMotionCode )
		{
			// The int overload excludes the upper bound, so the face code is 1 to 26.
			var faceCode = UnityEngine.Random.Range( 1, 27 );

			_motionCode = _player.Next( _motionCode, deltaMotionCode );
			_motionText.text = string.Empty;
			_simpleModel.PlayMotion( _motionCode, faceCode );
		}

		/// <summary>
		/// Alternates between a base code and a target code and keeps both in its own fields
		/// instead of using the motionCode argument. With delta 1 and every code present it returns
		/// 0,1 0,2 ... 0,26 0,0, and the base then becomes 1 for 1,1 1,2 and so on, because the
		/// base only advances when the target wraps.
		/// </summary>
		public class AllPlayer : IPlayer {
			protected Bundle 			_bundle;
			protected OrderPlayer		_basePlayer;
			protected OrderPlayer		_targetPlayer;

			protected int			_baseMotionCode;
			protected int			_preMotionCode;

			protected bool				_basePlayed = false;

			public AllPlayer( Bundle bundle )
			{
				Debug.Log( "> All" );

				this._bundle = bundle;
				this._basePlayer = new OrderPlayer( bundle );
				this._targetPlayer = new OrderPlayer( bundle );
			}

			public int Next( int motionCode = 0, int delta = 0 )
			{
				Debug.Log( "Next @AllPlayer" );

				int nextCode = 0;
				if ( this._basePlayed ) {
					nextCode = this._targetPlayer.Next( this._preMotionCode, delta );

					// A wrap goes below the previous code stepping forward, above it stepping back.
					if ( 0 > delta ? this._preMotionCode < nextCode : nextCode < this._preMotionCode ) {
						this._baseMotionCode = this._basePlayer.Next( this._baseMotionCode, delta );
					}

					this._preMotionCode = nextCode;
				} else {
					nextCode = this._baseMotionCode;
				}

				this._basePlayed = !this._basePlayed;

				return nextCode;
			}
		}

		public class OrderPlayer : IPlayer {
			protected Bundle	_bundle;
			public OrderPlayer( Bundle bundle )
			{
				Debug.Log( "> Order" );
				this._bundle = bundle;
			}

			/// <summary>
			/// Steps by delta and wraps: below the minimum it jumps to the maximum, and above the
			/// maximum the modulo returns to 0 (26+1 gives 27 % 27 = 0, and 0-1 gives 26). It
			/// repeats until Contains finds a file, so at least one code in range must have one.
			/// </summary>
			public int Next( int motionCode = 0, int delta = 0 )
			{
				Debug.Log( "Next @OrderPlayer" );

				do {
					motionCode += delta;

					if ( motionCode < _bundle.minMotionCode ) {
						motionCode = _bundle.maxMotionCode;
					} else {
						motionCode = motionCode % ( _bundle.maxMotionCode + 1 );
					}
				} while ( !Contains(_bundle.simpleModel, motionCode ) );

				return motionCode;
			}
		}

		public class RandomPlayer : IPlayer {
			protected Bundle	_bundle;

			public RandomPlayer( Bundle bundle )
			{
				Debug.Log( "> Random" );
				this._bundle = bundle;
			}

			/// <summary>
			/// Ignores both arguments and draws a code from min to max inclusive, retrying until a
			/// motion file exists.
			/// </summary>
			public int Next( int motionCode = 0, int delta = 0 )
			{
				Debug.Log( "Next @RandomPlayer" );

				int randomCode = 0;
				do {
					randomCode = UnityEngine.Random.Range(
						_bundle.minMotionCode,
						_bundle.maxMotionCode + 1 );
				} while ( !Contains( _bundle.simpleModel, randomCode ) );

				return randomCode;
			}
		}

		/// <summary>
		/// True only for an index inside motionQueue.files whose entry is not null; negative or
		/// too-large codes give false.
		/// </summary>
		internal static bool Contains( SimpleModel simpleModel, int motionId )
		{
			var files = simpleModel.motionQueue.files;

			if ( 0 <= motionId && motionId < files.Length )
			{
				return null != files[ motionId ];
			}
			else
			{
				return false;
			}
		}
	}
}
