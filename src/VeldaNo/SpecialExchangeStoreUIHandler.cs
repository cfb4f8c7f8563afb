/*
 * Runs the store page for special items, which buys directly instead of switching to another
 * store. Selecting a product fills the buy-confirm panel, the name, the description and the icon;
 * the preview override is left empty because this work happens there. After a purchase it shows a
 * result popup and requests the player profile through a PlayerSystem, listening for the reply
 * only once. It also flags consumables, cars and store info for refresh, and clears both systems'
 * callbacks when destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
    public class SpecialExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        LayoutElement MiddleArea;
        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Text productText;
        [SerializeField]
        Text productInfo;
        [SerializeField]
        Image ViewImg;

        /// <summary>
        /// Created in Start and used only to fetch the player profile after a successful purchase.
        /// </summary>
        private PlayerSystem playerSystem;

        // Use this for initialization
        private void Start()
        {
            playerSystem = new PlayerSystem();
        }

        private void OnDestroy()
        {
            // Flushes pending hint view logs before the systems below are torn down.
            itemHintHandler.CheckViewLogReply();

            // Clearing callbacks before dropping the references keeps no reply from reaching this
            // destroyed handler.
            storeSystem.ClearAllCallback();
            storeSystem = null;

            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        public override void updateUI()
        {
            // 更新列表
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    // Unlike the other exchange pages, selection goes by the shortcut's ItemID,
                    // with a second argument of false.
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID, false);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                // Cleared so later refreshes select the first product.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }
            
            StartCoroutine(CR_WaitUpdateItem());
        }

        #region -- Events --
        public override void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            // Stores the selection in the base fields that the buy-confirm flow reads.
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;

            // Every selection opens the panel in the not-owned state with the Special item type
            // and no extra store info.
            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, 
                ItemType.Special, selectingProduct, string.Empty, string.Empty, 
                StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, string.Empty);
            buyConfirmUI.ToggleUI(true);

            // Name, description and icon all come from the product's first item, so each product
            // needs at least one item.
            productText.text = configHandler().GetName(selectingProductUI.ProductProfileData.Items[0].ItemID);
            productInfo.text = ISingleton<UIConfigMgr>.Inst.ItemInfoConfig.GetText(selectingProductUI.ProductProfileData.Items[0].ItemID);

            var sprite = configHandler().GetIcon<Sprite>(selectingProductUI.ProductProfileData.Items[0].ItemID);
            if (sprite != null)
            {
                ViewImg.sprite = sprite;
                ViewImg.enabled = true;
            }
            else
            {
                ViewImg.enabled = false;
            }

            // Only items flagged as newly unlocked refresh the unlock data.
            if (productUI.UnlockNew)
            {
                UpdateUnLockDataRefresh();
            }

            itemHintHandler.TriggerHint(productUI);
        }

        public override void onAfterBuy(bool isSuccess, string errorCode)
        {
            if (isSuccess)
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsgConfig.TextID.BuyProductSuccess).ToString()));

                // Subscribed just before sending; the handler unsubscribes itself, so each
                // purchase gets one reply.
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();

                //要更新道具 和車 
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.ConsumeItem).ShouldRefresh = true;
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerCars).ShouldRefresh = true;
                // Consumables, cars and store info are all marked for refresh, since a purchase
                // can change any of them.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.StoreInfo).ShouldRefresh = true;
            }
            else
            {
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsgConfig.TextID.BuyProductFailed).ToString()));
            }

            // Checked whatever the outcome, so an already-owned error also reloads the player
            // profile.
            if (errorCode.Contains("already own"))
            {
                UpdatePlayerProfile();
            }
        }

        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            // Unsubscribing first keeps this a one-shot callback even if the system raises the
            // event again.
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;
            if (success)
            {
                // A successful reply has just delivered the profile, so its timer no longer needs
                // a refresh.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
        }
        #endregion

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.ItemConfig;
        }

        /// <summary>
        /// Left empty; onSelectProduct fills the preview for this page.
        /// </summary>
        protected override void changePreviewItem(string id)
        {
            
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            productText.text = string.Empty;
            productInfo.text = string.Empty;
        }
    }
}
