/*
 * Runs the decal exchange page of the store and applies each chosen decal to the car through
 * AppCarMgr. Start creates the confirm delegate, which is attached to the equip confirm button on
 * show and detached on hide. updateUI defers selection to an end-of-frame coroutine that then
 * updates the list state. Unlike the plain previews, an empty id here is replaced with a
 * placeholder design.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VeldaNo;

namespace VeldaNo
{
    public class PatternExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        Text ViewName;

        /// <summary>
        /// Kept so the delegate removed on hide is the same one that was added on show.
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
            // Product selection is postponed to the end of the current frame.
            yield return new WaitForEndOfFrame();
            // A pending shortcut chooses its product once if it holds an item ID; otherwise the
            // first product is chosen, and the flag is cleared.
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
            // The list state is refreshed after the selection has been made.
            updateItemListState();
        }
        protected override BaseUIConfigHandler configHandler() => ValriZo.ISingleton<UIConfigMgr>.Inst.CarPatternConfig;

        protected override void changePreviewItem(string id)
        {
            // A null or empty id becomes "Design_Empty", so SetPart and GetName both receive that
            // placeholder.
            if(string.IsNullOrEmpty(id))
            {
                id = "Design_Empty";
            }
            ValriZo.ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Decal, id);
            ViewName.text = configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            // Started on this component, so it ends if this object is deactivated.
            StartCoroutine(ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Decal));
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
            // Covers a hide before Start has built the delegate.
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        void SwitchUI()
        {
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(
                PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"), ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "11")),
                () =>
                {
                    // Returns to the Pattern page from Exchange_Decal; Items must hold at least
                    // one entry, and the recent car ID goes too.
                    ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Pattern, ItemType.Exchange_Decal, selectingProduct, selectingProduct.Items[0].ItemID, FilterselectCarUI.RecentSelectingCarId);
                });

        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Sets the SalePattern data timer to refresh after the base purchase handling.
            ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SalePattern).ShouldRefresh = true;
        }
    }
}
