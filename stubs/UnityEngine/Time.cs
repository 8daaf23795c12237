// Stand-in for Unity's Time: advanced by the host's frames of 1/30 s.
namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 30f;
        public static float realtimeSinceStartup;
        public static int frameCount;
        public static float timeScale = 1f;

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 1f / 30f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
