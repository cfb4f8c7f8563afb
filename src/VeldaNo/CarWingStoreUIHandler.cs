/*
 * Store page for rear wings. Choosing an item applies it through AppCarMgr.SetPart under
 * ItemType.Wing and shows its name from WingConfig. Opening the page starts ShowRoomAndSetCamera
 * for wings as a coroutine on this component, and hiding clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarWingStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Wing;
        }

        protected override void changePreviewItem(string itemId)
        {
            // The part type passed here and the one passed to ShowRoomAndSetCamera are both Wing,
            // so the camera frames the part being changed.
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Wing, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.WingConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Wing));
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
