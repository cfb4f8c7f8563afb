/*
 * Runs the store page for exchanging stickers, previewing each one on the car in the showroom.
 * updateUI starts a coroutine that waits for the end of the frame, then selects a product from the
 * store shortcut or the list's first entry and refreshes the list state. Choosing a product
 * applies it to the car through AppCarMgr and shows its name. The equip button asks for yes/no
 * confirmation and then switches back through the store shortcut with the most recently selected
 * car.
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
    public class StickerExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        Text ViewName;

        /// <summary>
        /// Stored so the listener removed on hide is the very instance added on show.
        /// </summary>
        private UnityAction onEquipConfirmAction;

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
            // Lets the list finish its frame before a product is selected.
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
            updateItemListState();
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.StickerConfig;
        }

        protected override void changePreviewItem(string id)
        {
            // The preview is the car itself: the sticker part is set directly on the displayed
            // car.
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Sticker, id);

            ViewName.text = this.configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            // A coroutine, so the showroom and camera setup can span several frames.
            StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Sticker));
        }

        protected override void onshowWindowAddFun()
        {
            // 佈署 事件
            if (equipConfirmBtn)
            {
                // Paired with the removal in onHideWindow, keeping one SwitchUI call per click.
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            ViewName.text = string.Empty;

            // 移除 事件
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        private void SwitchUI()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"),
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "12")),
                () =>
                {
                    // On yes, hands over both sticker item types, the selected product, its first
                    // item id and the most recently selected car id.
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Sticker, ItemType.Exchange_Sticker,
                    selectingProduct, selectingProduct.Items[0].ItemID, FilterselectCarUI.RecentSelectingCarId);
                }
            );
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // After the base handling, the sticker sale data is flagged for refresh.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSticker).ShouldRefresh = true;
        }
    }

}
