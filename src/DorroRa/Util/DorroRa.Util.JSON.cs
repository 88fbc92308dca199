/*
 * Reading JSON goes through MiniJSON.Json.Deserialize, while overwriting an existing object and
 * writing JSON go through Unity's JsonUtility.
 */
using System;
using UnityEngine;

namespace DorroRa.Util
{
    public static class JSON
    {
        /// <summary>
        /// The type argument is never read, so the result is whatever Deserialize returns.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            return MiniJSON.Json.Deserialize(json);
        }

        /// <summary>
        /// The Deserialize result is cast straight to T, so an InvalidCastException is thrown if T
        /// does not match its runtime type.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return (T)MiniJSON.Json.Deserialize(json);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonUtility.FromJsonOverwrite(json, objectToOverwrite);
        }

        public static string ToJson(object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonUtility.ToJson(obj, prettyPrint);
        }
    }
}
