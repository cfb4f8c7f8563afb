/*
 * Drives one diamond purchase panel. DiamondStoreUIHandler calls onShowEnter when this panel's tab
 * opens and OnHideEnter when it closes, because this class subscribes to no window events itself.
 * On show it loads the diamond product list, either from the DataMgr cache or through a
 * StoreSystem request, fills productUIList, and selects an item once the frame ends. Selecting a
 * product fills the confirm panel, picture, count and freebie texts, and a successful purchase
 * then triggers a player profile request. The selection and purchase subscriptions made on show
 * are removed on hide, and both systems' callbacks are cleared on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using VeldaNo;

namespace VeldaNo
{
    public class BuyDiamondStoreUIHandler : MonoBehaviour
    {
        [SerializeField] private WindowHandler window;
        [SerializeField] private ItemUIListHandler productUIList;
        [SerializeField] private StoreItemConfirmInfoUI buyConfirmUI;
        [SerializeField] private Text favorableContentText;

        [SerializeField] private Text diamondCountText;
        [SerializeField] private Image diamondViewImg;

        [SerializeField] private ArkPositionTween favorableContentTween;
        [SerializeField] private GameObject diamondCountUI;

        [SerializeField] private GameObject FreebieObj;
        [SerializeField] private Text FreebieText;

        private ItemHintHandler itemHintHandler = new ItemHintHandler();
        private StoreSystem storeSystem;
        private PlayerSystem playerSystem;
        /// <summary>
        /// Refresh flag for diamond sale data, fetched again from DataTimerMgr on each show.
        /// checkUIData reads it and a successful list reply clears it.
        /// </summary>
        private DataTimer diamondDataTimer;

        private IBaseItemUI selectingProductUI;
        private ProductProfile selectingProduct;
        private string selectingProductID;

        /// <summary>
        /// Id returned by WaitingUIHandler.Show, kept so the reply handler hides that same
        /// indicator.
        /// </summary>
        private int waitingId;

        /// <summary>
        /// Products being shown. After a fetch it is the same list object as
        /// DataMgr.DiamondProducts.
        /// </summary>
        private List<ProductProfile> curDiamondProducts;


        void Awake()
        {
            storeSystem = new StoreSystem();
            playerSystem = new PlayerSystem();
        }

        void Start()
        {
        }

        void OnDestroy()
        {
            // Flushes the hint view log before the systems are released, as onHideBefore does on
            // each hide.
            itemHintHandler.CheckViewLogReply();

            storeSystem.ClearAllCallback();
            storeSystem = null;

            playerSystem.ClearAllCallback();
            playerSystem = null;
        }

        #region window event
        public void onShowEnter()
        {
            onShowBefore();
            // Subscribed only between show and hide, so purchase results from the confirm UI reach
            // this panel only while it is open.
            buyConfirmUI.OnAfterBuyAction += onAfterBuy;
            onAfterShow();
        }

        public void OnHideEnter()
        {
            onHideBefore();
            buyConfirmUI.OnAfterBuyAction -= onAfterBuy;
        }

        private void onShowBefore()
        {
            diamondDataTimer = ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleDiamond);
            productUIList.OnSelectProductAction += onSelectProduct;
            itemHintHandler.Init(storeSystem);
        }

        private void onAfterShow()
        {
            checkUIData();
        }

        private void onHideBefore()
        {
            itemHintHandler.CheckViewLogReply();
            diamondCountUI.SetActive(false);

            if (selectingProductUI != null)
            {
                // Turns off every toggle in the selected item's group, so no product stays
                // selected when the panel next opens.
                selectingProductUI.Toggle.group.SetAllTogglesOff();
            }

            productUIList.OnSelectProductAction -= onSelectProduct;
        }
        #endregion

        #region 產品列表相關
        /// <summary>
        /// The cache is used only when the timer is not flagged and the cache holds at least one
        /// product. A flagged timer or an empty cache both lead to a request, so an empty store is
        /// asked for again on every show.
        /// </summary>
        private void checkUIData()
        {
            var needSendCmd = false;

            if (diamondDataTimer.ShouldRefresh)
            {
                needSendCmd = true;
            }
            else if (ISingleton<DataMgr>.Inst.DiamondProducts.Count > 0)
            {
                curDiamondProducts = ISingleton<DataMgr>.Inst.DiamondProducts;
            }
            else
            {
                needSendCmd = true;
            }

            if (needSendCmd)
            {
                // One-shot subscription: onGetListResponse removes itself first, so repeated shows
                // do not stack handlers.
                storeSystem.OnGetListResponse += onGetListResponse;
                storeSystem.SendGetList(ItemType.Diamond, ISingletonMonoDynamic<GameManager>.Inst.GetCashType());
                waitingId = ISingletonMonoDynamic<WaitingUIHandler>.Inst.Show("請求鑽石商品", ISingletonMonoDynamic<GameManager>.Inst.LocalConfig.SendCmdWaitingUIDuration);
            }
            else
            {
                productUIList.UpdateProducts(curDiamondProducts, ISingleton<UIConfigMgr>.Inst.DiamondConfig);
                StartCoroutine(updateui());
            }
        }

        IEnumerator updateui()
        {
            // Selection waits for the end of the current frame, after UpdateProducts has run in
            // this same frame.
            yield return new WaitForEndOfFrame();
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                // Clearing the flag makes a shortcut apply to one opening only; later openings
                // select the first item.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }
            productUIList.updateProductItemState();
        }

        private void onGetListResponse(bool isSuccess, List<ProductProfile> data)
        {
            storeSystem.OnGetListResponse -= onGetListResponse;

            if (isSuccess)
            {
                // A null reply is stored as an empty list, so later Count checks on the cache do
                // not meet null.
                curDiamondProducts = data ?? new List<ProductProfile>();
                ISingleton<DataMgr>.Inst.DiamondProducts = curDiamondProducts;
                diamondDataTimer.ShouldRefresh = false;
                // After a successful fetch the cache holds the reply and the timer is cleared, and
                // the list is drawn directly from it.
                productUIList.UpdateProducts(curDiamondProducts, ISingleton<UIConfigMgr>.Inst.DiamondConfig);
                StartCoroutine(updateui());
            }
            else
            {
                Debug.LogWarning("取得[鑽石商店]列表失敗");
            }

            // Runs on success and on failure alike. On failure the list and the timer are left as
            // they were.
            ISingletonMonoDynamic<WaitingUIHandler>.Inst.Hide(waitingId);
        }

        private void onSelectProduct(string selectingId, ProductProfile product, IBaseItemUI productUI)
        {
            selectingProductID = selectingId;
            selectingProduct = product;
            selectingProductUI = productUI;

            // Every selection resets the confirm UI to the not-owned state before loading the new
            // product's data.
            buyConfirmUI.SetStatus(StoreItemConfirmInfoUI.State.NotOwn);
            buyConfirmUI.SetBuyInfo(selectingProductID, selectingProductUI.ItemID, selectingProductUI.ItemName, ItemType.Diamond, selectingProduct, string.Empty, string.Empty, StoreItemConfirmInfoUI.BuyStoreType.None, string.Empty, ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "46"));
            buyConfirmUI.ToggleUI(true);

            diamondCountUI.SetActive(true);
            // The picture is looked up by item id in DiamondConfig. When none exists the image is
            // hidden rather than keeping the previous product's sprite.
            Sprite diamondSpr = ISingleton<UIConfigMgr>.Inst.DiamondConfig.GetResource<Sprite>(selectingProductUI.ItemID);

            if (diamondSpr != null)
            {
                diamondViewImg.sprite = diamondSpr;
                diamondViewImg.enabled = true;
            }
            else
            {
                diamondViewImg.enabled = false;
            }

            itemHintHandler.TriggerHint(productUI);

            // Reads only the first entry of Items, so a product must carry at least one. With
            // ItemCount 100 and ItemAdded 20 the text is text 38 filled with 100, then text 39
            // filled with 20, then text 40; with ItemAdded 0 the middle part is left out.
            if(selectingProduct.Items[0].ItemAdded != 0)
            {
                diamondCountText.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "38"), selectingProduct.Items[0].ItemCount)
                + string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "39"), selectingProduct.Items[0].ItemAdded)
                + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "40");

            }
            else
            {
                diamondCountText.text = string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "38"), selectingProduct.Items[0].ItemCount)
                + ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "40");

            }

            // Only the first freebie's count is shown. A null or empty array hides the freebie
            // area and clears its text.
            if (product.FreebieItems != null && product.FreebieItems.Length > 0)
            {
                FreebieObj.SetActive(true);
                FreebieText.text = product.FreebieItems[0].ItemCount.ToString();
            }
            else
            {
                FreebieObj.SetActive(false);
                FreebieText.text = string.Empty;
            }
        }

        private void onAfterBuy(bool isSuccess, string errorCode)
        {
            if (isSuccess)
            {

                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsgConfig.Kind.購買成功_兌換成功完成).ToString()), null);
                // After a successful purchase the profile is requested again; the one-shot handler
                // clears the PlayerProfile timer flag on success.
                playerSystem.OnGetPlayerProfileResponse += onGetPlayerProfileResponse;
                playerSystem.SendGetPlayerProfile();
            }
            else if (errorCode == "1060520")
            {
                // This one error code gets a two-button popup with text 44 instead of the generic
                // failure message.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "44"), null, TextAnchor.MiddleCenter, null, null,
                    BtnBGColor.Red, null, true, "app_check", null,
                    BtnBGColor.Green, null, true, "app_check");
            }
            else
            {
                // Any other failure, whatever its code, shows the generic failure message.
                ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.NoBtnMsg, ISingleton<UIConfigMgr>.Inst.LocalMsgConfig.GetText(((int)LocalMsgConfig.Kind.購買失敗_兌換失敗).ToString()), null);
            }
        }

        private void onGetPlayerProfileResponse(bool success, bool isActive, PlayerProfile data)
        {
            playerSystem.OnGetPlayerProfileResponse -= onGetPlayerProfileResponse;

            if (success)
            {
                // Marks the profile data as fresh; on failure the flag is left as it was.
                ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.PlayerProfile).ShouldRefresh = false;
            }
            else
            {
                Debug.Log("取得玩家資訊錯誤");
            }
        }
        #endregion
    }
}
