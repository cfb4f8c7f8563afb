/*
 * Store page for windshields. Its itemType is Windshield, but parts are applied and framed under
 * ItemType.Glass. Choosing an item calls AppCarMgr.SetPart and shows the name from
 * WindShieldConfig. Opening the page starts the matching camera coroutine, and hiding clears the
 * name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarWindShieldStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Windshield;
        }

        protected override void changePreviewItem(string itemId)
        {
            // global:: selects the ItemType declared in the global namespace, whose member here is
            // Glass.
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Glass, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.WindShieldConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Glass));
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
