/*
 * Loads stage entries whose objects carry Scene and Track into BattleSiteUIInfo records, and puts
 * each id into the inherited text table mapped to itself. GetText(id) therefore returns the id
 * after special-word substitution, and Check succeeds for every loaded stage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class StageConfigHandler : BaseTextConfigHandler
    {
        protected Dictionary<string, BattleSiteUIInfo> data = new Dictionary<string, BattleSiteUIInfo>();

        public StageConfigHandler(UIConfigType type, bool byLanguage) : base(type, byLanguage)
        {
        }

        public BattleSiteUIInfo GetUIInfo(string id)
        {
            BattleSiteUIInfo info = null;
            data.TryGetValue(id, out info);
            return info;
        }

        protected override void ClearData()
        {
            base.ClearData();
            data.Clear();
        }

        protected override void decodeEachElement(KeyValuePair<string, object> element, JSON json)
        {
            JSON j = json.ToJSON(element.Key);
            BattleSiteUIInfo tmpInfo = new BattleSiteUIInfo();
            tmpInfo.Id = element.Key;
            tmpInfo.Scene = j.ToString("Scene");
            tmpInfo.Track = j.ToString("Track");
            data.Add(element.Key, tmpInfo);

            textData.Add(element.Key, tmpInfo.Id);
        }
    }
}
