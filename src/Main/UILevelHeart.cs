/*
 * Shows the stored level number on a heart and plays the level-up sequence. init reads the saved
 * level and creates the left start point. levelUpdata then spawns one floating heart every 500 ms
 * for each added heart and afterwards sets a flag. Update turns that flag into the heart-beat
 * animation, waits for the animator to leave its idle state and return to it, and then runs
 * _levelUpWindow. That method opens the level-up window when the model level is higher than the
 * shown one, refreshes coupons, spawns 20 celebration hearts and saves the level; it saves the
 * heart count on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;

namespace Main
{
	public class UILevelHeart : MonoBehaviour
	{
    	[SerializeField] protected TextMeshProUGUI _txtLevelNumber;
		[SerializeField] protected Image _animHeart;
		[SerializeField] protected GameObject _levelUpWindowPrefab;
		[SerializeField] protected GameObject _startPosLeftPrefab;
		[SerializeField] protected GameObject _lvUpStartPosLeftPrefab;
		[SerializeField] protected GameObject _lvUpStartPosRightPrefab;
		[SerializeField] protected GameObject _flowHeartPrefab;

    	protected Transform _parent;
    	protected GameObject _goLeft;
        protected GameObject _goRight;

	    protected bool _isHeartBeatPlay;
	    protected bool _isHeartBeatFinished;
	    protected bool _isLevelUpWindowExecute;
	    protected Animator _animator;
	    protected int _levelNum;

	    protected ActorTalkController _actorTalkController;

	    public UILevelHeart() { }

	    public void init(Transform parent, ActorTalkController actorTalkController) 
	    {
	        _parent = parent;
			_actorTalkController = actorTalkController;

	        // 最新のレベルを取得
	        _levelNum = new DataSource.LevelValueStore().Load();

	        _txtLevelNumber.text = _levelNum.ToString();

	        // LeftStartPos 生成
	        if(_goLeft == null){
	            _goLeft = Instantiate(_startPosLeftPrefab, parent);
	        }

	        // Clears the sequence flags so the next levelUpdata run starts from a clean state.
	        _isHeartBeatPlay = false;
		   _isHeartBeatFinished = false;
		   _isLevelUpWindowExecute = false;
	    }

		public void init(Transform parent) 
		{
			init(parent, null);
		}

	    public void levelUpdata(){	      
	        // 追加されたハートのまわりに、エフェクト用のハートを生成する。
	        // 500 ms 毎に生成する。
	        IDisposable timer = null;
	        timer =
	            Observable
	                .Interval(TimeSpan.FromMilliseconds(500))
	                .Subscribe(count => {
	                    // count is 0 on the first tick. With 3 added hearts, ticks 0, 1 and 2 each
	                    // spawn a heart, and tick 3 stops the timer and starts the beat, about 2 s
	                    // after the call. With 0 hearts the first tick stops it straight away.
	                    int heartCount =  LevelHeartModel.instance.addedHearts;

	                    // flowHeartを生成する数
	                    if(heartCount >= (count + 1)){
	                        Instantiate(_flowHeartPrefab, _goLeft.transform);
	                    }else if(heartCount < (count + 1)){
	                        timer.Dispose();
	                        _isHeartBeatPlay = true;
	                    }
	                })
	                .AddTo(this);
	    }

	    void Update()
	    {
	        // ハートアニメをスタート
	        if(_isHeartBeatPlay){
	            // The flag is cleared after one call, so the beat starts only once per
	            // levelUpdata.
	            _heartBeat(); 
	            _isHeartBeatPlay = false;
	        }

	        // ハートアニメの終了を検知
	        if(_animator != null){
	            // The beat runs from the animator leaving HeartIdle until it is back there. Only state
	            // 0 of the base layer is checked, so the clip must end in HeartIdle or the window never opens.
	            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.HeartIdle")) {
	                _isHeartBeatFinished = true;
	            } else if (_isHeartBeatFinished) {
	                _isHeartBeatFinished = false;
	                _isLevelUpWindowExecute = true;
	            }
	        }

	        // ハートアニメが終了した後に、LevelUpWindowを生成する
	        if(_isLevelUpWindowExecute){
	            _levelUpWindow();
	        }
	    }

	    protected void _heartBeat()
	    {
	        // _animator is set here, so the finish check in Update begins only after a beat has
	        // started. HeartBeat receives the added-heart count, and StartAnim triggers the clip.
	        _animator = _animHeart.GetComponent<Animator>();
	        _animator.SetInteger("HeartBeat", LevelHeartModel.instance.addedHearts);
	        _animator.SetTrigger("StartAnim");
	    }

	    protected void _levelUpWindow()
	    {
	        // Cleared first so that Update opens the window only once per beat.
	        _isLevelUpWindowExecute = false;
	        int newLevelNum = LevelHeartModel.instance.lv;
	        Debug.Log("NOW LEVEL : " + _levelNum + " / NEW LEVEL : " + newLevelNum);

	        // レベルアップ処理
	        if(_levelNum < newLevelNum){
		        UILevelUpWindow lvupWindow = 
		            Instantiate(_levelUpWindowPrefab, _parent).GetComponent<UILevelUpWindow>();
		        lvupWindow.levelUpWindowUpdate(newLevelNum, LevelHeartModel.instance.bonusMessage); 

		        // レベルアップエフェクトハート生成用GameObject
		        GameObject lvGoRight = 
		            Instantiate(_lvUpStartPosRightPrefab, _parent);

		        GameObject lvGoLeft = 
		            Instantiate(_lvUpStartPosLeftPrefab, _parent);

	            // Updating _levelNum means a later call with the same level does nothing more
	            // here.
	            _txtLevelNumber.text = newLevelNum.ToString();
	            _levelNum = newLevelNum;

	            // The coupon refresh runs only when the model flags a coupon. Its errors are cast
	            // to ResponseError and shown in an alert.
	            if(LevelHeartModel.instance.coupon){
	                // すべてのクーポンを取得する
	                new GetCouponUseCase().Execute(false)
	                    .Subscribe(
	                        _ => {
	                            _actorTalkController.CouponUpdata();
	                        },error => {
	                            // APIのエラーを受け取る
	                            DataSource.ResponseError responseError = (DataSource.ResponseError)error;
	                            fentedor.Dialog.AlertDialog.Builder().Title(responseError.title).Message(responseError.text).Build();
	                        });
	            }

		        // レベルUpエフェクト用ハートを生成する。
		        // 500 ms 毎に生成する。
		        IDisposable timer = null;
		        timer =
		            Observable
		                .Interval(TimeSpan.FromMilliseconds(500))
		                .Subscribe(count => {
		                    // Fixed at 20. Ticks 0 to 19 spawn hearts, on the left for even counts
		                    // and on the right for odd ones, so each side gets 10. Tick 20, about
		                    // 10.5 s after the start, stops the timer and destroys both spawn
		                    // points.
		                    int heartCount =  20;

		                    // flowHeartを生成する数
		                    if(heartCount >= (count + 1)){
		                       	// 偶数の場合は、LevelUpエフェクトハート生成用Object[左]からハートを生成
		                       	if(count % 2 == 0){
			                        Instantiate(_flowHeartPrefab, lvGoLeft.transform);
		                       	}else{
		                       	// 奇数の場合は、LevelUpエフェクトハート生成用Object[右]からハートを生成
		                        	Instantiate(_flowHeartPrefab, lvGoRight.transform);
		                       	}
		                    }else if(heartCount < (count + 1)){
		                        timer.Dispose();

		                        // レベルUpエフェクト用ハートを生成するObjectを削除
		                		Destroy(lvGoLeft);
		                		Destroy(lvGoRight);
		                    }
		                })
		                .AddTo(this);

	            // キャラクターとの親密度の保存
	            new DataSource.LevelValueStore().Save(newLevelNum);
	        }

	        // ハードを保存
	        new DataSource.LevelHeartsStore().Save(LevelHeartModel.instance.hearts);
	    }
    }
}
