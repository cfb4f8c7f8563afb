/*
 * Reads the car data config from the "DataConfig" category into CarInfo records keyed by car id,
 * and keeps the ids in CarIdList in the order the JSON fields are visited. Lookups by an unknown
 * id give false or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldaNo
{
    public class CarInfoConfigHandler : UIConfigBaseHandler
    {
        public List<string> CarIdList = new List<string>();
        private Dictionary<string, CarInfo> infoData = new Dictionary<string, CarInfo>();

        public CarInfoConfigHandler(UIConfigType type, bool byLanguage) : base(type, byLanguage, "DataConfig")
        {
        }

        public bool Check(string id)
        {
            return infoData.ContainsKey(id);
        }

        public CarInfo GetInfo(string id)
        {
            CarInfo info = null;
            infoData.TryGetValue(id, out info);
            return info;
        }

        protected override void ClearData()
        {
            CarIdList.Clear();
            infoData.Clear();
        }

        protected override void Init(JSON json)
        {
            foreach (KeyValuePair<string, object> i in json.fields)
            {
                var j = json.ToJSON(i.Key);
                this.decodeEachElement(i.Key, j);
                // The id is appended only after its record decoded, so CarIdList holds the same
                // ids as infoData.
                CarIdList.Add(i.Key);
            }
        }

        /// <summary>
        /// Style and DriveMode must be enum member names; System.Enum.Parse throws
        /// ArgumentException on any other text, which stops decoding of the remaining fields.
        /// </summary>
        private void decodeEachElement(string key, JSON json)
        {
            CarInfo tmpInfo = new CarInfo();
            tmpInfo.Id = key;
            tmpInfo.Style = (CarInfo.StyleType)System.Enum.Parse(typeof(CarInfo.StyleType), json.ToString("Style"));
            tmpInfo.GearNum = json.ToInt("GearNum");
            tmpInfo.DriveMode = (CarInfo.DriveType)System.Enum.Parse(typeof(CarInfo.DriveType), json.ToString("DriveMode"));
            this.infoData.Add(key, tmpInfo);
        }
    }
}
