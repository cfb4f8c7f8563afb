/*
 * Holds three tables keyed by the same id: icon key, resource key and display name, read from a
 * JSON config whose top-level fields are objects with Icon, Res and Name. Typed getters turn the
 * stored keys into png assets through AssetLoader, using the icon or resource category given at
 * construction, while string getters return the raw keys. Loading runs through the base Init,
 * which clears the tables and then decodes each field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class BaseUIConfigHandler : UIConfigBaseHandler
    {
        protected string _iconAbCategory;
        protected string _resAbCategory;

        protected Dictionary<string, string> iconData = new Dictionary<string, string>();
        protected Dictionary<string, string> resourceData = new Dictionary<string, string>();
        protected Dictionary<string, string> nameData = new Dictionary<string, string>();

        public BaseUIConfigHandler(UIConfigType type, bool byLanguage, string iconAbCategory = "", string resAbCategory = "") : base(type, byLanguage)
        {
            _iconAbCategory = iconAbCategory;
            _resAbCategory = resAbCategory;
        }

        /// <summary>
        /// Only iconData is consulted; decodeEachElement adds every id to all three tables
        /// together.
        /// </summary>
        public virtual bool Check(string id)
        {
            return iconData.ContainsKey(id);
        }

        public T GetIcon<T>(string id) where T : UnityEngine.Object
        {
            string iconPathKey = null;
            if (iconData.TryGetValue(id, out iconPathKey))
            {
                return AssetLoader.Load<T>(_iconAbCategory, iconPathKey, "." + ResType.png);
            }

            return null;
        }

        public T GetIcon<T>(string id, string languageKey) where T : UnityEngine.Object
        {
            string iconPathKey = null;
            if (iconData.TryGetValue(id, out iconPathKey))
            {
                // The variant asset name is the stored key plus "_" and languageKey, e.g. key
                // "btn_ok" with "en" loads "btn_ok_en".
                return AssetLoader.Load<T>(_iconAbCategory, iconPathKey + "_" + languageKey, "." + ResType.png);
            }

            return null;
        }

        public string GetIcon(string id)
        {
            string iconPathKey = null;
            if (!iconData.TryGetValue(id, out iconPathKey))
            {
                iconPathKey = string.Empty;
            }

            return iconPathKey;
        }

        public T GetResource<T>(string id, string idExten = "") where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            T res = null;
            string resKey = null;
            if (resourceData.TryGetValue(id, out resKey))
            {
                // A null idExten also passes this test, but concatenating null leaves resKey
                // unchanged.
                if (idExten != string.Empty)
                {
                    resKey = resKey + idExten;
                }

                res = AssetLoader.Load<T>(_resAbCategory, resKey, "." + ResType.png);
                // A missing resource asset falls back to the icon asset for the same id; an id
                // absent from resourceData returns null without trying that fallback.
                if (res == null)
                {
                    res = GetIcon<T>(id);
                }
            }

            return res;
        }

        public string GetResource(string id)
        {
            string resKey = string.Empty;
            if (resourceData.TryGetValue(id, out resKey))
            {
                // Falls back to the icon key only when the stored Res value itself is null; an
                // unknown id returns an empty string.
                if (resKey == null)
                {
                    resKey = GetIcon(id);
                }
            }
            else
            {
                resKey = string.Empty;
            }

            return resKey;
        }

        public string GetName(string id)
        {
            string nameKey = null;
            if (!nameData.TryGetValue(id, out nameKey))
            {
                nameKey = string.Empty;
            }

            return nameKey;
        }

        protected override void ClearData()
        {
            iconData.Clear();
            resourceData.Clear();
            nameData.Clear();
        }

        protected override void Init(JSON json)
        {
            foreach (KeyValuePair<string, object> i in json.fields)
            {
                var j = json.ToJSON(i.Key);
                decodeEachElement(i.Key, j);
            }
        }

        /// <summary>
        /// The three Add calls throw on a repeated key, so ids must be unique within the file.
        /// </summary>
        protected virtual void decodeEachElement(string key, JSON json)
        {
            this.iconData.Add(key, json.ToString("Icon"));
            this.resourceData.Add(key, json.ToString("Res"));
            this.nameData.Add(key, json.ToString("Name"));
        }
    }
}
