// Stand-in for UnityEngine.Application (headless engine stand-in): the game runs as the Android player (a test may
// set another platform; Engine.Reset puts Android back).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { English = 10, Unknown = 42 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");

        /// <summary>The save folder; the host sets it (a test uses its own temporary folder).</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataFolder); return dataFolder; }
            set { dataFolder = value; }
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static string version => "1.0";
        public static string identifier => "com.game.bubbles";
        public static string productName => "Bubbles";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        /// <summary>Set once Quit is called; the host stops its frame loop.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() { quitRequested = true; Console.Out.WriteLine("[app] quit"); }
        public static void OpenURL(string url) => Console.Out.WriteLine("[app] open " + url);
    }
}
