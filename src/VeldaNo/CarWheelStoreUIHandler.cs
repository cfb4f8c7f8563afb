/*
 * Store page for wheels. Choosing an item applies it to the car through AppCarMgr.SetPart under
 * ItemType.Wheel and shows its name from WheelConfig. Opening the page starts ShowRoomAndSetCamera
 * for wheels as a coroutine on this component, and hiding clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarWheelStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Wheel;
        }

        protected override void changePreviewItem(string itemId)
        {
            // The preview is applied directly to the shown car, so each selection replaces the
            // previous wheel.
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Wheel, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.WheelConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Wheel));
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
