/*
 * Panel whose buttons, dropdowns, toggle and input fields edit or wipe saved user, option and
 * download data. All handlers are attached once in Start and stay until the close button destroys
 * the object. Most handlers change the shared App.instance models, persist them through a newly
 * created store and then show an alert dialog as confirmation. The two dropdowns are filled from
 * the agent master list and the ApiAccessType enum, with the current value preselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Main;
using Main.DataSource;

namespace Develop
{
	public class DebugTitleCanvas : MonoBehaviour
	{
		[SerializeField]
		protected Text			_versionText = null;

		[SerializeField]
		protected Button		_closeButton = null;

		[SerializeField]
		protected Button 		_deleteUserTokenButton = null;

		[SerializeField]
		protected Dropdown		_characterDropdown = null;

		[SerializeField]
		protected Button		_deleteUserDataButton = null;

		[SerializeField]
		protected Dropdown		_apiAccessTypeDropDown = null;

		[SerializeField]
		protected Button		_deleteMainAgentIdButton = null;

		[SerializeField]
		protected Button		_couponButton = null;

		[SerializeField]
		protected Button		_preferenceButton = null;

		[SerializeField]
		protected Button		_deleteAllDataButton = null;

		[SerializeField]
		protected Button		_deleteDoneTutorialButton = null;

		[SerializeField]
		protected Toggle		_visibleFeatureToggle = null;

		[SerializeField]
		protected InputField	_numTalkRequestsField = null;

		[SerializeField]
		protected Button		_numTalkRequestsButton = null;

		[SerializeField]
		protected InputField 	_talkIntervalInputField = null;

		[SerializeField]
		protected Button		_talkIntervalButton = null;

		[SerializeField]
		protected Button		_deleteAssetBundleButton = null;

		[SerializeField]
		protected GameObject	_couponViewPrefab = null;

		[SerializeField]
		protected PreferenceView _preferencePrefab = null;

		private void Start()
		{
			_versionText.text = "ver " + App.instance.version;

			_closeButton.onClick.AddListener(()=>
			{
				Destroy( this.gameObject );
			});

			_deleteUserTokenButton.onClick.AddListener( ()=>
			{
				var user = App.instance.user;
				// Only the token is cleared; the rest of the current user is kept and saved.
				user.userToken = null;

				var store = new UserStore();
				store.Save( user );

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete User Token" ).Build();
			});

			_deleteUserDataButton.onClick.AddListener(()=>
			{
				// A blank UserModel is saved in place of the stored user; App.instance.user itself
				// is not reassigned here.
				var user = new UserModel();

				var store = new UserStore();
				store.Save( user );

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete User Data" ).Build();
			});

			_deleteMainAgentIdButton.onClick.AddListener(()=>
			{
				var user = App.instance.user;
				user.mainAgentId = null;

				var store = new UserStore();
				store.Save( user );

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete Main Agent Id" ).Build();
			});

			_deleteAllDataButton.onClick.AddListener(()=>
			{
				// Wipes every PlayerPrefs key and Unity's cached asset bundles, which covers more
				// than the single-field deletes above.
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();

				Caching.ClearCache();

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete All Data" ).Build();
			});

			_deleteDoneTutorialButton.onClick.AddListener( ()=>
			{
				var options = App.instance.option;
				// Only talkViewTips is reset to 0; the other tutorial options are left as they
				// are.
				options.tutorialOptions.talkViewTips = 0;

				var store = new OptionsStore();
				store.Save( options );

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete Tutorial" ).Build();
			});

			_couponButton.onClick.AddListener(()=>
			{
				// Works as a toggle: an existing coupon view anywhere in the scene is destroyed,
				// otherwise a new one is created from the prefab.
				var couponView = FindObjectOfType<CouponView>();
				// 表示中だったら
				if ( null != couponView ) {
					Destroy( couponView.gameObject );
				} else {
					var instance = Instantiate( _couponViewPrefab );
					instance.GetComponent<CouponView>();
				}
			});

			_preferenceButton.onClick.AddListener(()=>
			{
				var preferenceView = FindObjectOfType<PreferenceView>();
				// 表示中だったら
				if ( null != preferenceView ) {
					Destroy( preferenceView.gameObject );
				} else {
					Instantiate( _preferencePrefab );
				}
			});

			// The toggle is set before its listener is added, so assigning this starting value
			// does not save anything.
			_visibleFeatureToggle.isOn = App.instance.option.agentOptions.visibleFeature;
			_visibleFeatureToggle.onValueChanged.AddListener( ( b ) => {
				App.instance.option.agentOptions.visibleFeature = b;

				var store = new OptionsStore();
				store.Save( App.instance.option );
			});

			_numTalkRequestsField.text = "" + App.instance.user.analytics.numTalkRequests;
			_numTalkRequestsButton.onClick.AddListener(()=>
			{
				var numStr = _numTalkRequestsField.text;
				// Non-numeric text makes Int32.Parse throw, so nothing is stored and no dialog is
				// shown.
				var num = Int32.Parse( numStr ) - 1;

				var model = App.instance.user.analytics;
				model.numTalkRequests = num;
				model.IncrementTalkRequests();

				var store = new UserStore();
				store.Save( App.instance.user );

				fentedor.Dialog.AlertDialog.Builder().Title( "変更しました" ).Build();
			});

			_talkIntervalInputField.text = "" + App.instance.option.agentOptions.talkIntervalSeconds;
			_talkIntervalButton.onClick.AddListener(()=>
			{
				// The field must hold an integer; otherwise Parse throws before the assignment and
				// the save.
				App.instance.option.agentOptions.talkIntervalSeconds = Int32.Parse( _talkIntervalInputField.text );
				var store = new OptionsStore();
				store.Save( App.instance.option );

				fentedor.Dialog.AlertDialog.Builder().Title( "変更しました" ).Build();
			});

			_deleteAssetBundleButton.onClick.AddListener(()=>
			{
				// Unlike the delete-all button, PlayerPrefs are left intact here.
				Caching.ClearCache();
				var store = new DownloadStore();
				store.Save( 0 );

				fentedor.Dialog.AlertDialog.Builder().Title( "Delete Download Contents" ).Build();
			});

			this._InitCharacterDropdown();
			this._InitApiAccessTypeDropdown();
        }

		/// <summary>
		/// Lists every agent master id as an option in FindAll order and selects the one equal to
		/// the user's mainAgentId, or index 0 when none matches, for example after the main agent
		/// id was deleted. Picking an option saves that master's id as mainAgentId.
		/// </summary>
		protected void _InitCharacterDropdown()
		{
			var user = App.instance.user;
			var selectIndex = 0;

			var characterMasters = AgentMasterRepository.instance.FindAll();
			var optionData = new List<Dropdown.OptionData>();

			for ( int i = 0, l = characterMasters.Length; i < l; i++ )
			{
				var characterMaster = characterMasters[ i ];
				optionData.Add( new Dropdown.OptionData( characterMaster.id ) );
				if ( characterMaster.id == user.mainAgentId ) {
					selectIndex = i;
				}
			}

			_characterDropdown.ClearOptions();
			_characterDropdown.AddOptions( optionData );
			// Assigned before the listener exists, so the preselection does not trigger a save.
			_characterDropdown.value = selectIndex;

			_characterDropdown.onValueChanged.AddListener( ( index )=>
			{
				// The option index maps straight back into characterMasters because both lists
				// share the same order.
				var characterMaster = characterMasters[ index ];

				Debug.Log( characterMaster.id + " : " + characterMaster.name );

				user.mainAgentId = characterMaster.id;

				var store = new UserStore();
				store.Save( user );
			});
		}

		/// <summary>
		/// Builds one option per ApiAccessType value in the order Enum.GetValues returns them,
		/// sorted by underlying value, and preselects the value currently held in ApiSettings.data.
		/// </summary>
		protected void _InitApiAccessTypeDropdown()
		{
			var data = ApiSettings.data;
			var selectIndex = 0;

			var optionData = new List<Dropdown.OptionData>();

			var enumValues = System.Enum.GetValues( typeof( ApiSettings.ApiAccessType ) ).Cast<ApiSettings.ApiAccessType>().ToList();
			for ( int i = 0, l = enumValues.Count; i < l; i++ )
			{
				var apiAccessType = enumValues[ i ];
				optionData.Add( new Dropdown.OptionData( apiAccessType.ToString() ) );
				if ( ApiSettings.data.apiAccessType == apiAccessType ) {
					selectIndex = i;
				}
			}

			var dropdown = _apiAccessTypeDropDown;
			dropdown.ClearOptions();
			dropdown.AddOptions( optionData );
			dropdown.value = selectIndex;

			dropdown.onValueChanged.AddListener( ( index )=>
			{
				// Switching the access type also sets the user's login to null; nothing is written
				// to a store here.
				ApiSettings.type = enumValues[ index ];

				App.instance.user.login = null;
			});
		}
	}
}
