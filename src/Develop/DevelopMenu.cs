/*
 * Shows a menu button only in debug builds that opens the canvas prefab as a child of this object.
 * After one second the button's image turns fully transparent and its label is cleared.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UniRx;

namespace Develop
{
	public class DevelopMenu : MonoBehaviour
	{
		[SerializeField]
		protected Button	_menuButton;

		[SerializeField]
		protected GameObject _debugCanvasPrefab = null;

		private void Awake()
		{
			// An inactive object skips Start, so outside debug builds neither the click handler
			// nor the timer is set up.
			gameObject.SetActive( Debug.isDebugBuild );
		}

		private void Start()
		{
			_menuButton.onClick.AddListener( () =>
			{
				this._ShowDebugCanvas();
			});

			Observable.Timer( TimeSpan.FromSeconds( 1 ) ).Subscribe( _ =>
            {
				Image image = _menuButton.GetComponent<Image>();
				image.color = new Color( 0, 0, 0, 0 );
				Text text = _menuButton.GetComponentInChildren<Text>();
				text.text = string.Empty;
            }).AddTo( gameObject );
        }

		protected Canvas _ShowDebugCanvas()
		{
			GameObject instance = Instantiate( _debugCanvasPrefab, transform );
			return instance.GetComponent<Canvas>();
		}
	}
}
