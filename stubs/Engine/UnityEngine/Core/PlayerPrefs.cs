// Stand-in for UnityEngine.PlayerPrefs (Unity engine): a key/value store kept in
// <Application.persistentDataPath>/PlayerPrefs.json; Save (and quitting) writes it, so values survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Holds all keys in one dictionary that is filled from the JSON file on first use, where Unity
	/// keeps prefs in a platform store; JSON integers load as int, other numbers as float and other
	/// scalars as string.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(FilePath)))
						{
							JValue v = p.Value as JValue;
							if (v == null)
								continue;
							if (v.Type == JTokenType.Integer)
								s_Values[p.Key] = (int)v;
							else if (v.Type == JTokenType.Float)
								s_Values[p.Key] = (float)v;
							else
								s_Values[p.Key] = (string)v;
						}
					}
				}
				return s_Values;
			}
		}

		// Drops the unsaved values; the next access reads the file again.
		internal static void Reload()
		{
			s_Values = null;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void Save()
		{
			if (s_Values == null)
				return;
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
		}
	}
}
