// Stand-in for the AppLovin SDK (global AppLovin class): each call prints one "[analytics] AppLovin ..." line.
using System.Collections.Generic;
using AnalyticsStandIn;

public static class AppLovin
{
    public static void TrackEvent(string eventType, IDictionary<string, string> parameters) => AnalyticsLog.Write("AppLovin", "TrackEvent", eventType, parameters);
}
