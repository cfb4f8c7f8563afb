/*
 * Runs the head-light exchange page of the store and applies each chosen item to the car through
 * AppCarMgr. Start creates the confirm delegate, which onshowWindowAddFun attaches to the equip
 * confirm button and onHideWindow detaches. updateUI defers product selection to a coroutine that
 * refreshes the item list state afterwards. A confirmed SwitchUI popup hands the selection back to
 * the head-light page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VeldaNo;

namespace VeldaNo
{
    public class HeadLightExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        Text ViewName;

        /// <summary>
        /// Stored in a field so RemoveListener receives the same instance that AddListener did.
        /// </summary>
        UnityAction onEquipConfirmAction;


        void Start()
        {
            onEquipConfirmAction = () =>
            {
                SwitchUI();
            };
        }

        public override void updateUI()
        {
            StartCoroutine(CR_updateui());
        }

        IEnumerator CR_updateui()
        {
            // Selection waits for the end of the current frame, after the rest of that frame's
            // work.
            yield return new WaitForEndOfFrame();
            // A pending shortcut with an item ID selects its product once; otherwise the first
            // product is selected, and the flag is cleared either way.
            if (ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID, true);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }
            updateItemListState();
        }
        protected override BaseUIConfigHandler configHandler() => ValriZo.ISingleton<UIConfigMgr>.Inst.HeadLightConfig;

        protected override void changePreviewItem(string id)
        {
            // The part is set even for an empty id, and the name is read for that same id.
            ValriZo.ISingleton<AppCarMgr>.Inst.SetPart(ItemType.HeadLight, id);
            ViewName.text = configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            // Started on this component, so the coroutine stops if this object is deactivated.
            StartCoroutine(ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(ItemType.HeadLight));
        }

        protected override void onshowWindowAddFun()
        {
            if (equipConfirmBtn)
            {
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            ViewName.text = string.Empty;
            // The null check covers a hide that arrives before Start has run.
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        void SwitchUI()
        {
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(
                PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"), ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "20")),
                () =>
                {
                    // Sends the product, its first item's ID (Items must be non-empty) and the car
                    // most recently picked in FilterselectCarUI.
                    ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.HeadLight, ItemType.Exchange_HeadLight, selectingProduct, selectingProduct.Items[0].ItemID, FilterselectCarUI.RecentSelectingCarId);
                });

        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Marks the SaleHeadLight data timer for refresh after the base purchase handling.
            ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleHeadLight).ShouldRefresh = true;
        }
    }
}
