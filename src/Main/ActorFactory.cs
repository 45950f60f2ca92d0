/*
 * Builds an actor from an agent master. The prefab stored under the agent's id in Resources is
 * instantiated and given an IActor carrying a fresh ActorModel; an Actor is added if the prefab
 * has none. The actor is then optionally parented and fitted with the feature visibility option
 * and a motion state machine for that agent. The string overload looks the master up by id first.
 */
using System;
using UnityEngine;
using Main.DataSource;
using Main.Live2D;

namespace Main
{
	public class ActorFactory
	{
		public ActorFactory ()
		{
		}

		public static IActor Create (string agentId, Transform parent = null)
		{
			return ActorFactory.Create (
				AgentMasterRepository.instance.FindById (agentId), 
				parent);
		}

		public static IActor Create (AgentMaster master, Transform parent = null)
		{
			// Any failure while loading or wiring the actor is logged, the half-built object is
			// destroyed and null is returned instead of throwing.
			GameObject gameObject = null;
			try {
				// A missing prefab or a null master makes this line throw, and the catch turns
				// that into a null result.
				gameObject = GameObject.Instantiate (Resources.Load ("Actor/" + master.id)) as GameObject;

				gameObject.SetActive (true);

				var actor = gameObject.GetComponentInChildren<IActor> () ?? gameObject.AddComponent<Actor> ();
				actor.data = new ActorModel () {agentId = master.id};
				if (null != parent) {
					actor.transform.SetParent (parent);
				}
				// Zeroed after parenting, so the object sits at its parent's origin.
				gameObject.transform.localPosition = Vector3.zero;

				// 表示／非表示更新
				var feature = gameObject.GetComponentInChildren<ICharacterFeature> ();
				if (null != feature) {
					var options = App.instance.option.agentOptions;
					feature.SetVisibleFeature (options.visibleFeature);
				}

				ISetLive2DMotionStateMachine setLive2DMotionStateMachine 
					= gameObject.GetComponentInChildren<ISetLive2DMotionStateMachine> ();
				// The prefab must contain an ISetLive2DMotionStateMachine; without one this call
				// throws and the whole actor is discarded.
				setLive2DMotionStateMachine.SetMotionStateMachine(new Live2DMotionStateMachine(master.id));

				return actor;
			} catch (Exception e) {
				Debug.Log (e);
				if (null != gameObject) {
					GameObject.Destroy (gameObject);
				}
				return null;
			}
		}
	}
}
