using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The SDK's JSON object that every server message goes through. A parsed object keeps its
/// values in fields: nested objects as JSON, arrays as List&lt;object&gt;, numbers as long or double,
/// plus string, bool and null. The To* readers convert leniently: a missing key gives "", 0,
/// false, an empty array or (ToJSON) null.
/// </summary>
[JsonConverter(typeof(JSON.Converter))]
public class JSON
{
	public Dictionary<string, object> fields = new Dictionary<string, object>();

	public object this[string key]
	{
		get
		{
			object value;
			// TryGetValue leaves value null for a missing key, and each To* reader treats that
			// null as empty or zero.
			fields.TryGetValue(key, out value);
			return value;
		}
		set { fields[key] = value; }
	}

	/// <summary>
	/// Reading writes the object as compact JSON ("{}" when empty); writing parses a JSON object
	/// text and replaces every field. Text that is not a JSON object throws.
	/// </summary>
	public string serialized
	{
		get { return toToken(this).ToString(Formatting.None); }
		set
		{
			JsonTextReader reader = new JsonTextReader(new StringReader(value));
			reader.DateParseHandling = DateParseHandling.None;
			reader.FloatParseHandling = FloatParseHandling.Double;
			// Assigns a new dictionary, so a reference to the old fields dictionary keeps the old
			// content.
			fields = ((JSON)fromToken(JObject.Load(reader))).fields;
		}
	}

	public bool ContainsKey(string key)
	{
		return fields.ContainsKey(key);
	}

	public int Count()
	{
		return fields.Count;
	}

	public string ToString(string key)
	{
		return toString(this[key]);
	}

	public int ToInt(string key)
	{
		return toInt(this[key]);
	}

	public long ToInt64(string key)
	{
		object value = this[key];
		// Text is parsed as a double and then truncated by the cast: "12.7" gives 12, and "abc"
		// gives 0.
		if (value is string)
			return (long)toDouble(value);
		return value == null ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
	}

	public float ToFloat(string key)
	{
		return (float)toDouble(this[key]);
	}

	public double ToDouble(string key)
	{
		return toDouble(this[key]);
	}

	public bool ToBoolean(string key)
	{
		object value = this[key];
		if (value is bool)
			return (bool)value;
		if (value is string)
			return string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase) || toDouble(value) != 0;
		return toDouble(value) != 0;
	}

	public JSON ToJSON(string key)
	{
		return this[key] as JSON;
	}

	public T[] ToArray<T>(string key)
	{
		List<T> result = new List<T>();
		// A string is IEnumerable of chars, so it is excluded, and a nested JSON is not
		// IEnumerable, so both give an empty array.
		IEnumerable list = this[key] as IEnumerable;
		if (list != null && !(list is string))
		{
			foreach (object item in list)
				result.Add(convert<T>(item));
		}
		return result.ToArray();
	}

	public List<T> ToList<T>(string key)
	{
		return new List<T>(ToArray<T>(key));
	}

	private static T convert<T>(object value)
	{
		if (typeof(T) == typeof(JSON))
			return (T)(object)(value as JSON);
		if (typeof(T) == typeof(string))
			return (T)(object)toString(value);
		if (typeof(T) == typeof(int))
			return (T)(object)toInt(value);
		// Other element types go through ChangeType, for example a stored long to double.
		return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	private static string toString(object value)
	{
		if (value == null)
			return string.Empty;
		if (value is string)
			return (string)value;
		if (value is bool)
			return (bool)value ? "true" : "false";
		// Nested objects and arrays come back as compact JSON text.
		if (value is JSON || (value is IEnumerable))
			return toToken(value).ToString(Formatting.None);
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	private static int toInt(object value)
	{
		// Fractions are rounded half to even: 2.5 gives 2 and 3.5 gives 4.
		if (value is string || value is double || value is float)
			return (int)Math.Round(toDouble(value));
		if (value is bool)
			return (bool)value ? 1 : 0;
		// A long outside the int range makes Convert.ToInt32 throw an OverflowException.
		return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	private static double toDouble(object value)
	{
		double result;
		if (value is string)
			return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
		if (value is bool)
			return (bool)value ? 1 : 0;
		return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
	}

	private static JToken toToken(object value)
	{
		if (value == null)
			return JValue.CreateNull();
		JSON json = value as JSON;
		if (json != null)
		{
			JObject obj = new JObject();
			foreach (KeyValuePair<string, object> pair in json.fields)
				obj[pair.Key] = toToken(pair.Value);
			return obj;
		}
		// Strings stay scalars, and dictionaries fall through to FromObject so they are written as
		// objects, not as arrays of pairs.
		if (value is IEnumerable && !(value is string) && !(value is IDictionary))
		{
			JArray array = new JArray();
			foreach (object item in (IEnumerable)value)
				array.Add(toToken(item));
			return array;
		}
		return JToken.FromObject(value);
	}

	private static object fromToken(JToken token)
	{
		switch (token.Type)
		{
			case JTokenType.Object:
				JSON json = new JSON();
				foreach (JProperty property in ((JObject)token).Properties())
					json.fields[property.Name] = fromToken(property.Value);
				return json;
			case JTokenType.Array:
				List<object> list = new List<object>();
				foreach (JToken item in (JArray)token)
					list.Add(fromToken(item));
				return list;
			default:
				// Integers come back as long and decimals as double, because of the reader
				// settings; a JSON null gives null.
				return ((JValue)token).Value;
		}
	}

	/// <summary>
	/// Lets Newtonsoft (SD5.Serializer, JsonConvert) read and write JSON values as plain objects.
	/// </summary>
	private class Converter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(JSON);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			toToken(value).WriteTo(writer);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The result is null when the token is not an object, for example an array.
			return fromToken(JToken.Load(reader)) as JSON;
		}
	}
}
