/*
 * Extends the icon, resource and name tables so one config entry answers under several keys: its
 * own id, an optional default-prefixed alias, and one alias per car id. The car ids are read from
 * the manager's CarInfoConfig.CarIdList at decode time, so if that list is still empty no per-car
 * aliases are added.
 */
using UnityEngine;

namespace VeldaNo
{
    public class CommonCarUIConfigHandler : BaseUIConfigHandler
    {
        private string componentName;
        private string defalutName;

        public CommonCarUIConfigHandler(UIConfigType type, bool byLanguage, string resAbCategory, string componentName, string defalutName = "") : base(type, byLanguage, resAbCategory)
        {
            this.componentName = componentName;
            this.defalutName = defalutName;
        }

        protected override void decodeEachElement(string key, JSON json)
        {
            this.iconData.Add(key, json.ToString("Icon"));
            this.resourceData.Add(key, json.ToString("Res"));
            this.nameData.Add(key, json.ToString("Name"));

            if (!string.IsNullOrEmpty(this.defalutName))
            {
                // With defalutName "Std", componentName "Wheel" and key "Rim1" the alias is
                // "Std_Wheel_Rim1".
                var defaultKey = this.defalutName + "_" + this.componentName + "_" + key;
                this.iconData.Add(defaultKey, json.ToString("Icon"));
                this.resourceData.Add(defaultKey, json.ToString("Res"));
                this.nameData.Add(defaultKey, json.ToString("Name"));
            }

            var carIdList = ValriZo.ISingleton<UIConfigMgr>.Inst.CarInfoConfig.CarIdList;
            for (int i = 0; i < carIdList.Count; ++i)
            {
                string specialKey = string.Empty;
                // Without a component name the alias is carId_key, e.g. "C1_Rim1"; with one it is
                // "C1_Wheel_Rim1".
                if (string.IsNullOrEmpty(this.componentName))
                {
                    specialKey = carIdList[i] + "_" + key;
                }
                else
                {
                    specialKey = carIdList[i] + "_" + this.componentName + "_" + key;
                }

                // Every alias carries the same three values, and Add throws if an alias collides
                // with a key already added.
                this.iconData.Add(specialKey, json.ToString("Icon"));
                this.resourceData.Add(specialKey, json.ToString("Res"));
                this.nameData.Add(specialKey, json.ToString("Name"));
            }
        }
    }
}
