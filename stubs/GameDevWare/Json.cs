// Stand-in for GameDevWare.Serialization.Json (Json Serialization for Unity), handing on to Newtonsoft.Json:
// public fields and properties, compact text, dictionary keys (int ones too) as strings; reading builds fresh
// objects and collections (a constructor's defaults are replaced, not merged into).
using System;
using Newtonsoft.Json;

namespace GameDevWare.Serialization
{
    public static class Json
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string SerializeToString<T>(T objectToSerialize) => JsonConvert.SerializeObject(objectToSerialize, typeof(T), settings);
        public static object Deserialize(Type objectType, string jsonString) => JsonConvert.DeserializeObject(jsonString, objectType, settings);
    }
}
