/*
 * Builds the chat screen. Awake creates the canvas, actor, camera controller and each UI box, then
 * wires their events to the main and local talk controllers. SetPlayMaker receives the FSM that
 * buttons and the tutorial send events to. OnEnter decides whether to rebuild the background from
 * stored tutorial, first-time and URL values, and may reload talk logs at start-up. It then either
 * fires the tutorial event or starts interval talk and a delayed first talk. Handlers from every
 * box funnel into the input box state and the short talk log, and OnEnter relies on the objects
 * Awake has built.
 */
using System;
using mg.Event;
using fentedor.Util;
using fentedor.Dialog;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Main.DataSource;

//
// チャットシーンの見た目を担当してます！イベントのやり取りはFSM
//
namespace Main
{
    public class TalkView : MonoBehaviour, PlayMaker.ISetPlayMaker, IEnterAndExit
    {
        //--------------------------------------------------------------
        // inspector
        //--------------------------------------------------------------

        [SerializeField]
        protected Transform _backgroundContainer;
        [SerializeField]
        protected UICanvas  _canvasPrefab;
        [SerializeField]
        protected GameObject _inputBoxPrefab;
        [SerializeField]
        protected GameObject _talkLogBoxPrefab;
        [SerializeField]
        protected GameObject _talkLogHeaderPrefab;
        [SerializeField]
        protected UnityEngine.UI.Button _talkLogModeButtonPrefab;
        [SerializeField]
        protected GameObject _tuneBoxPrefab;
        [SerializeField]
        protected GameObject _bgCoverPrefab;
        [SerializeField]
        protected GameObject _stickerBoxPrefab;
        [SerializeField]
        protected GameObject _levelHeartPrefab;
        [SerializeField]
        protected UILoadingIndicator _loadingIndicatorPrefab;
        [SerializeField]
        protected GameObject _quizCoverPrefab;


        //--------------------------------------------------------------
        // properties
        //--------------------------------------------------------------
        protected UITalkInputBox        _inputBox;
        protected UITalkLogBox          _talkLogBox;
        protected UITalkLogHeader       _talkLogHeader;
        protected ActorTalkController   _actorTalkController;
        protected ActorLocalTalkController _actorLocalTalkController;
        protected ActorTouchController  _actorTouchController;
        protected HutongGames.PlayMaker.Fsm _fsm;
        protected UITalkTuneBox         _tuneBox;
        protected UITalkBgCover         _bgCover;
        protected UITalkStickerBox      _stickerBox;
        protected UILevelHeart          _lvHeartBox;
        protected UITalkQuizCover       _quizCover;
        private UILoadingIndicator      _loading;
        protected UICanvas              _canvas;
        /// <summary>
        /// Poll waiting for the on-screen keyboard to appear. Each keyboard-up start replaces it.
        /// </summary>
        protected IDisposable 	        _slideDisposer;
        /// <summary>
        /// Poll started once the keyboard is seen, waiting for it to hide so the log box can drop
        /// back.
        /// </summary>
        protected IDisposable 	        _kbDownDisposer;
        /// <summary>
        /// Poll that waits for the background download before lifting the cover.
        /// </summary>
        protected IDisposable           fadeCover;
        /// <summary>
        /// Set by the texture download's success or error handler, then read and reset by the
        /// fadeCover poll.
        /// </summary>
        private bool                    _downloadedFlag = false;
        /// <summary>
        /// Offset added to the log box's original bottom when nothing covers the lower screen.
        /// </summary>
        private const float DEFAULT_SLIDE_BOTTOM = 0f;
        private const float IPAD_STANDARD_WIDTH = 1536f;
        private const float IPAD_STANDARD_HEIGHT = 235f;
        private const float IPHONE_STANDARD_WIDTH = 640f;
        private const float IPHONE_STANDARD_HEIGHT = 512f;
        /// <summary>
        /// Log box bottom offset captured in Awake. Every slide is applied relative to it.
        /// </summary>
        private float       _orignBottom;
        /// <summary>
        /// Texture width that gets 50 pixels per unit instead of 100 when the background sprite is
        /// built.
        /// </summary>
        private float       IMAGE_SIZE_512 = 512f;

        //--------------------------------------------------------------
        // impl ISetPlayMaker
        //--------------------------------------------------------------
        public void SetPlayMaker(HutongGames.PlayMaker.Fsm fsm)
        {
            _fsm = fsm;
        }

