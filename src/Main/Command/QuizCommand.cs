/*
 * Sets the shared quiz cover flag, then asks the talk controller to show the quiz cover.
 */
using UnityEngine;

namespace Main.Command
{
	public class QuizCommand : ITalkCommand
	{
		public QuizCommand ()
		{
		}

		public void Execute (Bundle bundle)
		{
			Debug.Log ("* QuizCommand");

			QuizCoverModel.instance.active = true;
			bundle.actorTalkController.QuizCoverActive ();
		}
	}
}
