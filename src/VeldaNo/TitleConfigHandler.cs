/*
 * Loads title entries into TitleUIInfo records and mirrors each title's Name into the inherited
 * text table, so GetText(id) returns the name with special words replaced at read time.
 */
using System.Collections.Generic;
using UnityEngine;
namespace VeldaNo
{
    public class TitleConfigHandler : BaseTextConfigHandler
    {
        protected Dictionary<string, TitleUIInfo> data = new Dictionary<string, TitleUIInfo>();

        public TitleConfigHandler(UIConfigType type, bool byLanguage) : base(type, byLanguage)
        {
        }

        public TitleUIInfo GetUIInfo(string id)
        {
            TitleUIInfo info = null;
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
            TitleUIInfo tmpInfo = new TitleUIInfo();
            tmpInfo.Id = element.Key;
            // Type is stored as an integer and cast straight to TitleType without a range check.
            tmpInfo.Type = (TitleType)j.ToInt("Type");
            tmpInfo.Name = j.ToString("Name");
            tmpInfo.GetWay = j.ToString("GetWay");

            // 替换某些字串成全局变数
            tmpInfo.GetWay = ValriZo.ISingletonMonoDynamic<GameManager>.Inst.ChangeSpecialWord(tmpInfo.GetWay);

            string targettimes = j.ToString("TargetTimes");

            // TargetTimes is read only when the field is non-empty; otherwise it keeps
            // TitleUIInfo's default.
            if (!string.IsNullOrEmpty(targettimes))
            {
                tmpInfo.TargetTimes = j.ToInt("TargetTimes");
            }
            data.Add(element.Key, tmpInfo);

            textData.Add(element.Key, tmpInfo.Name);
        }
    }
}
