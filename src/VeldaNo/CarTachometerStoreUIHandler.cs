/*
 * Store page for tachometer skins, using the same dashboard preview as the speedometer page.
 * Opening the page blacks out the car view, shows DashboardHandler and hides the car image and
 * download object. The next hook restores every dashboard skin from EditingCarOutfit. Choosing an
 * item changes only the tachometer sprite, and hiding removes the dashboard and clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarTachometerStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private DashboardHandler DashboardHandler;
        [SerializeField]
        private RawImage CarRawImage;
        [SerializeField]
        private GameObject CarDownLoadObj;
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Tachometer;
        }

        protected override void changePreviewItem(string itemId)
        {
            // The tachometer sprite is looked up in TachometerConfig by item id with an empty
            // second key; the name comes from the same config.
            this.DashboardHandler.SetTachometerSkin(ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(itemId, string.Empty));
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.TachometerConfig;
        }

        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            ISingleton<AppCarMgr>.Inst.CloseAndSetBlack();
            this.DashboardHandler.Show(true);
            this.CarRawImage.enabled = false;
            this.CarDownLoadObj.SetActive(false);
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
            // The speedometer, tachometer, style skin and pointer are all reset from the edited
            // outfit, so an unsaved preview from another dashboard page is not left showing.
            this.DashboardHandler.SetSpeedometerSkin(ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Speedometer, string.Empty));
            this.DashboardHandler.SetTachometerSkin(ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Tachometer, string.Empty));
            this.DashboardHandler.SetTachometerStyleSkin(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
            this.DashboardHandler.SetTachometerStylePointer(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
        }

        protected override void onHideWindow()
        {
            this.DashboardHandler.Show(false);
            this.ViewName.text = string.Empty;
        }
    }
}
