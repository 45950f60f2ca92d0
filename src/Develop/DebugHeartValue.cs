/*
 * Shows an integer value as text in a serialized UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Develop
{
	public class DebugHeartValue : MonoBehaviour
	{
		[SerializeField]
		protected Text		_txtHeartValue;

		public void heartValueUpdate( int value )
		{
			this._txtHeartValue.text = value.ToString();
		}
	}
}
