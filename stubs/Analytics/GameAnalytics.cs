// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): each call prints one "[analytics] GameAnalytics ..." line.
using AnalyticsStandIn;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }
    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        const string Sdk = "GameAnalytics";

        public static void SetCustomDimension01(string customDimension) => AnalyticsLog.Write(Sdk, "SetCustomDimension01", customDimension);
        public static void NewDesignEvent(string eventName) => AnalyticsLog.Write(Sdk, "NewDesignEvent", eventName);
        public static void NewDesignEvent(string eventName, float eventValue) => AnalyticsLog.Write(Sdk, "NewDesignEvent", eventName, eventValue);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
            => AnalyticsLog.Write(Sdk, "NewProgressionEvent", progressionStatus, progression01, progression02);
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
            => AnalyticsLog.Write(Sdk, "NewResourceEvent", flowType, currency, amount, itemType, itemId);
        /// <summary>
        /// Receipt and signature are dropped from the printed line; the SDK sends both with the
        /// event for receipt validation.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
            => AnalyticsLog.Write(Sdk, "NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType);
    }
}
