using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace SD5
{
    /// <summary>
    /// The game's Newtonsoft.Json wrapper. A null settings argument means Newtonsoft's defaults (no
    /// "$type" is read from server data); Settings keeps derived types so polymorphic configs
    /// round-trip. Text that cannot be read gives default(T) and an error log, not an exception.
    /// </summary>
    public static class Serializer
    {
        public static JsonSerializerSettings Settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static string Serialize(object value, JsonSerializerSettings settings = null, Formatting formatting = Formatting.None)
        {
            return JsonConvert.SerializeObject(value, formatting, settings);
        }

        /// <summary>
        /// Like Serialize, but writes every public field and property, also those marked to be
        /// ignored.
        /// </summary>
        public static string SerializeAllPublic(object value, JsonSerializerSettings settings = null, Formatting formatting = Formatting.None)
        {
            JsonSerializerSettings allPublic = new JsonSerializerSettings()
            {
                TypeNameHandling = settings == null ? TypeNameHandling.None : settings.TypeNameHandling,
                ContractResolver = new AllPublicResolver()
            };
            return JsonConvert.SerializeObject(value, formatting, allPublic);
        }

        public static T Deserialize<T>(string json, JsonSerializerSettings settings = null)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                Debug.LogError("[Serializer] Deserialize " + typeof(T).Name + " failed: " + e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Reads the text asset "assetName.txt" of a bundle category and deserializes it; default(T)
        /// when it is not found. unloadBundle releases the bundle right after the read.
        /// </summary>
        public static T LoadFromFile<T>(string assetName, string category, JsonSerializerSettings settings = null, bool unloadBundle = true)
        {
            string fullName = assetName + ".txt";
            TextAsset asset = unloadBundle
                ? AssetLoader.Load<TextAsset>(category, fullName)
                : AssetLoader.LoadInstantiatable<TextAsset>(category, fullName)?.Asset;
            return asset == null ? default(T) : Deserialize<T>(asset.text, settings);
        }

        private class AllPublicResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Ignored = false;
                return property;
            }
        }
    }
}
