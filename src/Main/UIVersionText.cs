/*
 * Sets a text label to "ver " followed by the app version on Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main {
	public class UIVersionText : MonoBehaviour {
		#region inspector
		[SerializeField]
		protected Text _versionText;
		#endregion
	
		void Start() {
			_versionText.text = "ver " + App.instance.version;
		}
	}
}
