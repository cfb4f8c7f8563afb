/*
 * Store page for car patterns. Each chosen item is applied with AppCarMgr.SetPart under
 * ItemType.Decal, even though this page's itemType is Pattern, and its name comes from
 * CarPatternConfig. Opening the page frames the decal view, and hiding clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarPatternStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Pattern;
        }

        protected override void changePreviewItem(string itemId)
        {
            // A null or empty id is replaced by "Design_Empty" before both SetPart and the name
            // lookup, so clearing the selection still applies a part and shows a name.
            if (string.IsNullOrEmpty(itemId))
            {
                itemId = "Design_Empty";
            }
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Decal, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.CarPatternConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Decal));
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
        }

        protected override void onHideWindow()
        {
            this.ViewName.text = string.Empty;
        }
    }
}
