using System;
using Newtonsoft.Json;

namespace Dramevio.Common.Utils
{
    /// <summary>JSON text of objects and back (Newtonsoft); the "Dynamic" forms keep the concrete types of the objects.</summary>
    public static class Json
    {
        private static JsonSerializerSettings Settings(bool respectDefaultValues, TypeNameHandling typeNames)
        {
            return new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                DefaultValueHandling = respectDefaultValues ? DefaultValueHandling.Include : DefaultValueHandling.Ignore,
                TypeNameHandling = typeNames
            };
        }

        public static string SerializeToString(this object obj, bool respectDefaultValues = false)
        {
            return JsonConvert.SerializeObject(obj, Settings(respectDefaultValues, TypeNameHandling.None));
        }

        public static T DeserializeFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static object DeserializeFromString(this string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        public static string SerializeDynamicToString(this object obj, bool respectDefaultValues = false)
        {
            return JsonConvert.SerializeObject(obj, Settings(respectDefaultValues, TypeNameHandling.Auto));
        }

        public static T DeserializeDynamicFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings(true, TypeNameHandling.Auto));
        }
    }
}
