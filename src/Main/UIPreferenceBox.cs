/*
 * Builds the settings screen: a header whose back button raises InvokeClose, and list rows made
 * from a shared prefab. A tapped sound row opens a sound box, and a tapped web row opens a web box
 * with the row's URL. Both boxes are created beside this box, under its parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using mg.Event;

namespace Main
{
	public class UIPreferenceBox : MonoBehaviour
	{
		public event mg.Event.EventHandler InvokeClose = () => {};

		[SerializeField] protected Transform _content;
		[SerializeField] protected UIHeader _headerPrefab;
		[SerializeField] protected GameObject _itemPrefab;
		[SerializeField] protected GameObject _soundBoxPrefab;
		[SerializeField] protected GameObject _webBoxPrefab;


		public void AddItem(PreferenceSoundItemModel model)
		{
			UIPreferenceListItem item = _CreateItem(model, _content);
			item.InvokeItem += () => {
				// enabled works as a lock. While a box is open, taps on any row are ignored until
				// that box's InvokeClose re-enables this component and destroys the box.
				if (!enabled) {
					return;
				}
				enabled = false;

				Debug.Log("* Sound");

				UIPreferenceSoundBox soundBox = Instantiate(_soundBoxPrefab, transform.parent).GetComponent<UIPreferenceSoundBox>();
				soundBox.InvokeClose += () => {
					enabled = true;
					Destroy(soundBox.gameObject);
				};
			};
		}

		public void AddItem(PreferenceWebItemModel model)
		{
			UIPreferenceListItem item = _CreateItem(model, _content);
				item.InvokeItem += () => {
				if (!enabled) {
					return;
				}
				enabled = false;

				Debug.Log("* Web");

				UIWebBox webBox = Instantiate(_webBoxPrefab, transform.parent).GetComponent<UIWebBox>();
				webBox.url = model.url;
				webBox.InvokeClose += () => {
					enabled = true;
					Destroy(webBox.gameObject);
				};
			};
		}

		void Start()
		{
			Instantiate(_headerPrefab, transform)
				.LeftButton("戻る", arrow: true, onClick: () => {
					InvokeClose();
				})
				.Title("設定");
		}

		protected UIPreferenceListItem _CreateItem(PreferenceItemModel model, Transform parent)
		{
			// UpdateData picks the row's icon from the model title.
			UIPreferenceListItem item = Instantiate(_itemPrefab, parent).GetComponent<UIPreferenceListItem>();
			item.UpdateData(model);
			return item;
		}
	}
}
