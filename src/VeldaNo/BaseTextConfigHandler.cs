/*
 * Keeps a flat id-to-string table read from a JSON config and hands out text by id. The base
 * class's Init() calls Init(JSON), which feeds each top-level field to decodeEachElement;
 * subclasses override that step to fill textData their own way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class BaseTextConfigHandler : UIConfigBaseHandler
    {
        protected Dictionary<string, string> textData = new Dictionary<string, string>();

        public BaseTextConfigHandler(UIConfigType type, bool byLanguage) : base(type, byLanguage)
        {
        }

        public bool Check(string id)
        {
            return textData.ContainsKey(id);
        }

        public string GetText(string id)
        {
            string text = null;
            // An unknown id yields an empty string, which still goes through the substitution
            // below.
            if (!textData.TryGetValue(id, out text))
            {
                text = string.Empty;
            }

            // 替换某些字串成全局变数
            text = ValriZo.ISingletonMonoDynamic<GameManager>.Inst.ChangeSpecialWord(text);

            return text;
        }

        protected override void ClearData()
        {
            textData.Clear();
        }

        protected override void Init(JSON json)
        {
            foreach (KeyValuePair<string, object> i in json.fields)
            {
                this.decodeEachElement(i, json);
            }
        }

        protected virtual void decodeEachElement(KeyValuePair<string, object> element, JSON json)
        {
            // Dictionary.Add throws on a repeated key.
            this.textData.Add(element.Key, json.ToString(element.Key));
        }
    }
}
