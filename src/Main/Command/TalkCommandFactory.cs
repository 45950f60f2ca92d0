/*
 * Maps a command code to the command object that performs it, returning null when there is nothing
 * to run. Talks can produce any of the six known commands, whereas talk log entries only produce
 * the tune command.
 */
using UnityEngine;

namespace Main.Command
{
	public class TalkCommandFactory
	{
		public TalkCommandFactory ()
		{
		}

		public static ITalkCommand CreateFrom (TalkModel talk)
		{
			// 口上にコマンドが含まれていない場合は実行しない
			// commandCode が 0 の場合はコマンドが含まれていないケース
			if (null == talk || (int)TalkLogModel.CommandCodeType.NONE == talk.data.commandCode) {
				return null;
			}

			TalkLogModel.CommandCodeType type = (TalkLogModel.CommandCodeType)talk.data.commandCode;
			// An int with no enum member still casts, so an unknown code such as 999 lands in
			// default and yields null after a warning.
			switch (type) {
			case TalkLogModel.CommandCodeType.SLEEP:
				return new SleepCommand ();
			case TalkLogModel.CommandCodeType.REMINDER_UPDATED:
				return new ReminderUpdatedCommand ();
			case TalkLogModel.CommandCodeType.REPRO_EVENT_TRACKING:
				return new ReproTalkEventTrackingCommand ();
			case TalkLogModel.CommandCodeType.SPECIAL_COUPON:
				return new SpCouponCommand ();
			case TalkLogModel.CommandCodeType.TUNE_INFO:
				return new TuneCommand ();
			case TalkLogModel.CommandCodeType.QUIZ_ONGOING:
				return new QuizCommand ();
			default:
				Debug.LogWarning ("* invalid command : " + type);
				return null;
			}
		}

		/// <summary>
		/// Used for talk log entries: any code other than TUNE_INFO is treated as invalid here.
		/// </summary>
		public static ITalkCommand CreateFrom (TalkLogModel talkLog)
		{
			if (null == talkLog || (int)TalkLogModel.CommandCodeType.NONE == talkLog.commandCode) {
				return null;
			}

			TalkLogModel.CommandCodeType type = (TalkLogModel.CommandCodeType)talkLog.commandCode;
			switch (type) {
			case TalkLogModel.CommandCodeType.TUNE_INFO:
				return new TuneCommand ();
			default:
				Debug.LogWarning("* invalid command : " + type);
				return null;
			}
		}
	}
}
