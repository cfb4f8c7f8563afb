using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Lib
{
    /// <summary>
    /// A key/value store kept in one JSON file under Application.persistentDataPath. Changes stay
    /// in memory until Flush writes the whole file.
    /// </summary>
    public class LocalStorage
    {
        private readonly string path;
        private readonly Dictionary<string, string> values;

        public LocalStorage(string fileName)
        {
            path = Path.Combine(Application.persistentDataPath, fileName);
            values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : null;
            if (values == null)
                values = new Dictionary<string, string>();
        }

        /// <summary>
        /// null when the key is not stored.
        /// </summary>
        public string GetString(string key)
        {
            string value;
            values.TryGetValue(key, out value);
            return value;
        }

        public void SetString(string key, string value)
        {
            values[key] = value;
        }

        public void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public void Flush()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(values));
        }
    }
}
