/*
 * Makes a click on the window's own Button destroy the window's parent object one frame later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

namespace Main
{
	public class UIWindow : MonoBehaviour
	{
    	public UIWindow() { }

		private void Awake()
		{
			Button button = gameObject.GetComponent<Button>();
			button.onClick.AddListener(() => {
				Observable.NextFrame().Subscribe(_ => {
					Destroy(transform.parent.gameObject);
				});
			});
		}
    }
}
