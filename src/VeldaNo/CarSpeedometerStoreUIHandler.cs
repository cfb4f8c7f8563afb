/*
 * Store page for speedometer skins, previewed on a dashboard instead of the car image. Opening the
 * page closes the car view through AppCarMgr.CloseAndSetBlack, shows DashboardHandler, and hides
 * the car RawImage and its download object. The hook after the item list update then redraws every
 * dashboard skin from DataMgr's EditingCarOutfit. Choosing an item swaps only the speedometer
 * sprite, and hiding removes the dashboard and clears the name.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarSpeedometerStoreUIHandler : IBaseItemStoreUIHandler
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
            this.itemType = ItemType.Speedometer;
        }

        protected override void changePreviewItem(string itemId)
        {
            // The sprite comes from SpeedometerConfig by item id with an empty second key, the
            // same lookup used for the outfit's saved speedometer.
            this.DashboardHandler.SetSpeedometerSkin(ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(itemId, string.Empty));
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.SpeedometerConfig;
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
            // All four skins are taken from the outfit being edited, so the tachometer shown
            // beside a previewed speedometer matches the car's current setup.
            this.DashboardHandler.SetTachometerSkin(ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Tachometer, string.Empty));
            this.DashboardHandler.SetSpeedometerSkin(ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Speedometer, string.Empty));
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
