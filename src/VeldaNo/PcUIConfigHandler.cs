/*
 * Icon, resource and name lookup for player clothing: Check first maps the id through the avatar's
 * GetClothingIdName before looking in iconData, while the other getters use the id as given.
 */
using UnityEngine;

namespace VeldaNo
{
    public class PcUIConfigHandler : BaseUIConfigHandler
    {
        public PcUIConfigHandler(UIConfigType type, bool byLanguage, string iconAbCategory = "", string resAbCategory = "") : base(type, byLanguage)
        {
            _iconAbCategory = iconAbCategory;
            _resAbCategory = resAbCategory;
        }

        public override bool Check(string id)
        {
            return iconData.ContainsKey(ValriZo.ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id));
        }
    }
}
