// Stand-in for Unity Analytics (UnityEngine.Analytics): each call prints one "[analytics] UnityAnalytics ..." line.
using AnalyticsStandIn;

namespace UnityEngine.Analytics
{
    public enum Gender { Male = 0, Female = 1, Unknown = 2 }
    /// <summary>
    /// Every call here returns Ok; Unity's AnalyticsResult also has failure values.
    /// </summary>
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        const string Sdk = "UnityAnalytics";

        public static AnalyticsResult SetUserId(string userId) { AnalyticsLog.Write(Sdk, "SetUserId", userId); return AnalyticsResult.Ok; }
        public static AnalyticsResult SetUserGender(Gender gender) { AnalyticsLog.Write(Sdk, "SetUserGender", gender); return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName) { AnalyticsLog.Write(Sdk, "CustomEvent", customEventName); return AnalyticsResult.Ok; }
    }
}
