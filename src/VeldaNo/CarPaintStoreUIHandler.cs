/*
 * Store page for paint items. Choosing an item applies it to the car through AppCarMgr.SetPart and
 * shows its name from CarPaintConfig. Opening the page starts AppCarMgr's ShowRoomAndSetCamera
 * coroutine for paint, and hiding clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarPaintStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Paint;
        }

        protected override void changePreviewItem(string itemId)
        {
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Paint, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.CarPaintConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            // StartCoroutine runs the coroutine on this component, so it stops if this object is
            // disabled or destroyed.
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Paint));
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
