// Stand-in for the AppsFlyer SDK (global AppsFlyer class): each call prints one "[analytics] AppsFlyer ..." line.
using System.Collections.Generic;
using AnalyticsStandIn;

public static class AppsFlyer
{
    const string Sdk = "AppsFlyer";

    public static void setIsDebug(bool shouldEnable) => AnalyticsLog.Write(Sdk, "setIsDebug", shouldEnable);
    public static void setAppID(string appleAppId) => AnalyticsLog.Write(Sdk, "setAppID", appleAppId);
    public static void init(string devKey) => AnalyticsLog.Write(Sdk, "init", devKey);
    public static void setCollectIMEI(bool shouldCollect) => AnalyticsLog.Write(Sdk, "setCollectIMEI", shouldCollect);
    public static void setImeiData(string imeiData) => AnalyticsLog.Write(Sdk, "setImeiData", imeiData);
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) => AnalyticsLog.Write(Sdk, "trackRichEvent", eventName, eventValues);
    /// <summary>
    /// This stub logs only the price and currency and ignores the key, purchase data, signature and
    /// extra parameters, while the AppsFlyer SDK checks the receipt with its servers.
    /// </summary>
    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
        => AnalyticsLog.Write(Sdk, "validateReceipt", price, currency);
}
