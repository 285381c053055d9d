// Stand-in for the Google Sheets For Unity plug-in (CloudConnectorCore, GSFUJsonHelper). There is no network
// here: a table request answers at once with no rows, through processedResponseCallback as the plug-in does,
// and the answer is kept in TheUnpackedResponse.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class CloudConnectorCore
{
    public enum QueryType { getTable }

    public class UnpackedResponse
    {
        public QueryType returnType;
        public List<string> objTypeNames = new List<string>();
        public List<string> jsonData = new List<string>();
    }

    public class CallBackEventProcessed
    {
        readonly List<Action<QueryType, List<string>, List<string>>> listeners = new List<Action<QueryType, List<string>, List<string>>>();
        public void AddListener(Action<QueryType, List<string>, List<string>> call) => listeners.Add(call);
        public void RemoveListener(Action<QueryType, List<string>, List<string>> call) => listeners.Remove(call);
        public void Invoke(QueryType query, List<string> objTypeNames, List<string> jsonData)
        {
            foreach (var l in listeners.ToArray()) l(query, objTypeNames, jsonData);
        }
    }

    public static CallBackEventProcessed processedResponseCallback = new CallBackEventProcessed();
    public static UnpackedResponse TheUnpackedResponse = new UnpackedResponse();

    public static void GetTable(string tableTypeName, bool runtime = true)
    {
        TheUnpackedResponse = new UnpackedResponse
        {
            returnType = QueryType.getTable,
            objTypeNames = new List<string> { tableTypeName },
            jsonData = new List<string> { "[]" },
        };
        processedResponseCallback.Invoke(TheUnpackedResponse.returnType, TheUnpackedResponse.objTypeNames, TheUnpackedResponse.jsonData);
    }
}

public static class GSFUJsonHelper
{
    /// <summary>Reads a JSON array of objects into T[] (public fields by name).</summary>
    public static T[] JsonArray<T>(string json) => JsonConvert.DeserializeObject<T[]>(json) ?? new T[0];
}
