/*
 * Store window for licence plate items that fills in the hooks of IBaseItemStoreUIHandler. Each
 * preview puts the chosen plate on the car through AppCarMgr and shows its name from
 * LicensePlateConfig, and hiding the window blanks that name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
namespace VeldaNo
{
    public class CarLicensePlateStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField] private Text ViewName;
        protected override void init()
        {
            this.itemType = ItemType.LicensePlate;
        }

        protected override void changePreviewItem(string itemId)
        {
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.LicensePlate, itemId);
            ViewName.text = configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.LicensePlateConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            // Started as a coroutine on this component, so the showroom and camera setup for
            // licence plates may finish over later frames.
            StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.LicensePlate));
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
