/*
 * Destroys its own heart object when animationFinished is called.
 */
using UnityEngine;
using UnityEngine.UI;



namespace Main
{
public class UIFloatHeart : MonoBehaviour {
	
    public void animationFinished()
    {
    	Destroy(gameObject);
    }
}
}
