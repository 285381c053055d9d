// Stand-in for UnityEngine.Application (headless engine stand-in): the game runs as the Android player (the host
// may set another platform at boot; Engine.Reset puts Android back).
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public static class Application
    {
        static string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>The save folder; the host sets it (a test uses its own temporary folder).</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataFolder); return dataFolder; }
            set { dataFolder = value; }
        }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
    }
}
