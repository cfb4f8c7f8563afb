/*
 * Runs the store page for exchanging speedometer skins, previewing them on a dashboard instead of
 * a car. updateUI starts a coroutine that waits for the end of the frame, picks the selected
 * product from the store shortcut or the list's first entry, then refreshes the item list state.
 * The dashboard first loads all gauges from the car outfit being edited, and the chosen product
 * swaps only the speedometer. The equip button confirms with a popup and then switches back
 * through the shortcut with the most recently selected car.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
    public class SpeedometerExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private DashboardHandler DashboardHandler;
        [SerializeField]
        private Text ViewName;

        /// <summary>
        /// Kept so that onHideWindow removes the same delegate instance that onshowWindowAddFun
        /// added.
        /// </summary>
        private UnityAction onEquipConfirmAction;

        [SerializeField]
        private GameObject CarDownLoadObj;

        // Use this for initialization
        private void Start()
        {
            // 佈署 事件
            onEquipConfirmAction = () => SwitchUI();
        }

        public override void updateUI()
        {
            StartCoroutine(CR_updateui());
        }

        private IEnumerator CR_updateui()
        {
            // Waits one frame end so the product list is ready before it is selected.
            yield return new WaitForEndOfFrame();
            // 更新列表
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    // A shortcut with an item id selects by ProductProfile.ID; otherwise the first
                    // product is selected.
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                // Reset so only the first refresh after a switch follows the shortcut.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }
            // Runs after the selection so the list state reflects the chosen product.
            updateItemListState();
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.SpeedometerConfig;
        }

        protected override void changePreviewItem(string id)
        {
            // Only the speedometer skin changes; the tachometer keeps the outfit value set when
            // the window opened.
            DashboardHandler.SetSpeedometerSkin(ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(id));
            ViewName.text = this.configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {

            //2019 1122 修儀表板時車子會轉動
            ISingleton<AppCarMgr>.Inst.CloseAndSetBlack();
            DashboardHandler.Show(true);
            // Hides the car download object while the dashboard replaces the car view.
            CarDownLoadObj.SetActive(false);
        }

        protected override void onshowWindowAddFun()
        {
            // 佈署 事件
            if (equipConfirmBtn)
            {
                // Added on each show and removed on each hide, so a click fires SwitchUI once.
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            DashboardHandler.Show(false);
            
            // 移除 事件
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
            // Loads every gauge from the outfit being edited, so parts not under preview show what
            // the car has now.
            DashboardHandler.SetSpeedometerSkin(
                ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Speedometer));

            DashboardHandler.SetTachometerSkin(
                ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Tachometer));
            // The tachometer style drives both the style skin and the pointer.
            DashboardHandler.SetTachometerStyleSkin(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
            DashboardHandler.SetTachometerStylePointer(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
        }

        private void SwitchUI()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "28")),
                () =>
                {
                    // On yes, passes both speedometer item types, the selected product, its first
                    // item id and the most recently selected car id.
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Speedometer, ItemType.Exchange_Speedometer,
                    selectingProduct, selectingProduct.Items[0].ItemID, FilterselectCarUI.RecentSelectingCarId);
                }
            );
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Base purchase handling runs first, then the speedometer sale data is flagged for
            // refresh.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSpeedometer).ShouldRefresh = true;
        }
    }

}
