/*
 * Cover shown during quizzes that receives pointer clicks and ignores them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Main {

public class UITalkQuizCover : MonoBehaviour, IPointerClickHandler
{
	//. Method
	public void setObjectActive(bool state)
	{
		gameObject.SetActive(state);
	}

	public void OnPointerClick(PointerEventData ped)
	{
	}
}

}