        //--------------------------------------------------------------
        // impl IEnterAndExit
        //--------------------------------------------------------------
        public void OnEnter()
        {
            // Second initialization of the level heart, now with the talk controller that Awake
            // created.
            _lvHeartBox.init(_canvas.container, _actorTalkController);

            int tutorialStatus = new TutorialStore().Load();
            // A stored tutorial status of 1 or lower allows a background refresh. Status 2, saved
            // while the talk tips are pending, skips it.
            if (tutorialStatus <= 1)
            {
                LoginModel login = App.instance.user.login;
                // _BackgroundCheck also writes the stored state, so it runs once per entry and
                // before any rebuild.
                if (_BackgroundCheck(login.isBgExists, login.imageUrl))
                {
                    _SetupBackground();
                }
            }
            int startUpStatus = new StartUpStore().Load();
            // The start-up flag is read and cleared at once, so a value of 1 triggers the log
            // reload on only one entry.
            new StartUpStore().Save(0);
            bool session = App.instance.user.session;
            Debug.Log("[TalkView LOG]StartUp : " + startUpStatus);
            Debug.Log("[TalkView LOG]session : " + session);
            // The server log fetch needs both a fresh start-up and an active session.
            if ((startUpStatus == 1) && session)
            {
                _GetTwoPiecesTalkLogs();
            }

            TalkLogModel[] latestTalks = TalkLogRepository.instance.FindLatest(2);
            // The box is filled with the two latest local logs. If the fetch above was started,
            // its callback clears and replaces them when it runs.
            _talkLogBox.ClearData();
            _talkLogBox.UpdateData(latestTalks);

            UserModel user = App.instance.user;
            _talkLogHeader.Coupon(user.couponCount);

            OptionsModel options = App.instance.option;
            // The tutorial path needs an FSM to send the event to. Without one, the normal path
            // runs even if the tips are not done.
            bool hasTutorial = _fsm != null && !options.tutorialOptions.doneTalkViewTips;
            if (hasTutorial)
            {
                // Status 2 marks that the talk tips are showing. The bg cover handler checks this
                // value and does nothing while it is set.
                new TutorialStore().Save(2);
                _fsm.Event(PlayMakerEventType.TUTORIAL.ToString());
            }
            else
            {
                // Status 1 records a normal entry, which still permits a background check next
                // time.
                new TutorialStore().Save(1);
                ReproSettings.SetupPushNotification();
                _SetIntervalTalk(true);
                _actorTalkController.ExecuteFirstTalkIfEnabled(options.agentOptions.firstTalkDelaySeconds);
                string alertScene = new AlertSceneStore().Load();
                // The alert shows only when the stored scene name matches the active scene. The
                // name is cleared first, so later entries skip it.
                if (alertScene == SceneManager.GetActiveScene().name)
                {
                    new AlertSceneStore().Save(string.Empty);
                    AlertModel alert = App.instance.user.alert;
                    if (alert != null)
                    {
                        AlertDialog.Builder()
                                   .Title(alert.title)
                                   .Message(alert.message)
                                   .Positive(() => Analytics.instance.Track("【タップ】スペシャルクーポン取得促進アラート確認"), "確認")
                                   .Build();
                    }
                }
            }
            // Local notifications are turned on in both branches and turned off again in OnExit.
            _actorTalkController.SetReceiveLocalNotification(true);
        }

        public void OnExit()
        {
            // Reverses what OnEnter turned on: interval talk and local notifications.
            _SetIntervalTalk(false);
            _actorTalkController.SetReceiveLocalNotification(false);
        }

