/*
 * Turns off the controller's interval talk when a talk carries the sleep command.
 */
using UnityEngine;

namespace Main.Command
{
	public class SleepCommand : ITalkCommand
	{
		public SleepCommand ()
		{
		}

		public void Execute (Bundle bundle)
		{
			Debug.Log ("* SleepCommand");

			// インターバルの停止
			bundle.actorTalkController.SetIntervalTalk (false);
		}
	}
}
