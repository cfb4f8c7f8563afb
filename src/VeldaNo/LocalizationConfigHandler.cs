/*
 * Holds strings for several languages under numeric ids from one JSON text asset, and serves those
 * of the active language. Init parses every id into a per-language table in data; SwitchLanguage
 * then copies the chosen language's column into curLangData, which GetText reads. Init has to run
 * before SwitchLanguage, because switching to the language already set does nothing and would
 * leave curLangData empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class LocalizationConfigHandler
    {
        private string abCategory;
        private string configFileName;
        private string[] totalLangId;

        protected Dictionary<int, Dictionary<string, string>> data = new Dictionary<int, Dictionary<string, string>>();
        protected Dictionary<int, string> curLangData = new Dictionary<int, string>();

        private string curLangId = string.Empty;

        public LocalizationConfigHandler(string configFileName, string abCategory, params string[] totalLangId)
        {
            this.abCategory = abCategory;
            this.configFileName = configFileName;
            this.totalLangId = totalLangId;
        }

        public void SwitchLanguage(string langId)
        {
            if (this.curLangId != langId)
            {
                this.curLangId = langId;
                this.curLangData.Clear();

                foreach (KeyValuePair<int, Dictionary<string, string>> i in this.data)
                {
                    // Indexing throws KeyNotFoundException when langId is not one of the ids given
                    // to the constructor.
                    this.curLangData.Add(i.Key, i.Value[this.curLangId]);
                }
            }
        }

        public bool Check(int id)
        {
            if (string.IsNullOrEmpty(this.curLangId))
            {
                Debug.Log("尚未設置語系");
                return false;
            }

            if (this.data.ContainsKey(id))
            {
                return true;
            }

            return false;
        }

        public string GetText(int id)
        {
            string result = string.Empty;
            if (this.curLangData.ContainsKey(id))
            {
                result = this.curLangData[id];
            }

            // The warning fires only when nothing was found and no language is set; a missing id
            // under a set language returns an empty string silently.
            if (string.IsNullOrEmpty(result) && string.IsNullOrEmpty(this.curLangId))
            {
                Debug.Log("尚未設置語系");
                return string.Empty;
            }

            return result;
        }

        public void Init()
        {
            TextAsset asset = AssetLoader.Load<TextAsset>(this.abCategory, this.configFileName, "." + ResType.txt);
            JSON json = new JSON();
            Debug.Log(asset.text);
            json.serialized = asset.text;
            // data is never cleared, so a second Init call makes Add throw on the first repeated
            // id.
            foreach (KeyValuePair<string, object> i in json.fields)
            {
                this.decodeEachElement(i, json);
            }
        }

        protected virtual void decodeEachElement(KeyValuePair<string, object> element, JSON json)
        {
            // Example: with language ids "en" and "zh", field "101": {"en": "...", "zh": "..."}
            // becomes data[101] holding both strings.
            Dictionary<string, string> subDict = new Dictionary<string, string>();
            for (int i = 0; i < this.totalLangId.Length; i++)
            {
                JSON jLabel = json.ToJSON(element.Key);
                subDict.Add(this.totalLangId[i], jLabel.ToString(this.totalLangId[i]));
            }

            // int.Parse throws FormatException if a top-level key is not a number.
            this.data.Add(int.Parse(element.Key), subDict);
        }
    }
}
