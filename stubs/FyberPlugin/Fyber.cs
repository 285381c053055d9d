// Stand-in for the Fyber ad SDK (FyberPlugin): the ad formats the game names, and the request and show calls an
// ad wrapper needs. There are never any ads: every request prints "[ads] request <format> none" and is answered
// "not available" at once, so nothing is ever shown.
using System;

namespace FyberPlugin
{
    public enum AdFormat { REWARDED_VIDEO, INTERSTITIAL }

    public static class AdRequester
    {
        /// <summary>Asks for an ad of the format; available is called at once with false.</summary>
        public static void Request(AdFormat format, Action<bool> available)
        {
            Console.Out.WriteLine("[ads] request " + format + " none");
            available?.Invoke(false);
        }
    }

    public static class AdPlayer
    {
        /// <summary>Shows a loaded ad of the format; finished says whether it was watched to the end. None is ever loaded.</summary>
        public static void Show(AdFormat format, Action<bool> finished)
        {
            Console.Out.WriteLine("[ads] show " + format + " none");
            finished(false);
        }
    }
}