        //--------------------------------------------------------------
        // messages, lifecycle
        //--------------------------------------------------------------
        private void Awake()
        {
            //初期OnEnterの中でシーン遷移が呼ばれることがあるためログは最初においてます。
            Analytics.instance.Track("【画面】チャット");
            // The canvas is created first because every UI box below is parented to its container.
            UICanvas canvas = Instantiate(_canvasPrefab, transform).VisibleFooter(true);
            _canvas = canvas;

            var actorContainer = new GameObject("ActorContainer");
            actorContainer.transform.SetParent(transform);
            // The actor comes next, because the camera, both talk controllers and touch input all
            // take it.
            var actor = _InitActor(actorContainer.transform);

            var cameraController = _InitCharacterCameraController(actor);
            // The input box handlers refer to _actorTalkController, which is only set further
            // down. They work because they run later, on user input.
            _inputBox = _InitInputBox(canvas.container);
            _talkLogBox = _InitTalkLogBox(canvas.container);
            _talkLogHeader = _InitHeader(canvas.container);
            _lvHeartBox = _InitLevelHeartBox(canvas.container);
            _tuneBox = _InitTuneBox(canvas.container);
            _stickerBox = _InitStickerBox(canvas.container);
            _bgCover = _InitBgCover(canvas.container);
            _quizCover = _InitQuizCover(canvas.container);

            // The controllers are created after the boxes their handlers update. Touch input uses
            // the local talk controller, so it is wired last.
            _InitActorTalkController(actor);
            _InitActorLocalTalkController(actor);
            _InitTouchInput(actor, cameraController);

            RectTransform talkLogBoxRT = _talkLogBox.GetComponent<RectTransform>();
            // Baseline for _talkLogBoxSlideMove, read once after the log box exists.
            _orignBottom = talkLogBoxRT.offsetMin.y;

        }

        /// <summary>
        /// Loads the main agent's background prefab from Resources and attaches it under
        /// _backgroundContainer in place of existing children. For a custom background, it also
        /// shows the loading indicator and cover until the texture download ends.
        /// </summary>
        protected void _SetupBackground()
        {
            UserModel user = App.instance.user;
            LoginModel login = user.login;
            // Example: agent 3 with no custom background in daytime gives
            // "Image/Background/3/DayTime". With a custom one it gives
            // "Image/Background/3/imageHolder".
            string path = "Image/Background/" + user.mainAgentId + "/";
            if (login.isBgExists)
            {
                path += "imageHolder";
            }
            else {
                path += login != null && login.isNightTime ? "NightTime" : "DayTime";
            }
                UnityEngine.Object backgroundPrefab = Resources.Load(path);
                // The loaded object must be a GameObject carrying a SpriteRenderer, since the
                // download later swaps its sprite.
                SpriteRenderer background = ((UnityEngine.Object.Instantiate(backgroundPrefab)) as UnityEngine.GameObject).GetComponent<SpriteRenderer>();

                if (login.isBgExists)
                {
                    _bgCover.fadeReset();
                    _loading = Instantiate(_loadingIndicatorPrefab, _canvas.container);
                    // Clearing the flag here means only this download's handlers can lift the
                    // cover.
                    _downloadedFlag = false;
                }

                string url = login.imageUrl;
                // With a null URL, the prefab's own sprite is kept and no download or fade poll
                // starts.
                if (url != null)
                {
                    // Storing the URL lets _BackgroundCheck return false the next time the same
                    // URL arrives.
                    new BackgroundStore().Save(url);
                    HttpRequest.instance
                               .GetTexture(url)
                               .Subscribe((Texture2D texture) =>
                               {
                                   // A 512-pixel-wide texture uses 50 pixels per unit, so it is
                                   // drawn twice as large as at 100. The pivot is the centre.
                                   float ppu = texture.width == IMAGE_SIZE_512 ? 50f : 100f;
                                   background.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), ppu);
                                   _downloadedFlag = true;
                               }, (Exception error) =>
                               {
                                   // A failed download keeps the holder's own sprite; the cover still lifts.
                                   Debug.Log(error);
                                   _downloadedFlag = true;
                               })
                               .AddTo(this);

