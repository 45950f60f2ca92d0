/*
 * Wraps the Android Answers singleton through Unity's Java bridge: the constructor fetches the
 * instance once, and Log calls the named Java method with the event's Java object.
 */
using UnityEngine;

namespace Fabric.Answers.Internal
{
	internal class AnswersSharedInstanceJavaObject
	{
		private AndroidJavaObject javaObject;

		public AnswersSharedInstanceJavaObject()
		{
			AndroidJavaClass answersJavaClass = new AndroidJavaClass("com.crashlytics.android.answers.Answers");
			this.javaObject = answersJavaClass.CallStatic<AndroidJavaObject>("getInstance");
		}

		public void Log(string methodName, AnswersEventInstanceJavaObject eventInstance)
		{
			this.javaObject.Call(methodName, new object[]
			{
				eventInstance.javaObject
			});
		}
	}
}
