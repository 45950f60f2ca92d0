/*
 * Shows the detail screen for one chosen agent actor. UpdateData links the actor to a talk
 * controller, turns on tap, flick and pinch-zoom input, creates the detail box and plays the
 * detail talk. The box's back event turns off touch, pinch and talk, then raises InvokeBack. Its
 * OK event asks for confirmation. On confirm, _ExecuteApplyAgent hides the covers and plays the
 * agent-decided talk into a small log. Two seconds after the last line, it runs ApplyAgentUseCase
 * and raises InvokeComplete. Awake has to run before UpdateData because it creates the controllers
 * and the canvas.
 */
using mg.Event;
using UniRx;
using UnityEngine;

namespace Main
{
    public class AgentDetailView : MonoBehaviour
    {
		#region inspector
		[SerializeField]
		protected UICanvas _canvasPrefab;
        [SerializeField]
        protected UIAgentDetailBox _agentDetailBoxPrefab;
        [SerializeField]
        protected UITalkLogBox _talkLogBoxPrefab;
		#endregion

        #region field
        protected UICanvas _canvas;
        protected UIAgentDetailBox _detailBox;
        protected ActorLocalTalkController _actorTalkController;
        protected ActorTouchController _actorTouchController;
		#endregion

		#region property
		public event EventHandler InvokeComplete = delegate { };
        public event EventHandler InvokeBack = delegate { };
		#endregion

		void Awake()
		{
            // One talk controller serves the whole view: UpdateData sets its actor and back clears
            // it.
            _actorTalkController = new ActorLocalTalkController(true);
            _actorTouchController = new ActorTouchController();

            // The header and footer covers start shown here, and _ExecuteApplyAgent hides them
            // once an agent is chosen.
            _canvas = Instantiate(_canvasPrefab, transform)
                .VisibleHeader(true)
                .VisibleFooter(true);
		}
	
        public void UpdateData(AgentMaster master, IActor actor)
        {
            Debug.Log("* 詳細");
            _actorTalkController.actor = actor;       
            Analytics.instance.TrackAgentDetail(actor);

            // Tap and flick gestures come from this view's own object. Touch targets are collected
            // from every child of the parent, not only from the actor.
            _actorTouchController.EnableTouchReaction
                (
                    _actorTalkController, 
                    GetComponent<TouchScript.Gestures.TapGesture>(), 
                    GetComponent<TouchScript.Gestures.FlickGesture>(),
                    transform.parent.GetComponentsInChildren<ICharacterTouch>()
                );

            // Each call adds a new PinchInput component, and the camera controller is built around
            // the actor's transform.
            _actorTouchController.EnablePinch
                (
                    new CharacterCameraController(Camera.main, actor.transform),
                    GetComponent<TouchScript.Gestures.TransformGestures.TransformGesture>(),
                    gameObject.AddComponent<PinchInput>(),
                    actor.gameObject.GetComponentsInChildren<ICharacterEyes>()
                );

            var detail = Instantiate(_agentDetailBoxPrefab, _canvas.container);
            detail.UpdateData(master);
			// Back only disables the box. AgentSelectView destroys this whole view when it handles
			// InvokeBack.
			detail.InvokeBack += delegate
			{
                detail.enabled = false;
                _actorTouchController.DisableTouchReaction().DisablePinch();
                _actorTalkController.StopTalk();
                _actorTalkController.actor = null;
                InvokeBack();
			};
            // Only the dialog's positive button commits. The negative button does nothing and
            // leaves the detail box usable.
            detail.InvokeOk += delegate
            {
                fentedor.Dialog.AlertDialog.Builder()
                    .Title(string.Format("{0}でよろしいですか？", master.name))
                    .Message("決定後の変更はできません。")
                    .Positive(delegate
                    {
                        detail.enabled = false;
                        _actorTouchController.DisableTouchReaction().DisablePinch();
                        // The box is removed before _ExecuteApplyAgent places the talk log in the
                        // same canvas container.
                        Destroy(detail.gameObject);
                        _detailBox = null;
                        _ExecuteApplyAgent(master);
                    })
                    .Negative(delegate { })
                    .Build();
            };
            detail.InvokeSpeech += delegate
            {
                _ExecuteSpeech(master);
            };
            _detailBox = detail;

            // The detail talk starts as soon as the box is shown. The speech button replays it
            // only when the controller is idle.
            _ExecuteSpeech(master);
        }

        protected void _ExecuteApplyAgent(AgentMaster master)
        {
            // The log starts empty, has no background or vertical scrolling, and is limited to 2.
            var talkLogBox = Instantiate(_talkLogBoxPrefab, _canvas.container)
                .ClearData()
                .Background(false)
                .VerticalScroll(false)
                .Limit(2);

            _canvas.VisibleHeader(false).VisibleFooter(false);
            
            var controller = _actorTalkController;
            // Any detail talk still playing is stopped before the end handler is attached and the
            // decided talk begins.
            controller.StopTalk();
            // Each finished line is appended to the log. When hasNext is false, a 2-second timer
            // starts; then the apply use case runs, and InvokeComplete fires when its observable
            // emits.
            controller.InvokeTalkEnd += delegate(TalkModel talk, bool hasNext)
            {
                talkLogBox.UpdateData(talk.data, true);

                if (!hasNext)
                {                    
                    Observable.Timer(System.TimeSpan.FromSeconds(2)).Subscribe(_ =>
                    {
                        new ApplyAgentUseCase().Execute(master).Subscribe(__ =>
                            {
                                InvokeComplete();
                            });
                    });
                }
            };

            controller.ExecuteLocalTalkAll(Situation.AGENT_DECIDED);
            Analytics.instance.TrackAgentSelected(master);
        }

        protected void _ExecuteSpeech(AgentMaster master)
        {
            // A speech request that arrives while a talk is busy is dropped, not queued.
            if (!_actorTalkController.busy)
            {
                _actorTalkController.ExecuteLocalTalk(Situation.DETAIL);                
            }
        }
    }
}
