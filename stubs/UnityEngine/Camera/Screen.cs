// Stand-in for UnityEngine.Screen (headless engine stand-in): a fixed portrait screen whose size in pixels the
// host sets with SetResolution (default 1080x1920), and its dpi.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>Pixels per inch; the host may set it (gesture thresholds in inches convert through it).</summary>
        public static float dpi { get; set; } = 420f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
