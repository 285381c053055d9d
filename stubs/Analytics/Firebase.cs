// Stand-in for Firebase Analytics (Firebase.Analytics): each call prints one "[analytics] Firebase ..." line.
using AnalyticsStandIn;

namespace Firebase.Analytics
{
    /// <summary>
    /// This stub's Parameter takes only string values, while Firebase's Parameter also has
    /// constructors for long and double values.
    /// </summary>
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public override string ToString() => name + "=" + value;
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => AnalyticsLog.Write("Firebase", "LogEvent", name);
        public static void LogEvent(string name, string parameterName, string parameterValue)
            => AnalyticsLog.Write("Firebase", "LogEvent", name, parameterName + "=" + parameterValue);
        public static void LogEvent(string name, string parameterName, int parameterValue)
            => AnalyticsLog.Write("Firebase", "LogEvent", name, parameterName + "=" + AnalyticsLog.Format(parameterValue));
        public static void LogEvent(string name, params Parameter[] parameters)
            => AnalyticsLog.Write("Firebase", "LogEvent", name, string.Join(" ", (object[])parameters ?? new object[0]));
        public static void SetUserProperty(string name, string property) => AnalyticsLog.Write("Firebase", "SetUserProperty", name + "=" + property);
    }
}
