/*
 * A level-up window that shows the new level inside its fixed message, together with the bonus
 * text passed to levelUpWindowUpdate. Clicks on it are received but do nothing here.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using mg.Event;
using UniRx;

namespace Main
{
	public class UILevelUpWindow : MonoBehaviour, IPointerClickHandler
	{
		[SerializeField] protected Text _levelMessage;
	    [SerializeField] protected Text _bonusMessage;
		
	    public UILevelUpWindow() { }
	    public void levelUpWindowUpdate(int level, string bonusMsg)
	    {
	        _levelMessage.text = "レベルが " + level + " になりました！";
	        _bonusMessage.text = bonusMsg;
	    }

		public void OnPointerClick(PointerEventData ped)
		{
		}
	}
}
