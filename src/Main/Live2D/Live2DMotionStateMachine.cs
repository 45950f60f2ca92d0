/*
 * Tracks which motion state an agent's Live2D model is in. The constructor loads all state and
 * transition masters, keeps only those of the given agent, keys states by id, and links each
 * transition to its pre state. ChangeState moves to a state holding the requested motion and
 * returns the relay motion of a transition from the old state, if one exists. InvokeStateChanged
 * tells listeners the old and new state.
 */
using System;
using System.Collections.Generic;
using mg.Event;
using Main.DataSource;

namespace Main.Live2D
{
	public class Live2DMotionStateMachine
	{
		protected Dictionary<int, State> _stateMap;
		protected State _currentState;

		/// <summary>
		/// An empty default handler, so the event can be invoked without subscribers.
		/// </summary>
		public event EventHandler<State, State> InvokeStateChanged = (_, _2) => {};

		public Live2DMotionStateMachine (string agentId)
		{
			this._InitStates (agentId);
			this._InitTransitions (agentId);
		}

		/// <summary>
		/// 指定したモーションIDが現在ステートに含まれるかどうか
		/// </summary>
		/// <returns><c>true</c>, if current state was ised, <c>false</c> otherwise.</returns>
		/// <param name="motionId">Motion identifier.</param>
		public bool InCurrentState (int motionId)
		{
			// False before the first successful ChangeState, since no state is current yet.
			return null != this._currentState && this._currentState.Contains (motionId);
		}

		/// <summary>
		/// モーションIDを元にステート切り替えする．切り替えた際に InvokeStateChanged を発火し，遷移の中継モーションIDを返す
		/// </summary>
		/// <param name="motionId">Motion identifier.</param>
		public int ChangeState (int motionId)
		{
			State pre = this._currentState;
			// The current state is skipped, so a motion held only by the current state changes
			// nothing and returns 0. When several other states hold the motion, whichever the
			// dictionary yields first wins.
			foreach (var pair in this._stateMap) {
				State state = pair.Value;
				if (state == this._currentState) {
					continue;
				}
				if (state.Contains (motionId)) {
					// On the first change pre is null: the event still fires with null as the old
					// state, and 0 is returned.
					Transition transition = null != pre ? pre.GetTransition (state) : null;
					this._currentState = state;
					this.InvokeStateChanged (pre, state);
					return null != transition ? transition.master.relayMotionId : 0;
				}
			}
			return 0;
		}

		protected void _InitStates (string agentId)
		{
			var stateMap = new Dictionary<int, State> ();
			var stateList = new Live2DMotionStateMasterStore ().Load ();
			for (int i = 0, l = stateList.Length; i < l; i++) {
				Live2DMotionStateMaster master = stateList [i];

				// 対象のエージェントID以外は含めないように
				if (master.agentId != agentId) {
					continue;
				}

				// A later master with the same id replaces the earlier state.
				stateMap [master.id] = new State (master);
			}
			this._stateMap = stateMap;
		}

		protected void _InitTransitions (string agentId)
		{
			var stateMap = this._stateMap;
			if (stateMap.Count == 0) {
				return;
			}
			Live2DMotionStateTransitionMaster[] transitionList = new Live2DMotionStateTransitionMasterStore ().Load ();
			for (int i = 0, l = transitionList.Length; i < l; i++) {
				Live2DMotionStateTransitionMaster master = transitionList [i];

				// 対象のエージェントID以外は含めないように
				if (master.agentId != agentId) {
					continue;
				}

				// Both state ids must belong to this agent's loaded states; otherwise the
				// dictionary indexer throws KeyNotFoundException.
				State pre = stateMap [master.preStateId];
				State next = stateMap [master.nextStateId];
				Transition transition = new Transition () {
					master = master,
					pre = pre,
					next = next
				};
				pre.AddTransition (transition);
			}
		}

		public class State
		{
			public Live2DMotionStateMaster master;

			protected List<Transition> _transitions = new List<Transition> ();

			public State (Live2DMotionStateMaster master)
			{
				this.master = master;
			}

			/// <summary>
			/// A linear scan of the master's motion ids.
			/// </summary>
			public bool Contains (int motionId)
			{
				int[] ids = master.motionIds;
				for (int i = 0, l = ids.Length; i < l; i++) {
					if (ids [i] == motionId) {
						return true;
					}
				}
				return false;
			}

			public void AddTransition (Transition transition)
			{
				this._transitions.Add (transition);
			}

			/// <summary>
			/// Matches by reference and returns the first transition to next, or null.
			/// </summary>
			public Transition GetTransition (State next)
			{
				for (int i = 0, l = this._transitions.Count; i < l; i++) {
					Transition t = this._transitions [i];
					if (t.next == next) {
						return t;
					}
				}
				return null;
			}

			public override string ToString ()
			{
				return "[STATE]:" + master.name;
			}
		}

		public class Transition
		{
			public Live2DMotionStateTransitionMaster master;
			public State pre;
			public State next;
		}
	}
}
