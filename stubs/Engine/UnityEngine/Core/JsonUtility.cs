// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's serializer field rules (public fields and
// [SerializeField] ones, nested [Serializable] classes, arrays and Lists) on top of Newtonsoft.Json.
// An asset reference may be written as a Resources path string.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		sealed class UnityFieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				foreach (FieldInfo f in EngineClone.SerializedFields(objectType))
				{
					Type d = f.DeclaringType;
					if (d != typeof(Object) && d != typeof(Component) && d != typeof(Behaviour) && d != typeof(MonoBehaviour) && d != typeof(ScriptableObject))
						members.Add(f);
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				p.PropertyName = member.Name;
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				JsonContract c = base.CreateContract(objectType);
				if (typeof(Object).IsAssignableFrom(objectType) && !(c is JsonObjectContract && s_Root == objectType))
					c.Converter = s_AssetConverter;
				return c;
			}
		}

		// A reference to an engine object: a Resources path string when read, null when written.
		sealed class AssetConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.String)
					return Resources.Load((string)reader.Value, objectType);
				serializer.Deserialize(reader);
				return null;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				// Unity writes a reference to an engine object as its instance ID, so this stub's
				// null loses the reference on a round trip.
				writer.WriteNull();
			}
		}

		[ThreadStatic] static Type s_Root;
		static readonly AssetConverter s_AssetConverter = new AssetConverter();
		static readonly Dictionary<Type, JsonSerializerSettings> s_Settings = new Dictionary<Type, JsonSerializerSettings>();

		// One resolver per root type: the root engine object is filled field by field, nested ones are references.
		static JsonSerializerSettings SettingsFor(Type root)
		{
			lock (s_Settings)
			{
				JsonSerializerSettings s;
				if (!s_Settings.TryGetValue(root, out s))
				{
					s_Root = root;
					UnityFieldResolver r = new UnityFieldResolver();
					r.ResolveContract(root);
					s = new JsonSerializerSettings
					{
						ContractResolver = r,
						ObjectCreationHandling = ObjectCreationHandling.Replace,
						MissingMemberHandling = MissingMemberHandling.Ignore,
						ReferenceLoopHandling = ReferenceLoopHandling.Ignore
					};
					s_Settings[root] = s;
					s_Root = null;
				}
				return s;
			}
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, SettingsFor(obj.GetType()));
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object o = EngineClone.CreateInstance(type);
			FromJsonOverwrite(json, o);
			return o;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json))
				return;
			try
			{
				JsonConvert.PopulateObject(json, objectToOverwrite, SettingsFor(objectToOverwrite.GetType()));
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}
}
