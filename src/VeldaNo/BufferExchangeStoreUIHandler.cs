/*
 * Drives a store screen for buff items, built on a shared store base handler. When a product is
 * selected, onSelectProduct stores it as the current selection, fills the buy-confirm panel as a
 * not-owned buff and shows the first item's name, info text and icon. After a purchase, onAfterBuy
 * shows a result popup. On success it also refetches the player profile through playerSystem and
 * flags the consumable, car and store data timers for refresh. updateUI picks a shortcut-requested
 * item or the first product, and OnDestroy flushes view logs and drops the system callbacks.
 */
using System;
using ValriZo;
using Newtonsoft.Json;
using SD5;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VeldaNo {
    /// <summary>
    /// 介面_Store
    /// 商城道具購買換匯
    /// 注意: 用於自己客製化商城道具購買換匯用
    /// </summary>
    public class BufferExchangeStoreUIHandler : IBaseStoreUIHandler {

        [SerializeField]
        private LayoutElement MiddleArea;

        [SerializeField]
        private LayoutElement DownArea;

        [SerializeField]
        private Text productText;

        [SerializeField]
        private Text productInfo;

        [SerializeField]
        private Image ViewImg;

        /// <summary>
        /// Created in Start and used only to refetch the player profile after a successful buy; its
        /// callbacks are cleared and it is dropped in OnDestroy.
        /// </summary>
        private PlayerSystem playerSystem;

        #region MonoBehaviour
        private void Start() {
            playerSystem = new PlayerSystem();
        }

        private void OnDestroy() {
            // View-log replies are flushed first, while the systems they may rely on still exist.
            itemHintHandler.CheckViewLogReply();

            // Store
            storeSystem.ClearAllCallback();
            storeSystem = null;

            // Player
            playerSystem.ClearAllCallback();
            playerSystem = null;
        }
        #endregion

        public override void updateUI() {
            // A shortcut from another screen asks for a specific item when ItemID is set;
            // otherwise the first product is selected. IsSwitching is reset so the request is
            // honoured only once.
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching) {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID)) {
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID, false);
                } else {
                    productUIList.SetSelectFirst();
                }

                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            } else {
                productUIList.SetSelectFirst();
            }

            // 要等一個Frame才能更新, 否則ui會漏掉
            StartCoroutine(CR_WaitUpdateItem());
        }

        public override void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI) {
            selectingProductID = selectingId;
            selectingProduct   = product;
            selectingProductUI = productUI;

            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
            // The buff path passes empty strings and BuyStoreType.None for the paint and other
            // extra fields, which are not used for buffs.
            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, ItemType.Buff, selectingProduct, string.Empty, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, string.Empty);
            buyConfirmUI.ToggleUI(true, false);

            // Name, info text and icon all come from the first item of the product, so each
            // product here needs at least one item.
            productText.text = configHandler().GetName(selectingProductUI.ProductProfileData.Items[0].ItemID);
            productInfo.text = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(selectingProductUI.ProductProfileData.Items[0].ItemID);

            Sprite viewSprite = configHandler().GetIcon<Sprite>(selectingProductUI.ProductProfileData.Items[0].ItemID);
            // With no icon the image is hidden rather than left showing the previous product's
            // sprite.
            if (viewSprite != null) {
                ViewImg.sprite = viewSprite;
                ViewImg.enabled = true;
            } else {
                ViewImg.enabled = false;
            }

            if (selectingProductUI.UnlockNew) {
                UpdateUnLockDataRefresh();
            }

            itemHintHandler.TriggerHint(selectingProductUI);
        }

        public override void onAfterBuy(bool isSuccess, string errorCode) {
            if (isSuccess) {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)TextLocalMsg.Rtext_BuyItemSuccess).ToString()), null, null);

                // Subscribing before sending makes sure the response is caught; the handler
                // unsubscribes itself, so each buy adds exactly one subscription.
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();

                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = true;
            } else {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)TextLocalMsg.Rtext_BuyItemFail).ToString()), null, null);
            }

            // This runs whatever isSuccess was, so an "already own" error still refreshes the
            // player profile.
            if (errorCode.Contains("already own")) {
                UpdatePlayerProfile();
            }
        }

        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data) {
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success) {
                // The profile was just fetched, so its timer is marked as not needing a refresh.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            } else {
                Debug.Log("取得玩家資訊錯誤");
            }
        }

        protected override BaseUIConfigHandler configHandler() {
            return ISingleton<UIConfigMgr>.Inst.ItemConfig;
        }

        protected override void changePreviewItem(string id) {
        }

        protected override void onshowWindow() {
            // Showing the window enables only the middle layout area and disables the lower one.
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        protected override void onHideWindow() {
            // Hiding the window clears the icon and both texts, so a stale product is not shown on
            // the next open.
            ViewImg.enabled = false;

            productText.text = string.Empty;
            productInfo.text = string.Empty;
        }
    }
}
