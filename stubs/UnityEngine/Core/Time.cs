// Stand-in for the Unity engine: Time, simulated: every frame advances it by deltaTime (Engine.Frame).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return time; } }
        public static float unscaledDeltaTime { get { return deltaTime; } }
        /// <summary>
        /// Simulated frame time here, not the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static float fixedTime { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Reset() { time = deltaTime = 0f; frameCount = 0; }
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }
    }
}
