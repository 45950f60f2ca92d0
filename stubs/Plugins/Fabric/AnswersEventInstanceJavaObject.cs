// Stand-in for the Fabric Answers SDK: an Answers event as the Java object that the shared instance logs.
using UnityEngine;

namespace Fabric.Answers.Internal
{
    public class AnswersEventInstanceJavaObject
    {
        public AndroidJavaObject javaObject;

        public AnswersEventInstanceJavaObject(string eventClassName)
        {
            javaObject = new AndroidJavaObject("com.crashlytics.android.answers." + eventClassName);
        }
    }
}
