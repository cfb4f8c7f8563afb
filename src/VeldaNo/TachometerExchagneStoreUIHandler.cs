/*
 * Runs the store page for exchanging tachometer skins, previewing them on a dashboard instead of
 * the car. updateUI starts a coroutine that waits for the end of the frame, selects the product
 * named by the store shortcut or the list's first entry, and then refreshes the list state. Once
 * the item views are updated, the dashboard loads every gauge from the outfit being edited, and
 * choosing a product swaps only the tachometer skin. The equip button confirms with a popup and
 * then switches back with the most recently selected car.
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
    public class TachometerExchagneStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private DashboardHandler DashboardHandler;
        [SerializeField]
        private Text ViewName;

        /// <summary>
        /// Kept so RemoveListener on hide gets the same delegate that was added on show.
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
            // Waits for the end of the frame so the product list exists before it is selected.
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
            // Called after selection so the list state matches the chosen product.
            updateItemListState();
        }
        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.TachometerConfig;
        }

        protected override void changePreviewItem(string id)
        {
            // Changes only the tachometer skin; the speedometer and style stay as loaded from the
            // outfit.
            DashboardHandler.SetTachometerSkin(ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(id));
            ViewName.text = this.configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            //2019 1122 修儀表板時車子會轉動
            ISingleton<AppCarMgr>.Inst.CloseAndSetBlack();
            DashboardHandler.Show(true);
            // The car download object is hidden while the dashboard stands in for the car.
            CarDownLoadObj.SetActive(false);
        }

        protected override void onshowWindowAddFun()
        {
            // 佈署 事件
            if (equipConfirmBtn)
            {
                // Added on each show and removed on each hide, so one click fires SwitchUI once.
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            DashboardHandler.Show(false);
            // Clears the name so a stale label is gone the next time the window opens.
            ViewName.text = string.Empty;
            
            // 移除 事件
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
            // Every gauge is loaded from the edited outfit, so only the previewed tachometer
            // differs from the car's current look.
            DashboardHandler.SetSpeedometerSkin(
                ISingleton<UIConfigMgr>.Inst.SpeedometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Speedometer));

            DashboardHandler.SetTachometerSkin(
                ISingleton<UIConfigMgr>.Inst.TachometerConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.EditingCarOutfit.Tachometer));
            // The same TachometerStyle value sets both the style skin and the pointer.
            DashboardHandler.SetTachometerStyleSkin(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
            DashboardHandler.SetTachometerStylePointer(ISingleton<DataMgr>.Inst.EditingCarOutfit.TachometerStyle);
        }

        private void SwitchUI()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "29")),
                () =>
                {
                    // On yes, passes both tachometer item types, the selected product, its first
                    // item id and the most recently selected car id.
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Tachometer, ItemType.Exchange_Tachometer,
                    selectingProduct, selectingProduct.Items[0].ItemID, FilterselectCarUI.RecentSelectingCarId);
                }
            );
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Base purchase handling first, then the tachometer sale data is marked for refresh.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleTachometer).ShouldRefresh = true;
        }
    }

}
