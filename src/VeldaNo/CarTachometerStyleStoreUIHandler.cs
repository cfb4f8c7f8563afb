/*
 * Store page for tachometer styles, previewed on the dashboard instead of the car. Opening the
 * page blacks out the car view through AppCarMgr, shows DashboardHandler and hides the car image
 * and download object. The following hook reapplies every dashboard skin from DataMgr's
 * EditingCarOutfit. Choosing an item changes the style skin and pointer only, and hiding removes
 * the dashboard and clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarTachometerStyleStoreUIHandler : IBaseItemStoreUIHandler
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
            this.itemType = ItemType.TachometerStyle;
        }

        protected override void changePreviewItem(string itemId)
        {
            // Style ids go to DashboardHandler as strings rather than sprites. Both the skin and
            // the pointer are set so they stay a matching pair.
            this.DashboardHandler.SetTachometerStyleSkin(itemId);
            this.DashboardHandler.SetTachometerStylePointer(itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.TachometerStyleConfig;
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
            // Restores every dashboard part from EditingCarOutfit, so the style being browsed is
            // seen against the outfit's own speedometer and tachometer sprites.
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
