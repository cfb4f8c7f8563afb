/*
 * Store page for tail lights. Choosing an item applies it through AppCarMgr.SetPart under
 * ItemType.TailLight and shows its name from TailLightConfig. Opening the page starts
 * ShowRoomAndSetCamera for tail lights as a coroutine on this component, and hiding clears the
 * name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarTailLightUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.TailLight;
        }

        protected override void changePreviewItem(string itemId)
        {
            // The car preview changes immediately on each selection, before anything is bought or
            // saved.
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.TailLight, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.TailLightConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.TailLight));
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
