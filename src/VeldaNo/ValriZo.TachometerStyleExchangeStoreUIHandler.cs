/*
 * Store page for exchanging tachometer styles, built on IBaseStoreUIHandler, whose flow calls
 * these overrides to preview a product, show and hide the window, and finish a purchase. The
 * preview is drawn on DashboardHandler rather than on the car, so showing closes the car view and
 * hides the download object, and hiding turns the dashboard off. updateUI waits until the end of
 * the frame, selects the product a pending store shortcut points to or else the first product,
 * then refreshes the list state. The confirm button opens a yes/no popup whose yes branch passes
 * the selected product and the filter's car id to StoreShortcut.SwithchBackFrom.
 */
namespace VeldaNo
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class TachometerStyleExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private DashboardHandler DashboardHandler;
        [SerializeField]
        private Text ViewName;
        /// <summary>
        /// Kept in a field so onHideWindow can remove the same delegate instance that
        /// onshowWindowAddFun added.
        /// </summary>
        private UnityAction onEquipConfirmAction;
        [SerializeField]
        private GameObject CarDownLoadObj;

        private void Start()
        {
            this.onEquipConfirmAction = delegate {
                this.SwitchUI();
            };
        }

        public override void updateUI()
        {
            base.StartCoroutine(this.CR_updateui());
        }

        private IEnumerator CR_updateui()
        {
            yield return new WaitForEndOfFrame();
            if (ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    // A pending shortcut with an item id selects its product by ProductProfile.ID;
                    // without an id the first product is chosen.
                    this.productUIList.SetAssignItem(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID, true);
                }
                else
                {
                    this.productUIList.SetSelectFirst();
                }
                // Cleared so a shortcut is applied only once.
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                this.productUIList.SetSelectFirst();
            }
            this.updateItemListState();
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.TachometerStyleConfig;
        }

        protected override void changePreviewItem(string id)
        {
            this.DashboardHandler.SetTachometerStyleSkin(id);
            this.DashboardHandler.SetTachometerStylePointer(id);
            // The name shown comes from the tachometer style config returned by configHandler.
            this.ViewName.text = this.configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            ValriZo.ISingleton<AppCarMgr>.Inst.CloseAndSetBlack();
            this.DashboardHandler.Show(true);
            this.CarDownLoadObj.SetActive(false);
        }

        protected override void onshowWindowAddFun()
        {
            if (this.equipConfirmBtn)
            {
                this.equipConfirmBtn.onClick.AddListener(this.onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            this.DashboardHandler.Show(false);
            this.ViewName.text = string.Empty;
            if (this.equipConfirmBtn && this.onEquipConfirmAction != null)
            {
                this.equipConfirmBtn.onClick.RemoveListener(this.onEquipConfirmAction);
            }
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
            // Resets the dashboard to the outfit being edited: its speedometer and tachometer
            // sprites and its current tachometer style.
            this.DashboardHandler.SetSpeedometerSkin(ValriZo.ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.Speedometer, string.Empty));
            this.DashboardHandler.SetTachometerSkin(ValriZo.ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.Tachometer, string.Empty));
            this.DashboardHandler.SetTachometerStyleSkin(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
            this.DashboardHandler.SetTachometerStylePointer(ValriZo.ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
        }

        private void SwitchUI()
        {
            string[] param = new string[] { ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "29") };
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo, string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"), param), delegate {
                // Passes the tachometer style type, its exchange type, the selected product, the
                // ItemID of its first item and the car chosen in the filter.
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.TachometerStyle, ItemType.Exchange_TachometerStyle, this.selectingProduct, this.selectingProduct.Items[0].ItemID, base.FilterselectCarUI.RecentSelectingCarId);
            }, null, 0f);
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // After the base purchase handling, marks the tachometer style sale data for refresh.
            ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleTachometerStyle).ShouldRefresh = true;
        }
    }
}
