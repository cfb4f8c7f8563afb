/*
 * Store window for headlight items that fills in the hooks of IBaseItemStoreUIHandler. Each
 * preview puts the chosen headlight on the car through AppCarMgr and shows its name from
 * HeadLightConfig, and hiding the window blanks that name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarHeadLightStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField] private Text ViewName;
        protected override void init()
        {
            this.itemType = ItemType.HeadLight;
        }

        protected override void changePreviewItem(string itemId)
        {
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.HeadLight, itemId);
            // The name is looked up in the config that configHandler returns, so the preview and
            // its label use the same headlight data.
            ViewName.text = configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.HeadLightConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.HeadLight));
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
        }

        protected override void onHideWindow()
        {
            ViewName.text = string.Empty;
        }
    }
}
