/*
 * Runs the agent picker. Start wraps each child of the actor container as an actor through
 * ActorFactory and lists every agent master in a select box. A pick disables the list and calls
 * _InitDetail. That method finds the matching actor, zooms the camera to its face, hides the other
 * actors, the list and the covers, then opens an AgentDetailView. Back from detail reverses these
 * steps and lets the list take input only after the camera has returned. Completion raises
 * InvokeClose. _actors follows child order and may hold nulls, which each loop over it skips.
 */
using mg.Event;
using Main.DataSource;
using Main.PlayMaker;
using UnityEngine;

namespace Main
{
    public class AgentSelectView : MonoBehaviour, IInvokeClose
    {
		#region inspector
		[SerializeField]
		protected Vector3 _detailCameraDistance;
		[SerializeField]
		protected Transform _actorContainer;
		[SerializeField]
		protected UICanvas _canvasPrefab;
		[SerializeField]
		protected GameObject _agentSelectBoxPrefab;
		[SerializeField]
		protected AgentDetailView _agentDetailViewPrefab;
		#endregion

		#region field
		protected UICanvas _canvas;
		protected UIAgentSelectBox _agentSelectBox;
		protected CharacterCameraController _cameraController;
		protected IActor[] _actors;
		#endregion

		#region property
		public event EventHandler InvokeClose = delegate { };
		#endregion
		
		void Start()
		{
            Analytics.instance.Track("【画面】キャラクター選択");
            // The camera controller starts with no target; each zoom passes the actor's transform.
            _cameraController = new CharacterCameraController(Camera.main, null);

            var canvas = Instantiate(_canvasPrefab, transform)
				.VisibleHeader(true)
				.VisibleFooter(true);
			_canvas = canvas;

			// The array has one slot per child, so a child the factory rejects leaves a null in
			// its slot and the other actors keep their indexes.
			var actors = new IActor[_actorContainer.childCount];
			for (int i = 0, childCount = _actorContainer.childCount; i < childCount; i++)
			{
				var actorTransform = _actorContainer.GetChild(i);
                var actor = ActorFactory.Create(actorTransform.name, actorTransform);
                if (actor == null)
                {
                    Debug.LogWarning("* null actor : " + actorTransform.name);
                }
				actors[i] = actor;
			}
			_actors = actors;

            var masters = AgentMasterRepository.instance.FindAll();
            var agentSelectBoxItem = Instantiate(_agentSelectBoxPrefab, canvas.container);
            var agentSelectBox = agentSelectBoxItem.GetComponent<UIAgentSelectBox>();

			agentSelectBox.UpdateData(masters);
            agentSelectBox.InvokeItem += delegate(AgentMaster data, int index)
			{
				// The list stays disabled from the pick until detail fails to open or the camera
				// finishes returning after back.
				agentSelectBox.enabled = false;
				_InitDetail(data);
			};
			_agentSelectBox = agentSelectBox;
		}
	
		protected void _InitDetail(AgentMaster data)
        {
			// Matches on agentId == master.id and returns null when nothing matches; then the list
			// takes input again and no detail opens.
			var actor = _GetActorBy(_actors, data);
			if (actor == null)
			{
				_agentSelectBox.enabled = true;
				return;
			}
			var facePosition = actor.gameObject.GetComponentInChildren<ICharacterFacePosition>();

			// Detail is created only in the zoom's completion callback, so the other actors and
			// the list stay visible while the camera moves.
			_cameraController.ZoomToFacePosition(actor.transform, _detailCameraDistance, facePosition, delegate
			{
				_SetActiveDetail(true, actor);

				var detail = Instantiate(_agentDetailViewPrefab, transform);
				detail.UpdateData(data, actor);
				detail.InvokeBack += delegate
				{
					_SetActiveDetail(false, actor);
					Destroy(detail.gameObject);

					_cameraController.BackToDefault(delegate {
						// The list takes input again only after BackToDefault finishes.
						_agentSelectBox.enabled = true;
					});
				};
				detail.InvokeComplete += delegate
				{
				    Debug.Log("* COMPLETE DETAIL");
					InvokeClose();
				};
			});
		}

		protected void _SetActiveDetail(bool active, IActor actor)
		{
		    // The picked actor is passed as except, so it stays visible while the others are
		    // hidden. With active false, every other non-null actor is shown again.
		    _SetActiveActors(!active, actor);
			_agentSelectBox.gameObject.SetActive(!active);

			_canvas.VisibleHeader(!active).VisibleFooter(!active);
        }
		
		protected void _SetActiveActors(bool active, IActor except = null)
		{
			foreach (var actor in _actors)
			{
				// Null slots left by failed factory calls are skipped.
				if (actor == null || except == actor) continue;
				actor.gameObject.SetActive(active);
			}
		}

		protected IActor _GetActorBy(IActor[] actors, AgentMaster master)
		{
			for (int i = 0, max = actors.Length; i < max; i++)
			{
				var actor = actors[i];
				if (actor != null && actor.data.agentId == master.id) return actor;
			}

			return null;
		}
	}
}
