/*
 * Reads an event name and id from the talk's command JSON and sends them to analytics; when
 * parsing yields null, nothing is tracked.
 */
using UnityEngine;

namespace Main.Command
{
	public class ReproTalkEventTrackingCommand : ITalkCommand
	{
		public ReproTalkEventTrackingCommand ()
		{
		}

		public void Execute (Bundle bundle)
		{
			var commandData =  bundle.talk.data.commandData;
			var data = JsonUtility.FromJson<ReproTalkEventTrackingCommand.CommandData> (commandData);
			if (null == data) {
				return;
			}

			Analytics.instance.TrackTalk (data.eventName, data.eventId);
		}

		public class CommandData
		{
			public int eventId = 0;
			public string eventName = string.Empty;
		}
	}
}
