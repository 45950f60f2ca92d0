/*
 * Runs the chat history screen. Awake builds the canvas and every child box first and then the
 * talk controller, whose events drive the input box state (THINKING, TALKING, IDLE) and append
 * lines to the log. OnEnter and OnExit start and stop interval talk and local notifications, and
 * each entry fetches the log again. Typed text, "きく" stop text and stickers all go through
 * `_ExecuteTalk`. The log box's bottom edge moves up for the keyboard or sticker panel, relative
 * to the value captured in Awake. Header and mode buttons send events to the FSM stored by
 * SetPlayMaker.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;

namespace Main
{
  // 会話ログ一覧View
  public class TalkLogView : MonoBehaviour, PlayMaker.ISetPlayMaker, IEnterAndExit
  {
    /// <summary>
    /// The two DOWN values behave the same and put the log box back at its captured bottom; only
    /// the UP values pick a non-zero offset.
    /// </summary>
    protected enum TalkLogBoxSlideType
    {
      KEYBOARD_UP,
      KEYBOARD_DOWN,
      STICKER_UP,
      STICKER_DOWN
    };

    [SerializeField]
    protected UICanvas _canvasPrefab;
    [SerializeField]
    protected GameObject _inputBoxPrefab;
    [SerializeField]
    protected GameObject _talkLogBoxPrefab;
    [SerializeField]
    protected GameObject _talkLogHeaderPrefab;
    [SerializeField]
    protected UnityEngine.UI.Button _talkModeButtonPrefab;
    [SerializeField]
    protected UILoadingIndicator _loadingIndicatorPrefab;
    [SerializeField]
    protected GameObject _tuneBoxPrefab;
    [SerializeField]
    protected GameObject _stickerBoxPrefab;
    [SerializeField]
    protected GameObject _levelHeartSmallPrefab;
    [SerializeField]
    protected GameObject _quizCoverPrefab;
    [SerializeField]
    protected GameObject _debugHeartPrefab;

    protected UICanvas _canvas;

    protected UITalkLogBox _talkLogBox;

    protected UITalkInputBox _inputBox;

    protected UITalkLogHeader _talkLogHeader;

    protected ActorTalkController _actorTalkController;

    protected HutongGames.PlayMaker.Fsm _fsm;

    protected UITalkTuneBox _tuneBox;

    protected UITalkStickerBox _stickerBox;

    protected UILevelHeartSmall _lvHeartSmallBox;

    protected UITalkQuizCover _quizCover;

    protected Develop.DebugHeartValue _debugHeartValBox;

    /// <summary>
    /// The log box's original bottom offset; every slide sets the bottom to this plus a move value,
    /// so the slides never add up.
    /// </summary>
    private float _orignBottom;

    private const float DEFAULT_SLIDE_BOTTOM = 0f;

    private const float IPAD_STANDARD_WIDTH = 1536f;
    private const float IPAD_STANDARD_HEIGHT = 235f;
    private const float IPHONE_STANDARD_WIDTH = 640f;
    private const float IPHONE_STANDARD_HEIGHT = 512f;

    /// <summary>
    /// `_slideDisposer` polls for the keyboard to appear and `_kbDownDisposer` polls for it to
    /// disappear; both are tied to this object's lifetime through AddTo.
    /// </summary>
    protected IDisposable _slideDisposer;
    protected IDisposable _kbDownDisposer;

    // public
    public void SetPlayMaker (HutongGames.PlayMaker.Fsm fsm) { _fsm = fsm; }

    public void OnEnter ()
    {
      // Passes the controller created in Awake; the earlier init in `_InitLevelHeartSmallBox` only
      // gives the parent.
      _lvHeartSmallBox.init(_canvas.container, _actorTalkController);

      // デバッグ心かけー値
      if (Debug.isDebugBuild && null != _debugHeartValBox) {
        _debugHeartValBox.heartValueUpdate(LevelHeartModel.instance.hearts);
      }

      // The log is fetched again on every entry, so messages added while the screen was away show
      // up.
      _FetchTalkLogs();
      _SetIntervalTalk(true);
      _actorTalkController.ExecuteFirstTalkIfEnabled(App.instance.option.agentOptions.firstTalkDelaySeconds);
      _actorTalkController.SetReceiveLocalNotification(true);
      _talkLogHeader.Coupon(App.instance.user.couponCount);
    }

    /// <summary>
    /// Only interval talk and notifications stop here; keyboard polls keep running until they
    /// finish or the object is destroyed.
    /// </summary>
    public void OnExit ()
    {
      _SetIntervalTalk(false);
      _actorTalkController.SetReceiveLocalNotification(false);
    }

    #region protected
    private void Awake ()
    {
      // 開いたときにレポート
      Analytics.instance.Track("【画面】チャット履歴");

      var canvas = Instantiate(_canvasPrefab, this.transform).VisibleHeader(true).VisibleFooter(true); 
      _canvas = canvas;
      _inputBox = _InitInputBox(canvas.container);
      _talkLogBox = _InitTalkLogBox(canvas.container);
      _talkLogHeader = _InitHeader(canvas.container);
      _lvHeartSmallBox = _InitLevelHeartSmallBox(canvas.container);
      _tuneBox = _InitTuneBox(canvas.container);
      _stickerBox = _InitStickerBox(canvas.container);
      _quizCover = _InitQuizCover (canvas.container);

      // デバッグ心かけーの値表示
      if (Debug.isDebugBuild) {
        _debugHeartValBox = _InitDebugHeartValue(canvas.container);
      } 

      _actorTalkController = _InitActorTalkController();
      // Read after all children are created, so it is the log box's bottom before any slide has
      // been applied.
      _orignBottom = _talkLogBox.GetComponent<RectTransform>().offsetMin.y;
    }

    protected ActorTalkController _InitActorTalkController ()
    {
      var talkController = new ActorTalkController(false);

      talkController.InvokeTalkRequest += () => _inputBox.UpdateState(UITalkInputBox.State.THINKING);
      // Ready clears the text stashed in `_ExecuteTalk` and adds the user's own line, if there is
      // one, before the reply arrives.
      talkController.InvokeTalkReady += (GetTalkUseCase.Result result) => {
        _inputBox.ClearData();
        if (null != result.userLog) _talkLogBox.UpdateData(result.userLog, true);
      };
      talkController.InvokeTalkStart += (TalkModel data) => {
        _inputBox.UpdateState(UITalkInputBox.State.TALKING);
      };
      // Only replies with non-empty text are logged; when more talk follows, the input box stays
      // in THINKING instead of going back to IDLE.
      talkController.InvokeTalkEnd += (TalkModel talk, bool hasNext) => {
        if (null != talk && !string.IsNullOrEmpty(talk.data.saying)) {
          _talkLogBox.UpdateData(talk.data, true);
        } 
        if (hasNext) {
          _inputBox.UpdateState(UITalkInputBox.State.THINKING);
        } else {
          _inputBox.UpdateState(UITalkInputBox.State.IDLE);
        }
      };
      // RestoreData brings back the text stashed in `_ExecuteTalk`, so after a failed request the
      // user gets their message back and the box returns to IDLE.
      talkController.InvokeError += (Exception error) => {
        Debug.Log(""+error+"@TalkLogView");
        var e = (DataSource.ResponseError)error;
        fentedor.Dialog.AlertDialog.Builder()
          .Title(e.title)
          .Message(e.text)
          .Build();
        _inputBox.RestoreData();
        _inputBox.UpdateState(UITalkInputBox.State.IDLE);
      };

      // 「きく」利用時
      talkController.InvokeTalkTune += () => {
        _tuneBox.setTuneInfo();
        _talkLogBox.UpdateTune(true);
      };

      // 「きく」 止めるボタンactive false
      talkController.InvokeTalkTuneBoxClose += () => {
        _tuneBox.setObjectActive(false);
      };

      // クーポン取得個数の更新
      talkController.InvokeCouponUpdata += () =>  {
        var user = App.instance.user;
        _talkLogHeader.Coupon(user.couponCount);
      };

      // レベルの会話による更新
      talkController.InvokeLevelUpdata += () => {
        _lvHeartSmallBox.levelUpData();
      };

      // まねきねこクイズ開始
      talkController.InvokeQuizCoverActive += () => {
        _quizCover.setObjectActive(true);
        _inputBox.UpdateEnabledQuiz();
      };

      // まねきねこクイズ終了
      talkController.InvokeQuizCoverDeActive += () => {
        _quizCover.setObjectActive(false);
        _inputBox.UpdateDisabledQuiz();
      };

      // デバッグ心のかけら値の更新
      talkController.InvokeDebugHeart += () => {
        if (null != _debugHeartValBox) {
          _debugHeartValBox.heartValueUpdate(LevelHeartModel.instance.hearts);
        }
      };

      return talkController;
    }

    protected UITalkLogHeader _InitHeader (Transform parent)
    {
      // The title comes from the agent whose id matches the user's main agent; the coupon count
      // set here is refreshed later by InvokeCouponUpdata and by OnEnter.
      var agent = DataSource.AgentMasterRepository.instance.FindById(App.instance.user.mainAgentId);
      var user = App.instance.user;

      return Instantiate(_talkLogHeaderPrefab, parent).GetComponent<UITalkLogHeader>()
          .Title(agent.name)
          .Coupon(user.couponCount)
          .OnCoupon(() => {
            _fsm.Event(PlayMakerEventType.COUPON.ToString());
          })
          .OnPreference(() => {
            _fsm.Event(PlayMakerEventType.PREFERENCE.ToString());
          });
    }

    protected UITalkInputBox _InitInputBox (Transform parent)
    {
      var inputBox = Instantiate(_inputBoxPrefab, parent).GetComponent<UITalkInputBox>();
      inputBox.InvokeSend += (string text) => {
        _ExecuteTalk(text);
      };
      // These handlers use `_actorTalkController` and `_stickerBox`, which Awake assigns after
      // this method returns; they are only read when an event fires.
      inputBox.InvokeInputStarted += () => {
        _talkLogBoxSlide(TalkLogBoxSlideType.KEYBOARD_UP);
        _actorTalkController.WaitForInput(true);
      };
      inputBox.InvokeInputEnded += () => {
        _talkLogBoxSlide(TalkLogBoxSlideType.KEYBOARD_DOWN);
        _actorTalkController.WaitForInput(false);
      };
      // Starts in IDLE so input is accepted before any talk has happened.
      inputBox.UpdateState(UITalkInputBox.State.IDLE);

      // スタンプ
      inputBox.InvokeStickerStarted += () => {
        _stickerBox.ClearData();
        _stickerBox.stickerBoxOpen();
        _talkLogBoxSlide(TalkLogBoxSlideType.STICKER_UP);
      };

      // Created without a parent; AddModeButton hands it to the input box.
      var modeButton = Instantiate(_talkModeButtonPrefab);
      modeButton.onClick.AddListener(() => {
          _fsm.Event(PlayMakerEventType.TALK.ToString());    
      });
      inputBox.AddModeButton(modeButton);
      return inputBox;
    }

    protected UITalkLogBox _InitTalkLogBox (Transform parent)
    {
      return Instantiate(_talkLogBoxPrefab, parent).GetComponent<UITalkLogBox>();
    }

    /// <summary>
    /// The text is stashed first; a ready event clears it and an error event restores it, so the
    /// stash lives only as long as one request.
    /// </summary>
    protected void _ExecuteTalk (string text)
    {
      _inputBox.StashData();
      _inputBox.UpdateState(UITalkInputBox.State.THINKING);
      _actorTalkController.ExecuteTalk(text);
    }

    protected void _SetIntervalTalk (bool active)
    {
      // The guard skips the call while no controller exists yet.
      if (null != _actorTalkController) {
        var options = App.instance.option.agentOptions;
        _actorTalkController.SetIntervalTalk(active, options.talkIntervalSeconds);
      }
    }

    protected void _FetchTalkLogs ()
    {
      var loading = Instantiate(_loadingIndicatorPrefab, _canvas.container);
      var user = App.instance.user;
      new GetTalkLogUseCase().Execute((user.mainAgentId) + "", null, 100).Subscribe(ls => {
        Destroy(loading.gameObject);
        // Sorts by id in ascending order: ids 7, 3, 5 become 3, 5, 7, because the comparison
        // returns a negative value when `a` has the smaller id.
        Array.Sort(ls, (TalkLogModel a, TalkLogModel b) => {
          return a.id - b.id;
        });
        _inputBox.ClearData();
        _talkLogBox.ClearData().UpdateData(ls);
      }, error => {
        Destroy(loading.gameObject);
        var e = (DataSource.ResponseError)error;
        fentedor.Dialog.AlertDialog.Builder()
          .Title(e.title)
          .Message(e.text)
          .Build();
      });
    }

    // きく
    protected UITalkTuneBox _InitTuneBox (Transform parent)
    {
      var tuneBox = Instantiate(_tuneBoxPrefab, parent).GetComponent<UITalkTuneBox>();
      // Hidden until the controller raises InvokeTalkTune; its stop action sends text through the
      // same `_ExecuteTalk` path as typed input.
      tuneBox.setObjectActive(false);
      tuneBox.InvokeTuneStopSend += (string text) => {
        _ExecuteTalk(text);
      };
      tuneBox.InvokeTalkIntervalActive += (bool active) => {
        // This one-argument overload leaves out the interval seconds that `_SetIntervalTalk`
        // passes.
        _actorTalkController.SetIntervalTalk(active);
      };
      tuneBox.InvokeInputBoxEnable += (bool state) => {
        _inputBox.UpdateEnabledTune(state);
      };
      return tuneBox;
    }

    // スタンプ
    protected UITalkStickerBox _InitStickerBox (Transform parent)
    {
      var stickerBox = Instantiate(_stickerBoxPrefab, parent).GetComponent<UITalkStickerBox>();
      stickerBox.stickerBoxActive(false);
      stickerBox.InvokeTalkIntervalActive += (bool state) => {
        _actorTalkController.SetIntervalTalk(state);
      };
      // The flag is ignored; this event always returns the input box to IDLE.
      stickerBox.InvokeInputBoxEnable += (bool state) => {
        _inputBox.UpdateState(UITalkInputBox.State.IDLE);
      };
      stickerBox.InvokeTalkStickerSend += (string text) => {
        _ExecuteTalk(text);
      };
      stickerBox.InvokeTalkStickerEnded += () => {
        _talkLogBoxSlide(TalkLogBoxSlideType.STICKER_DOWN);
      };
      return stickerBox;
    }

    // 会話ログスライド
    protected void _talkLogBoxSlide (TalkLogBoxSlideType type)
    {
      float slideValue = DEFAULT_SLIDE_BOTTOM;

      switch (type) {
        case TalkLogBoxSlideType.KEYBOARD_UP:
          // Polls every 50 ms until the on-screen keyboard is reported visible. The slide waits
          // for the keyboard rather than the input event. A new start ends an earlier poll, and
          // the polls end with this view.
          if (_slideDisposer != null) _slideDisposer.Dispose();
          _slideDisposer = Observable.Interval(TimeSpan.FromMilliseconds(50)).Subscribe(_ => {
            if(TouchScreenKeyboard.visible) {
              _slideDisposer.Dispose();
              // Screen.height is an int, so this division drops the fraction: a height of 1334
              // gives a move of 333.
              slideValue = Screen.height / 4;
              _talkLogBoxSlideMove(slideValue);

              // Once the keyboard is up, a second poll waits for it to disappear and then puts the
              // log box back at its captured bottom.
              _kbDownDisposer = Observable.Interval(TimeSpan.FromMilliseconds(50)).Subscribe(__ => {
                if(!TouchScreenKeyboard.visible) {
                  _kbDownDisposer.Dispose();
                  _talkLogBoxSlideMove(DEFAULT_SLIDE_BOTTOM);
                }
              }).AddTo(this);
            }
          }).AddTo(this);
          break;
        case TalkLogBoxSlideType.STICKER_UP:
          RectTransform rt = _stickerBox.GetComponent<RectTransform>();
          // The move equals the sticker panel's height: a sizeDelta.y of 400 lifts the log bottom
          // by 400 above its captured value.
          slideValue = rt.sizeDelta.y;
          _talkLogBoxSlideMove(slideValue);
          break;
        case TalkLogBoxSlideType.KEYBOARD_DOWN:
        // KEYBOARD_DOWN resets at once even if a keyboard poll is still running; that poll's own
        // reset then sets the same value.
        case TalkLogBoxSlideType.STICKER_DOWN:
          slideValue = DEFAULT_SLIDE_BOTTOM;
          _talkLogBoxSlideMove(slideValue);
          break;
      }
    }

    protected void _talkLogBoxSlideMove (float moveValue) 
    {
      RectTransform rt = _talkLogBox.GetComponent<RectTransform>();
      // The x offset is always forced to 0; example: captured bottom 120 plus move 333 gives a
      // bottom offset of 453.
      rt.offsetMin = new Vector2(0, _orignBottom + moveValue);
    }

    // レベルと心かけラベル
    protected UILevelHeartSmall _InitLevelHeartSmallBox (Transform parent)
    {
      var levelHeartSmallBox = Instantiate(_levelHeartSmallPrefab, parent).GetComponent<UILevelHeartSmall>();
      // This first init only gets the parent; OnEnter calls init again with the talk controller.
      levelHeartSmallBox.init(parent);
      return levelHeartSmallBox;
    }

    // もねきねこクイズカバー(talkログボックスを覆う)
    protected UITalkQuizCover _InitQuizCover (Transform parent)
    {
      var quizCover = Instantiate(_quizCoverPrefab, parent).GetComponent<UITalkQuizCover>();
      // Hidden until the controller raises InvokeQuizCoverActive, which also switches the input
      // box into quiz mode.
      quizCover.setObjectActive(false);
      return quizCover;
    }

    // デバッグ心かけー
    protected Develop.DebugHeartValue _InitDebugHeartValue (Transform parent)
    {
      return Instantiate(_debugHeartPrefab, parent).GetComponent<Develop.DebugHeartValue>();
    }
    #endregion
  }
}
