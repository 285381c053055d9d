// Stand-in for UnityEngine.Time (headless engine stand-in): a simulated clock stepped by the host in fixed frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeSinceLevelLoad => time - Engine.levelLoadTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
