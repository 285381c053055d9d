// Shared printer of the analytics SDK stand-ins (Firebase, GameAnalytics, Unity Analytics, AppsFlyer, AppLovin):
// each call prints one line "[analytics] <sdk> <event> <values>" and does nothing else.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AnalyticsStandIn
{
    static class AnalyticsLog
    {
        internal static void Write(string sdk, string call, params object[] values)
            => Console.Out.WriteLine("[analytics] " + sdk + " " + call + string.Concat(values.Select(v => " " + Format(v))));

        internal static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string s: return s;
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable<KeyValuePair<string, string>> pairs: return "{" + string.Join(",", pairs.Select(p => p.Key + "=" + p.Value)) + "}";
                default: return value.ToString();
            }
        }
    }
}
