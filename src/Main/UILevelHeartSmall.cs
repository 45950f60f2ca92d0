/*
 * A compact level display that handles a level-up straight away, with no heart animation. init
 * reads the saved level and shows it. levelUpData compares that level with the one in
 * LevelHeartModel; when it has risen, it opens the level-up window, updates the number, refreshes
 * coupons if the model flags them and saves the new level. The heart count is saved on every call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;

namespace Main
{
	public class UILevelHeartSmall : MonoBehaviour
	{
    	[SerializeField] protected TextMeshProUGUI _txtLevelNumber;
		[SerializeField] protected GameObject _levelUpWindowPrefab;

		protected int _levelNum;
		protected Transform _parent;

	    protected ActorTalkController _actorTalkController;

		public void init(Transform parent, ActorTalkController actorTalkController)
		{
	        // 最新のレベルを取得
	        _levelNum = new DataSource.LevelValueStore().Load();

	        _txtLevelNumber.text = _levelNum.ToString();
	        _parent = parent;

			_actorTalkController = actorTalkController;
		}

		public void init(Transform parent) 
		{
			init(parent, null);
		}

		public void levelUpData(){	   
			// レベルアップ処理   	        
	        int newLevelNum = LevelHeartModel.instance.lv;

	        // レベルアップ処理
	        if(_levelNum < newLevelNum){
		        UILevelUpWindow lvupWindow = 
		            Instantiate(_levelUpWindowPrefab, _parent).GetComponent<UILevelUpWindow>();
		        lvupWindow.levelUpWindowUpdate(newLevelNum, LevelHeartModel.instance.bonusMessage); 

	            _txtLevelNumber.text = newLevelNum.ToString();
	            _levelNum = newLevelNum;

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
	            // キャラクターとの親密度の保存
	            new DataSource.LevelValueStore().Save(newLevelNum);
	        }
	        // ハードを保存
	        new DataSource.LevelHeartsStore().Save(LevelHeartModel.instance.hearts);
	    }
    }
}
