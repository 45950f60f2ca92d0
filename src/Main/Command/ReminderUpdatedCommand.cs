/*
 * Fetches reminders and retries once per second on error. Only the most recently constructed
 * instance retries, and any success clears that mark, which stops every pending retry.
 */
using System;
using UniRx;
using UnityEngine;

namespace Main.Command
{
	public class ReminderUpdatedCommand : ITalkCommand
	{
		protected static ReminderUpdatedCommand _self;

		public ReminderUpdatedCommand ()
		{
			ReminderUpdatedCommand._self = this;
		}

		public void Execute (Bundle bundle)
		{
			new GetReminderUseCase ().Execute ()
			.Subscribe (
				ls => {
					Debug.Log("* ReminderUpdatedCommand");
					ReminderUpdatedCommand._self = null;
				},
				error => {
					Debug.LogError(error);
					// An older instance, or any instance after a success, gives up here.
					if(this == ReminderUpdatedCommand._self) {
						Observable.Timer(TimeSpan.FromSeconds(1))
						.Subscribe(_ => {
							Debug.Log("* Retry @ReminderUpdatedCommand");
							Execute(bundle);
						});
					}
				}
			);
		}
	}
}