                    // Polls every 50 ms until the download ends and sets the flag, then removes the
                    // indicator, fades the cover over 2.5 s and stops itself. Both end with this view.
                    fadeCover = Observable.Interval(TimeSpan.FromMilliseconds(50)).Subscribe((long l) =>
                    {
                        if (_downloadedFlag)
                        {
                            _downloadedFlag = false;
                            Destroy(_loading.gameObject);
                            _bgCover.fadeStart(2.5f);
                            fadeCover.Dispose();
                        }
                    }).AddTo(this);
                }
                // Old backgrounds are removed before the new one is attached. Passing false keeps
                // its local position relative to the container.
                fentedor.Util.TransformUtil.DestroyChildren(_backgroundContainer);
                background.transform.SetParent(_backgroundContainer, false);
        }

        /// <summary>
        /// Decides whether the background needs rebuilding and updates stored state as it goes. On
        /// first run it clears the flag and returns true. With no custom background it clears the
        /// stored URL and returns true. If the URL equals the stored one it returns false;
        /// otherwise it stores the URL and returns true. Example: stored "u1" and bgUrl "u2" saves
        /// "u2" and returns true, and a repeat call with "u2" returns false.
        /// </summary>
        protected bool _BackgroundCheck(bool bgExists, string bgUrl)
        {
            int firstTimeState = new FirstTimeStore().Load();
            // First-time flag 1 is consumed so that later calls fall through to the URL checks.
            if (firstTimeState == 1)
            {
                new FirstTimeStore().Save(0);
                return true;
            }
            if (!bgExists)
            {
                new BackgroundStore().Save(string.Empty);
                return true;
            }
            string bgLocalUrl = new BackgroundStore().Load();
            if (bgUrl == bgLocalUrl)
            {
                return false;
            }
            new BackgroundStore().Save(bgUrl);
            return true;
        }


        //--------------------------------------------------------------
        // private command
        //--------------------------------------------------------------

        protected void _InitActorTalkController(IActor actor)
        {
            // The handlers map the talk life cycle onto the input box. A request gives THINKING, a
            // start with text gives TALKING, and an end gives THINKING if more talk follows, else
            // IDLE.
            var talkController = new ActorTalkController(actor, true);
            talkController.InvokeTalkRequest += () =>
            {
                _inputBox.UpdateState(UITalkInputBox.State.THINKING);
            };
            talkController.InvokeTalkReady += (GetTalkUseCase.Result result) =>
            {
                // Input is cleared once a reply is ready. The user's own line is appended to the
                // log only when the result carries one.
                _inputBox.ClearData();
                if (result.userLog != null)
                {
                    _talkLogBox.UpdateData(result.userLog, true);
                }
            };
            talkController.InvokeTalkStart += (TalkModel data) =>
            {
                // A talk with empty text leaves the input state as it was.
                if(! string.IsNullOrEmpty(data.data.saying))
                {
                    _inputBox.UpdateState(UITalkInputBox.State.TALKING);
                }
            };
            talkController.InvokeTalkEnd += (TalkModel talk, bool hasNext) =>
            {
                // Only talks that have text are written to the log.
                if (talk != null && !string.IsNullOrEmpty(talk.data.saying))
                {
                   _talkLogBox.UpdateData(talk.data, true);
                }

                if (hasNext)
                {
                    _inputBox.UpdateState(UITalkInputBox.State.THINKING);
                }
                else
                {
                    _inputBox.UpdateState(UITalkInputBox.State.IDLE);
                }
                    
            };
            talkController.InvokeError += (Exception error) =>
            {
                Debug.Log(error + "@TalkView");
                // The dialog's title and text come from the ResponseError the controller reports.
                ResponseError e = (ResponseError)error;
                AlertDialog.Builder()
                           .Title(e.title)
                           .Message(e.text)
                           .Build();
                // Paired with StashData in _ExecuteTalk, this runs before the box returns to IDLE
                // so the user can send again.
                _inputBox.RestoreData();
                _inputBox.UpdateState(UITalkInputBox.State.IDLE);
            };
            talkController.InvokeTalkTune += () => 
            {
                _tuneBox.setTuneInfo();
                // Opening the tune info also switches the log box into its tune display.
                _talkLogBox.UpdateTune(true);
            };
            talkController.InvokeTalkTuneBoxClose += () => 
            {
                _tuneBox.setObjectActive(false);
            };
            talkController.InvokeCouponUpdata += () => 
            {
                UserModel user = App.instance.user;
                // Refreshes the header badge from the count that GetCouponUseCase stores on the
                // user.
                _talkLogHeader.Coupon(user.couponCount);
            };
            talkController.InvokeLevelUpdata += ()=> 
            {
                _lvHeartBox.levelUpdata();
            };
            talkController.InvokeQuizCoverActive += () => 
            {
                // While the quiz cover shows, the input box switches to its quiz mode. Hiding the
                // cover switches it back.
                _quizCover.setObjectActive(true);
                _inputBox.UpdateEnabledQuiz();
            };
            talkController.InvokeQuizCoverDeActive += ()=>
            {
                _quizCover.setObjectActive(false);
                _inputBox.UpdateDisabledQuiz();
            };

            // Assigned last, so every handler above is attached before any other code can reach
            // the controller.
            _actorTalkController = talkController;
        }

        protected void _InitActorLocalTalkController(IActor actor)
        {
            var localTalkController = new ActorLocalTalkController(true);
            localTalkController.actor = actor;
            localTalkController.InvokeTalkEnd += (TalkModel talk, bool hasNext) =>
            {
                if (talk != null && !string.IsNullOrEmpty(talk.data.saying))
                {
                    _talkLogBox.UpdateData(talk.data, true);
                }
                // After a local talk, the interval timer is re-armed only if the main controller
                // is not busy.
                _SetIntervalTalkIfNotBusy(true);
            };
            _actorLocalTalkController = localTalkController;
        }

        protected void _InitTouchInput(IActor actor, CharacterCameraController cameraController)
        {
            _actorTouchController = new ActorTouchController();
            // Taps, flicks and the character's touch areas go to the local talk controller. Pinch
            // uses the camera controller and a PinchInput component added here.
            _actorTouchController.EnableTouchReaction(
                _actorLocalTalkController,
                GetComponent<TouchScript.Gestures.TapGesture>(),
                GetComponent<TouchScript.Gestures.FlickGesture>(),
                GetComponentsInChildren<ICharacterTouch>()
            );
            _actorTouchController.EnablePinch(
                cameraController,
                GetComponent<TouchScript.Gestures.TransformGestures.TransformGesture>(),
                gameObject.AddComponent<PinchInput>(),
                actor.gameObject.GetComponentsInChildren<ICharacterEyes>()
            );
        }

        protected IActor _InitActor(Transform parent)
        {
            return ActorFactory.Create(App.instance.user.mainAgentId, parent);
        }

        protected CharacterCameraController _InitCharacterCameraController(IActor actor)
        {
            var cameraController = new CharacterCameraController(Camera.main, actor.transform);
            // The camera starts framed on the actor's face position component.
            cameraController.MoveFacePosition(actor.gameObject.GetComponentInChildren<ICharacterFacePosition>());
            return cameraController;
        }

        protected UITalkLogHeader _InitHeader(Transform parent)
        {
            // The header buttons send COUPON and PREFERENCE events to _fsm, so SetPlayMaker must
            // have run before they are tapped.
            return Instantiate(_talkLogHeaderPrefab, parent)
                   .GetComponent<UITalkLogHeader>()
                   .Title(string.Empty)
                   .Background(false)
                   .ButtonPrimaryColor()
                   .OnCoupon(() => _fsm.Event(PlayMakerEventType.COUPON.ToString()))
                   .OnPreference(() => _fsm.Event(PlayMakerEventType.PREFERENCE.ToString()));
        }

        protected UITalkInputBox _InitInputBox(Transform parent)
        {
            UITalkInputBox inputBox = Instantiate(_inputBoxPrefab, parent).GetComponent<UITalkInputBox>();
            inputBox.InvokeSend += (string text) => _ExecuteTalk(text);
            inputBox.InvokeInputStarted += () =>
            {
                // Starting to type slides the log up above the keyboard and tells the main
                // controller input is in progress. The actor then says one random local line.
                _talkLogBoxSlide(TalkLogBoxSlideType.KEYBOARD_UP);
                _actorTalkController.WaitForInput(true);
                var actor = _actorTalkController.actor;
                TalkModel talk = actor.data.latestTalk;
                // A sleeping latest talk picks SLEEP lines. Anything else, including no talk yet,
                // picks AWAKING.
                var situation = talk != null && talk.data.sleep ? Situation.SLEEP : Situation.AWAKING;
                Debug.Log(situation);

                new GetLocalTalkUseCase()
                    .Execute(actor.data.agentId, situation, GetLocalTalkUseCase.Option.RANDOM_ONE)
                    .Subscribe((TalkModel o) => actor.Talk(o));
            };
            inputBox.InvokeInputEnded += () =>
            {
                _talkLogBoxSlide(TalkLogBoxSlideType.KEYBOARD_DOWN);
                _actorTalkController.WaitForInput(false);
            };
            inputBox.UpdateState(UITalkInputBox.State.IDLE);
            inputBox.InvokeStickerStarted += () =>
            {
                _stickerBox.ClearData();
                _stickerBox.stickerBoxOpen();
                _talkLogBoxSlide(TalkLogBoxSlideType.STICKER_UP);
                GetComponent<TouchScript.Gestures.TransformGestures.TransformGesture>().enabled = false;//スタンプ開いている間は移動しないように。

            };

            // The log mode button is built here and handed to the input box. Tapping it sends
            // TALK_LOG to the FSM.
            UnityEngine.UI.Button modeButton = Instantiate(_talkLogModeButtonPrefab);
            modeButton.onClick.AddListener(() => _fsm.Event(PlayMakerEventType.TALK_LOG.ToString()));
            inputBox.AddModeButton(modeButton);
            return inputBox;
        }

        protected UITalkLogBox _InitTalkLogBox(Transform parent)
        {
            // Shows at most two entries, the same number OnEnter loads locally.
            return Instantiate(_talkLogBoxPrefab, parent)
                   .GetComponent<UITalkLogBox>()
                   .ClearData()
                   .Background(false)
                   .VerticalScroll(false)
                   .Limit(2);
        }

        protected void _ExecuteTalk(string inputText = "")
        {
            // The text is stashed before the request so the error handler can restore it.
            _inputBox.StashData();
            _inputBox.UpdateState(UITalkInputBox.State.THINKING);
            _actorTalkController.ExecuteTalk(inputText);
        }

        protected void _SetIntervalTalk(bool active)
        {
            // Does nothing until the controller exists. The interval length comes from agent
            // options.
            if (_actorTalkController != null)
            {
                AgentOptionsModel options = App.instance.option.agentOptions;
                _actorTalkController.SetIntervalTalk(active, options.talkIntervalSeconds);
            }
        }

        protected void _SetIntervalTalkIfNotBusy(bool active)
        {
            // While the controller reports busy, the interval is left as it is.
            if (_actorTalkController != null && ! _actorTalkController.busy)
            {
                _SetIntervalTalk(active);
            }
        }

        protected void _GetTwoPiecesTalkLogs()
        {
            // The loading indicator is destroyed on both success and error.
            UILoadingIndicator loading = Instantiate(_loadingIndicatorPrefab, _canvas.container);
            UserModel user = App.instance.user;
            new GetTalkLogUseCase()
                    .Execute("" + user.mainAgentId, null, 100)
                    .Subscribe((TalkLogModel[] ls) => 
                    {
                        Destroy(loading.gameObject);

                        // Sorts ascending by id. The comparer returns a - b, so ids 5 and 3 give 2
                        // and 3 comes first.
                        System.Array.Sort(ls, (TalkLogModel a, TalkLogModel b) => a.id - b.id);
                        _inputBox.ClearData();
                        // The input is cleared and the log contents are replaced with the fetched
                        // list.
                        _talkLogBox.ClearData().UpdateData(ls);

                    }, (Exception error) =>
                    {
                        Destroy(loading.gameObject);
                        ResponseError e = (ResponseError)error;
                        AlertDialog.Builder()
                                   .Title(e.title)
                                   .Message(e.text)
                                   .Build();
                    });
        }

        protected UITalkTuneBox _InitTuneBox(Transform parent)
        {
            UITalkTuneBox tuneBox = Instantiate(_tuneBoxPrefab, parent).GetComponent<UITalkTuneBox>();
            tuneBox.setObjectActive(false);
            tuneBox.InvokeTuneStopSend += (string text) => _ExecuteTalk(text);
            // Unlike _SetIntervalTalk, this passes no interval value from options.
            tuneBox.InvokeTalkIntervalActive += (bool active) => _actorTalkController.SetIntervalTalk(active);
            tuneBox.InvokeInputBoxEnable += (bool state) => _inputBox.UpdateEnabledTune(state);
            return tuneBox;
        }

        protected UITalkBgCover _InitBgCover(Transform parent)
        {
            UITalkBgCover bgCover = Instantiate(_bgCoverPrefab, parent).GetComponent<UITalkBgCover>();
            bgCover.setObjectActive(false);
            // Lifting the cover re-arms the interval, which would drop a pending first talk, so that is armed again;
            // not under the talk tips (TutorialStore 2), whose close enters the view again.
            bgCover.InvokeTalkIntarvalActive += (bool active) => {
                if (new TutorialStore().Load() == 2) return;
                _actorTalkController.SetIntervalTalk(active);
                if (active) _actorTalkController.ExecuteFirstTalkIfEnabled(App.instance.option.agentOptions.firstTalkDelaySeconds);
            };
            // Whatever value the cover reports, the input box returns to IDLE.
            bgCover.InvokeInputBoxEnable += (bool state) => _inputBox.UpdateState(UITalkInputBox.State.IDLE);
            return bgCover;
        }

        protected UITalkStickerBox _InitStickerBox(Transform parent)
        {
            UITalkStickerBox stickerBox = Instantiate(_stickerBoxPrefab, parent).GetComponent<UITalkStickerBox>();
            // Starts closed. Sending a sticker goes through the same _ExecuteTalk path as typed
            // text.
            stickerBox.stickerBoxActive(false);
            stickerBox.InvokeTalkIntervalActive += (bool state) => _actorTalkController.SetIntervalTalk(state);
            stickerBox.InvokeInputBoxEnable += (bool state) => _inputBox.UpdateState(UITalkInputBox.State.IDLE);
            stickerBox.InvokeTalkStickerSend += (string text) => _ExecuteTalk(text);
            stickerBox.InvokeTalkStickerEnded += () =>
            {
                _talkLogBoxSlide(TalkLogBoxSlideType.STICKER_DOWN);
                // Re-enables the pan and zoom gesture that was turned off when the sticker box
                // opened.
                GetComponent<TouchScript.Gestures.TransformGestures.TransformGesture>().enabled = true;
            };
            return stickerBox;
        }

        /// <summary>
        /// Selects which overlay the log box moves above. The DOWN cases return it to its original
        /// position.
        /// </summary>
        protected enum TalkLogBoxSlideType
        {
            KEYBOARD_UP,
            KEYBOARD_DOWN,
            STICKER_UP,
            STICKER_DOWN
        }

        protected void _talkLogBoxSlide(TalkLogBoxSlideType type)
        {
            float slideValue = DEFAULT_SLIDE_BOTTOM;
            switch (type)
            {
                case TalkLogBoxSlideType.KEYBOARD_UP:
                    // A new start ends an earlier poll, and the polls end with this view.
                    if (_slideDisposer != null) _slideDisposer.Dispose();
                    _slideDisposer = Observable.Interval(TimeSpan.FromMilliseconds(50)).Subscribe((long _) =>
                    {
                        // Once the keyboard shows, the log rises by a quarter of the screen
                        // height. Integer division applies, so 1334 gives 333. A second poll then
                        // waits for the keyboard to hide.
                        if (TouchScreenKeyboard.visible)
                        {
                            _slideDisposer.Dispose();
                            slideValue = Screen.height / 4;
                            _talkLogBoxSlideMove(slideValue);

                            _kbDownDisposer = Observable.Interval(TimeSpan.FromMilliseconds(50)).Subscribe((long __) =>
                            {
                                if (!TouchScreenKeyboard.visible)
                                {
                                    _kbDownDisposer.Dispose();
                                    _talkLogBoxSlideMove(DEFAULT_SLIDE_BOTTOM);
                                }
                            }).AddTo(this);
                        }
                    }).AddTo(this);
                    break;
                case TalkLogBoxSlideType.STICKER_UP:
                    RectTransform stickerBoxRT = _stickerBox.GetComponent<RectTransform>();
                    // Rises by the sticker box's height, which opens below the log.
                    slideValue = stickerBoxRT.sizeDelta.y;
                    _talkLogBoxSlideMove(slideValue);
                    break;
                case TalkLogBoxSlideType.STICKER_DOWN:
                // Both DOWN cases reset to the original bottom.
                case TalkLogBoxSlideType.KEYBOARD_DOWN:
                    slideValue = DEFAULT_SLIDE_BOTTOM;
                    _talkLogBoxSlideMove(slideValue);
                    break;
            }
        }

        protected void _talkLogBoxSlideMove(float moveValue)
        {
            RectTransform talkLogBoxRT = _talkLogBox.GetComponent<RectTransform>();
            // Only the bottom offset moves: the new bottom is _orignBottom + moveValue, for
            // example -20 + 333 = 313. The left offset becomes 0.
            talkLogBoxRT.offsetMin = new Vector2(0, _orignBottom + moveValue);
        }

        protected UILevelHeart _InitLevelHeartBox(Transform parent)
        {
            UILevelHeart lvHeart = Instantiate(_levelHeartPrefab, parent).GetComponent<UILevelHeart>();
            // First init takes only the parent. OnEnter calls init again with the talk controller.
            lvHeart.init(parent);
            return lvHeart;
        }

        protected UITalkQuizCover _InitQuizCover(Transform parent)
        {
            UITalkQuizCover quizCover = Instantiate(_quizCoverPrefab, parent).GetComponent<UITalkQuizCover>();
            // Starts hidden until the talk controller's quiz event shows it.
            quizCover.setObjectActive(false);
            return quizCover;
        }
    }
}
