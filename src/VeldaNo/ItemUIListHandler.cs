/*
 * Builds and maintains a horizontal, toggle-based grid of item cards in one of two modes: shop
 * products or owned items. UpdateProducts or UpdateOwningItems rebuilds the card list, reusing
 * existing cards by position, taking extra ones from itemPool and returning surplus ones to it.
 * Three structures stay in step by index: currentItemUIs, currentItemActions, and either
 * currentProductProfiles or currentOwningItems. An ID-to-index dictionary maps into them. Each
 * real card's toggle carries a closure that records the selection, raises the select event, plays
 * a sound and moves the shared selection effect onto the card. SetSelectFirst, SetAssignItem and
 * SetSelectAssignItem select a card from code and then scroll to it through a one-frame-delayed
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValriZo;
using UnityEngine.Events;

namespace VeldaNo
{
    /// <summary>
    /// 物品展示項目管理器
    /// </summary>
    public class ItemUIListHandler : MonoBehaviour
    {
        /// <summary>
        /// 物品顯示狀態
        /// </summary>
        public enum ItemMode { none, Product, OwningItem }

        /// <summary>
        /// Number of rows in the grid. It is used only when a card index is turned into a scroll
        /// position, where cards are grouped into columns of rowCount.
        /// </summary>
        [SerializeField]
        private int rowCount = 2;

        [SerializeField]
        private ScrollRect itemScrollRect;
        [SerializeField]
        private Transform itemRoot;
        [SerializeField]
        private GamePool itemPool;
        [SerializeField]
        private ToggleGroup toggleGroup;

        [SerializeField]
        private Image leftDirectIcon;
        [SerializeField]
        private Image rightDirectIcon;

        /// <summary>
        /// Optional card that stands for "nothing equipped". When it is set, it is always placed at
        /// index 0 under the key string.Empty, with a null profile in product mode.
        /// </summary>
        [SerializeField]
        private IBaseItemUI unEquipItemUI;

        /// <summary>
        /// Cards currently shown, in display order, including unequip and padding cards. The update
        /// methods replace this list with a new instance rather than editing it in place.
        /// </summary>
        [SerializeField]
        private List<IBaseItemUI> currentItemUIs = new List<IBaseItemUI>();

        /// <summary>
        /// Parallel to currentItemUIs for the unequip and product cards: index i holds the profile
        /// of card i, or null for the unequip card.
        /// </summary>
        [SerializeField]
        private List<ProductProfile> currentProductProfiles = new List<ProductProfile>();

        [SerializeField]
        private List<string> currentOwningItems = new List<string>();

        /// <summary>
        /// Toggle listener for each card, at the same index as the card, so a reused card's old
        /// listener can be removed before a new one is added. Product mode adds no-op entries for
        /// padding cards; owning mode adds none, so here the list can be shorter than the card
        /// list.
        /// </summary>
        private List<UnityAction<bool>> currentItemActions = new List<UnityAction<bool>>();

        /// <summary>
        /// Index of the selected card in currentItemUIs. Selection closures compare against it to
        /// detect a real change.
        /// </summary>
        public int SelectingItemIndex;

        /// <summary>
        /// Maps a product ID, or string.Empty for the unequip card, to its index in currentItemUIs
        /// and currentProductProfiles. It is rebuilt on each UpdateProducts call.
        /// </summary>
        private Dictionary<string, int> currentProductIndexDic = new Dictionary<string, int>();
        private Dictionary<string, int> currentOwningItemIndexDic = new Dictionary<string, int>();

        /// <summary>
        /// Includes padding cards, so it can be larger than the number of products or owned items.
        /// </summary>
        public int CurrentItemUICount
        {
            get
            {
                return currentItemUIs.Count;
            }
        }

        [SerializeField]
        private SoundPlayer chooseItemSound;

        /// <summary>
        /// Kept in a field so the same delegate instance stays registered on the scroll rect.
        /// </summary>
        private UnityAction<Vector2> onScrolling;

        [SerializeField]
        private Transform tweenCanvas;

        /// <summary>
        /// A single shared highlight object. It is reparented under whichever card is selected, and
        /// ClearItems moves it back under tweenCanvas.
        /// </summary>
        [SerializeField]
        private Transform selectionEffectUI;

        /// <summary>
        /// 需要填滿格子用的?
        /// </summary>
        [SerializeField]
        private bool needFillNumber = true;

        /// <summary>
        /// 是否初始化完成了
        /// </summary>
        private bool IsReadyOk = false;

        /// <summary>
        /// Decides which update method is accepted, and which dictionary GetItemUI and
        /// GetProductData read from.
        /// </summary>
        public ItemMode Mode = ItemMode.none;

        /// <summary>
        /// Raised once for each product card filled during UpdateProducts. It is not raised for the
        /// unequip card or for padding.
        /// </summary>
        public event Action<string, ProductProfile, IBaseItemUI> OnSetProductAction;
        public event Action<string, ProductProfile, IBaseItemUI> OnSelectProductAction;
        public event Action<string, IBaseItemUI> OnSelectOwningItemAction;

        /// <summary>
        /// Reset to "none" by the selection methods, so that the next toggle compares unequal and
        /// raises the select event again.
        /// </summary>
        public string SelectingProductId;
        public string SelectingOwningItemId;

        // Use this for initialization
        void Start()
        {

            // Shows the edge arrows according to scroll position, but only while horizontal
            // scrolling is on. setScrollRectReposition turns it on when there are more than 6
            // cards.
            onScrolling = delta =>
            {
                if (itemScrollRect.horizontal)
                {
                    // The 2% margins treat a position near either end as the end. For example,
                    // 0.99 shows only the left arrow, 0.01 shows only the right arrow, and 0.5
                    // shows both.
                    if (itemScrollRect.horizontalNormalizedPosition >= 0.98f)
                    {
                        leftDirectIcon.enabled = true;
                        rightDirectIcon.enabled = false;
                    }
                    else if (itemScrollRect.horizontalNormalizedPosition <= 0.02f)
                    {
                        leftDirectIcon.enabled = false;
                        rightDirectIcon.enabled = true;
                    }
                    else
                    {
                        leftDirectIcon.enabled = true;
                        rightDirectIcon.enabled = true;
                    }
                }
            };
            itemScrollRect.onValueChanged.AddListener(onScrolling);
        }

        /// <summary>
        /// 更新物品組合清單
        /// </summary>
        /// <param name="data"></param>
        public void UpdateProducts(List<ProductProfile> data, BaseUIConfigHandler configHandler)
        {
            // Does nothing unless the handler is in product mode and has a config handler, so the
            // current cards stay as they are.
            if (Mode != ItemMode.Product)
            {
                Debug.LogWarning("列表狀態不為商品模式!");
                return;
            }
            if (configHandler == null)
            {
                Debug.LogWarning("設定檔處理器為空!");
                return;
            }
            // The new state is built in local lists and swapped in at the end. Meanwhile,
            // currentItemUIs and currentItemActions still hold the old state, which is needed to
            // reuse cards and detach their listeners.
            List<ProductProfile> profileList = new List<ProductProfile>();
            List<IBaseItemUI> itemUIList = new List<IBaseItemUI>();
            List<UnityAction<bool>> actionList = new List<UnityAction<bool>>();
            Dictionary<string, int> indexDic = new Dictionary<string, int>();

            int index = 0;
            if (data != null)
            {
                // 建立未穿戴物件
                if (unEquipItemUI != null)
                {
                    // The unequip card goes first, so it always gets index 0. It is bound with a
                    // null profile and an empty ID.
                    IBaseItemUI itemUI = unEquipItemUI;
                    int itemIndex = index;
                    UnityAction<bool> action = getProductItemUIAction(null, string.Empty, itemIndex, itemUI);
                    setProductItem(itemUI, null, string.Empty, action);
                    itemUIList.Add(itemUI);
                    actionList.Add(action);
                    profileList.Add(null);
                    indexDic.Add(string.Empty, itemIndex);
                    index++;
                }
                for (int i = 0; i < data.Count; i++)
                {
                    // A product is shown only if its first item's ItemID passes the config check.
                    // Skipped products take no index, so indexes stay consecutive over the shown
                    // cards.
                    ProductProfile profile = data[i];
                    IBaseItemUI itemUI = null;
                    int itemIndex = index;
                    //檢查設定檔
                    if (configHandler.Check(profile.Items[0].ItemID))
                    {
                        //檢查現在是否有UI物件
                        if (currentItemUIs.Count > itemUIList.Count)
                        {
                            // Reuses the old card at the same position. Its previous listener,
                            // found at the same index in currentItemActions, is removed first;
                            // otherwise one toggle would run both the old and the new selection
                            // closures.
                            itemUI = currentItemUIs[itemUIList.Count];
                            itemUI.Toggle.onValueChanged.RemoveListener(currentItemActions[itemUIList.Count]);
                        }
                        else
                        {
                            // Pooled cards get their scale reset to 1 because they are parented
                            // under itemRoot.
                            itemUI = itemPool.Spawn(itemRoot).GetComponent<IBaseItemUI>();
                            itemUI.transform.localScale = new Vector3(1f, 1f, 1f);
                        }
                        UnityAction<bool> action = getProductItemUIAction(profile, profile.ID, itemIndex, itemUI);
                        setProductItem(itemUI, profile, profile.ID, action);
                        itemUIList.Add(itemUI);
                        actionList.Add(action);
                        profileList.Add(profile);
                        // Dictionary.Add throws ArgumentException on a duplicate product ID. The
                        // method then stops before the swap at the end, so the old lists are kept.
                        indexDic.Add(profile.ID, itemIndex);

                        if (OnSetProductAction != null)
                        {
                            OnSetProductAction(profile.ID, profile, itemUI);
                        }

                        index++;
                    }
                    else
                    {
                        // A product without a config entry is only logged.
                        Debug.LogWarningFormat("[{0}]物件未建立設定檔,因此不顯示", profile.ID);
                    }

                }
            }
            // Padding fills the grid to at least 6 cards and then to an even count. For example, 4
            // cards get 2 empties (6 total), 7 cards get 1 (8 total), and 8 cards get none. This
            // happens only when needFillNumber is set.
            int fillNum = 0;
            int fillIndex = 0;
            if (needFillNumber)
            {
                if (itemUIList.Count < 6)
                {
                    fillNum = 6 - itemUIList.Count;
                }
                else if (itemUIList.Count % 2 != 0)
                {
                    fillNum = 1;
                }
                for (; fillIndex != fillNum; fillIndex++)
                {
                    IBaseItemUI itemUI;
                    if (itemUIList.Count < currentItemUIs.Count)
                    {
                        itemUI = currentItemUIs[itemUIList.Count];
                        itemUI.Toggle.onValueChanged.RemoveListener(currentItemActions[itemUIList.Count]);
                    }
                    else
                    {
                        itemUI = itemPool.Spawn(itemRoot).GetComponent<IBaseItemUI>();
                    }
                    // A no-op action is stored for each padding card so currentItemActions stays
                    // index-aligned with currentItemUIs. The next update can then call
                    // RemoveListener at every index.
                    UnityAction<bool> action = new UnityAction<bool>((flag) =>
                    {
                    });
                    actionList.Add(action);
                    itemUI.SwitchEmpty(true);
                    itemUI.Toggle.interactable = false;
                    itemUIList.Add(itemUI);
                }
            }
            // Old cards past the new count go back to the pool after their listeners are detached.
            // If the list grew, this loop does not run.
            for (int i = itemUIList.Count; i < currentItemUIs.Count; i++)
            {
                IBaseItemUI itemUI = currentItemUIs[i];
                itemUI.Toggle.onValueChanged.RemoveListener(currentItemActions[i]);
                itemPool.Despawn(itemUI.gameObject);
            }

            // Swaps in the new state all at once, so the index dictionary, the profiles and the
            // cards agree.
            currentItemUIs = itemUIList;
            currentItemActions = actionList;
            currentProductProfiles = profileList;
            currentProductIndexDic = indexDic;

            // Clears any toggle left on from earlier content. Selection is then left to
            // SetSelectFirst or the assign methods.
            toggleGroup.SetAllTogglesOff();
        }

        private void setProductItem(IBaseItemUI itemUI, ProductProfile profile, string itemId, UnityAction<bool> action)
        {
            if (profile != null)
            {
                itemUI.RefreshUI(profile, itemId);
                // A discount of 100 counts as full price, so the discount marker shows only for
                // other values.
                itemUI.SwitchDiscount(profile.Discount != 100);
                itemUI.SwitchEmpty(false);
            }
            else
            {
                // A null profile means the unequip card, which only gets an ID and no discount
                // marker.
                itemUI.SetID(itemId);
                itemUI.SwitchDiscount(false);
                itemUI.SwitchEmpty(false);
            }
            // Joining toggleGroup makes the cards mutually exclusive. Turning one on turns the
            // previous one off, which runs that card's closure with isOn false.
            itemUI.Toggle.onValueChanged.AddListener(action);
            itemUI.Toggle.interactable = true;
            itemUI.Toggle.group = toggleGroup;
        }

        /// <summary>
        /// 根據記錄資訊更新物品卡狀態
        /// </summary>
        public void updateProductItemState()
        {
            // Calls the no-argument RefreshUI on every card, padding cards included, so each card
            // redraws from its own stored state.
            for (int i = 0; i < currentItemUIs.Count; i++)
            {
                IBaseItemUI itemUI = currentItemUIs[i];
                itemUI.RefreshUI();
            }
        }

        private UnityAction<bool> getProductItemUIAction(ProductProfile profile, string productID, int index, IBaseItemUI itemUI)
        {
            // The closure captures the profile, ID, index and card at bind time. It stays valid
            // only until the next update rebinds the card.
            UnityAction<bool> action = new UnityAction<bool>(isOn =>
            {
                if (isOn)
                {
                    // The event fires only when the ID or the index changed. A toggle turned on
                    // again for the same card is ignored, unless a selection method has reset
                    // SelectingProductId first.
                    if (SelectingProductId != productID || SelectingItemIndex != index)
                    {
                        SelectingProductId = productID;
                        SelectingItemIndex = index;
                        if (OnSelectProductAction != null)
                        {
                            OnSelectProductAction(SelectingProductId, profile, itemUI);
                        }
                        // IsReadyOk is false while code selects a card, so programmatic selection
                        // plays no sound and only user clicks do.
                        if (IsReadyOk)
                        {
                            chooseItemSound.Play();
                        }

                        // Moves the shared highlight into the selected card and centres it with
                        // scale 1. The effect follows the card's layout.
                        selectionEffectUI.SetParent(itemUI.transform);
                        selectionEffectUI.localPosition = Vector3.zero;
                        selectionEffectUI.localScale = Vector3.one;
                        selectionEffectUI.gameObject.SetActive(true);

                        // Swaps to the selected background only on cards that have a BoxBG image.
                        // The off branch restores the normal sprite when the group turns this card
                        // off.
                        if (itemUI.BoxBG)
                        {
                            itemUI.BoxBG.sprite = itemUI.SelectBGSources;
                        }
                    }
                }
                else
                {
                    if (itemUI.BoxBG)
                    {
                        itemUI.BoxBG.sprite = itemUI.NormalBGSources;
                    }
                }
            });
            return action;
        }

        /// <summary>
        /// 更新擁有物品清單
        /// </summary>
        /// <param name="data"></param>
        public void UpdateOwningItems(List<ItemInfo> data, BaseUIConfigHandler configHandler)
        {
            // Same guards as UpdateProducts, for owning mode.
            if (Mode != ItemMode.OwningItem)
            {
                Debug.LogWarning("列表狀態不為擁有物品模式!");
                return;
            }
            if(configHandler == null)
            {
                Debug.LogWarning("設定檔處理器為空!");
                return;
            }
            List<IBaseItemUI> itemUIList = new List<IBaseItemUI>();
            List<string> itemList = new List<string>();
            List<UnityAction<bool>> actionList = new List<UnityAction<bool>>();
            Dictionary<string, int> indexDic = new Dictionary<string, int>();

            int index = 0;
            if (data != null)
            {

                // 建立未穿戴物件
                if (unEquipItemUI != null)
                {
                    IBaseItemUI itemUI = unEquipItemUI;
                    int itemIndex = index;
                    // The unequip card is keyed and bound by string.Empty and made active here.
                    // Its index 0 is what GetItemUI("") returns in this mode.
                    itemUI.SetID(string.Empty);
                    UnityAction<bool> action = getOwningItemUIAction(string.Empty, itemIndex, itemUI);
                    setOwningItem(itemUI, string.Empty, action);
                    itemUIList.Add(itemUI);
                    actionList.Add(action);
                    itemList.Add(string.Empty);
                    indexDic.Add(string.Empty, itemIndex);
                    index++;
                    unEquipItemUI.gameObject.SetActive(true);
                }
                for (int i = 0; i < data.Count; i++)
                {
                    string itemID = data[i].ID;
                    IBaseItemUI itemUI = null;
                    int itemIndex = index;
                    //檢查設定檔
                    if (configHandler.Check(itemID))
                    {
                        //檢查現在是否有UI物件
                        if (currentItemUIs.Count > itemUIList.Count)
                        {
                            itemUI = currentItemUIs[itemUIList.Count];
                            // The count check is needed because owning mode stores no actions for
                            // padding cards. A reused card that was padding has no old listener at
                            // its index.
                            if (currentItemActions.Count > itemUIList.Count)
                            {
                                itemUI.Toggle.onValueChanged.RemoveListener(currentItemActions[itemUIList.Count]);
                            }
                        }
                        else
                        {
                            itemUI = itemPool.Spawn(itemRoot).GetComponent<IBaseItemUI>();
                            itemUI.transform.localScale = new Vector3(1f, 1f, 1f);
                        }
                        // Each owned card is redrawn from its ID, and its lock and tip markers are
                        // cleared before binding.
                        itemUI.RefreshUI(itemID);
                        itemUI.SetLock(false, false, false);
                        itemUI.SetTip(false, false, false);
                        UnityAction<bool> action = getOwningItemUIAction(itemID, itemIndex, itemUI);
                        setOwningItem(itemUI, itemID, action);
                        itemUIList.Add(itemUI);
                        actionList.Add(action);
                        itemList.Add(itemID);
                        indexDic.Add(itemID, itemIndex);
                        index++;
                    }
                    else
                    {
                        Debug.LogWarningFormat("[{0}]物件未建立設定檔,因此不顯示", itemID);
                    }

                }
            }
            int fillNum = 0;
            int fillIndex = 0;
            // The same padding rule as product mode (at least 6 cards, then an even count), but
            // here it is applied regardless of needFillNumber.
            if (itemUIList.Count < 6)
            {
                fillNum = 6 - itemUIList.Count;
            }
            else if (itemUIList.Count % 2 != 0)
            {
                fillNum = 1;
            }
            // Padding cards are made empty and non-interactable, and get no action entry. That is
            // why ClearItems walks the action list rather than the card list.
            for (; fillIndex != fillNum; fillIndex++)
            {
                IBaseItemUI itemUI;
                if (itemUIList.Count < currentItemUIs.Count)
                {
                    itemUI = currentItemUIs[itemUIList.Count];
                }
                else
                {
                    itemUI = itemPool.Spawn(itemRoot).GetComponent<IBaseItemUI>();
                }
                itemUI.SwitchEmpty(true);
                itemUI.Toggle.interactable = false;
                itemUIList.Add(itemUI);

            }
            // Surplus old cards are returned to the pool without a RemoveListener call.
            for (int i = itemUIList.Count; i < currentItemUIs.Count; i++)
            {
                IBaseItemUI itemUI = currentItemUIs[i];
                itemPool.Despawn(itemUI.gameObject);
            }

            // The swap happens at the end, as in UpdateProducts, so all four structures change
            // together.
            currentItemUIs = itemUIList;
            currentOwningItems = itemList;
            currentItemActions = actionList;
            currentOwningItemIndexDic = indexDic;

            toggleGroup.SetAllTogglesOff();
        }

        private void setOwningItem(IBaseItemUI itemUI, string id, UnityAction<bool> action)
        {
            // Clears the lock, own and empty states left from the card's previous use, then
            // attaches the new listener and joins the shared toggle group.
            itemUI.SetLock(false, false, false);
            itemUI.SetOwn(false, false, false);
            itemUI.SwitchEmpty(false);
            itemUI.Toggle.onValueChanged.AddListener(action);
            itemUI.Toggle.interactable = true;
            itemUI.Toggle.group = toggleGroup;
        }

        private UnityAction<bool> getOwningItemUIAction(string id, int index, IBaseItemUI itemUI)
        {
            UnityAction<bool> action = new UnityAction<bool>(isOn =>
            {
                if (isOn)
                {
                    // The same change check as the product closure, but against
                    // SelectingOwningItemId. It raises OnSelectOwningItemAction without a profile.
                    if (SelectingOwningItemId != id || SelectingItemIndex != index)
                    {
                        SelectingOwningItemId = id;
                        SelectingItemIndex = index;
                        if (OnSelectOwningItemAction != null)
                        {
                            OnSelectOwningItemAction(SelectingOwningItemId, itemUI);
                        }
                        if (IsReadyOk)
                        {
                            chooseItemSound.Play();
                        }

                        selectionEffectUI.SetParent(itemUI.transform);
                        selectionEffectUI.localPosition = Vector3.zero;
                        selectionEffectUI.gameObject.SetActive(true);
                    }
                }
            });
            return action;
        }

        /// <summary>
        /// Selects the first card (the unequip card, if there is one) and scrolls back to the
        /// start. The selection events fire, but no sound plays.
        /// </summary>
        public void SetSelectFirst()
        {
            // Resetting the stored ID to "none" and the index to 0 makes the first card's closure
            // see a change when it is turned on.
            IsReadyOk = false;
            SelectingProductId = "none";
            SelectingItemIndex = 0;
            switch (Mode)
            {
                case ItemMode.Product:
                    // Returns without selecting when the mode's data list is empty. In product
                    // mode the unequip card's null profile counts as an entry, so that card alone
                    // is enough to continue.
                    if (currentProductProfiles.Count == 0)
                    {
                        return;
                    }
                    break;
                case ItemMode.OwningItem:
                    if (currentOwningItems.Count == 0)
                    {
                        return;
                    }
                    break;
            }

            // Scrolling is enabled only with more than 6 cards, that is, when padding has not
            // capped the grid at the 6-card minimum.
            StartCoroutine(setScrollRectReposition(currentItemUIs.Count > 6, 0f));
            toggleGroup.SetAllTogglesOff();
            // Setting isOn runs the card's closure synchronously while IsReadyOk is still false.
            // IsReadyOk is set back to true only after that.
            currentItemUIs[0].Toggle.isOn = true;
            IsReadyOk = true;
        }

        /// <summary>
        /// 設定選擇物件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="toggleOn"></param>
        public void SetAssignItem(string id, bool toggleOn = false)
        {
            // Scrolls to the start first, then looks up the card by ID through the mode's index
            // dictionary.
            IsReadyOk = false;
            SelectingProductId = "none";
            SelectingItemIndex = 0;
            // 套用ScrollView位置
            StartCoroutine(setScrollRectReposition(currentItemUIs.Count > 6, 0f));

            // 開啟Toggle
            IBaseItemUI itemUI = GetItemUI(id);
            // With toggleOn false, nothing is selected and the highlight is hidden. The stored
            // index can still be moved to the found card so the view scrolls to it.
            if (toggleOn)
            {
                if (itemUI != null)
                {
                    itemUI.Toggle.isOn = true;
                }
            }
            else
            {
                // Hides the shared highlight because SetAllTogglesOff alone leaves it under the
                // last selected card.
                selectionEffectUI.gameObject.SetActive(false);
                toggleGroup.SetAllTogglesOff();
            }

            IsReadyOk = true;

            if (itemUI != null)
            {
                switch (Mode)
                {
                    case ItemMode.Product:
                        ProductProfile profile = GetProductData(id);
                        // In product mode the unequip card's ID maps to a null profile. Assigning
                        // string.Empty therefore stops here without updating the stored index or
                        // starting the second scroll.
                        if (itemUI == null || profile == null)
                        {
                            return;
                        }
                        break;
                    case ItemMode.OwningItem:
                        if (itemUI == null)
                        {
                            return;
                        }
                        break;
                }
                SelectingProductId = id;
                // IndexOf gives the card's display position, which matches the dictionary index
                // for the same card.
                SelectingItemIndex = currentItemUIs.IndexOf(itemUI);
            }
            // Converts the card index to the normalized position of its column. With rowCount 2,
            // 10 cards and index 5: the card's column is ceil(6/2)-1 = 2, the last column is
            // ceil(10/2)-1 = 4, so pos = 0.5. Index 0 always gives 0.
            float pos = (Mathf.Ceil((SelectingItemIndex + 1) / (float)rowCount) - 1) / (Mathf.Ceil(currentItemUIs.Count / (float)rowCount) - 1);
            StartCoroutine(setScrollRectReposition(currentItemUIs.Count > 6, pos));
        }

        /// <summary>
        /// 設定選擇物件,已經過基本檢查0.0
        /// </summary>
        /// <param name="id"></param>
        public bool SetSelectAssignItem(string id)
        {
            // Unlike SetAssignItem, this validates first and returns false before touching toggles
            // or scroll position if the card, or in product mode its profile, is missing.
            IsReadyOk = false;
            SelectingProductId = "none";

            IBaseItemUI itemUI = GetItemUI(id);

            switch (Mode)
            {
                case ItemMode.Product:
                    ProductProfile profile = GetProductData(id);
                    if(itemUI == null || profile == null)
                    {
                        return false;
                    }
                    break;
                case ItemMode.OwningItem:
                    if (itemUI == null)
                    {
                        return false;
                    }
                    break;
            }
            
            // 開啟Toggle
            toggleGroup.SetAllTogglesOff();
            // Turning the toggle on runs the card's closure, which raises the select event because
            // the stored ID was just reset.
            itemUI.Toggle.isOn = true;
            SelectingProductId = id;
            SelectingItemIndex = currentItemUIs.IndexOf(itemUI);
            
            // 套用ScrollView位置
            float pos = (Mathf.Ceil((SelectingItemIndex + 1) / (float)rowCount) - 1) / (Mathf.Ceil(currentItemUIs.Count / (float)rowCount) - 1);
            StartCoroutine(setScrollRectReposition(currentItemUIs.Count > 6, pos));
            IsReadyOk = true;
            return true;
        }

        /// <summary>
        /// 清光所有資料
        /// </summary>
        public void ClearItems()
        {
            // The highlight is moved out of the card hierarchy before DespawnAll returns every
            // card to the pool.
            selectionEffectUI.gameObject.SetActive(false);
            selectionEffectUI.SetParent(tweenCanvas);
            currentProductProfiles.Clear();
            // Loops over actions, not cards, because owning-mode padding cards have no action
            // entry.
            for (int i = 0; i < currentItemActions.Count; i++)
            {
                currentItemUIs[i].Toggle.onValueChanged.RemoveListener(currentItemActions[i]);
            }
            currentItemActions.Clear();
            // Returns every pooled card at once, including ones already despawned by updates, and
            // then all the lists and dictionaries are emptied in place.
            itemPool.DespawnAll();
            currentItemUIs.Clear();
            currentProductProfiles.Clear();
            currentProductIndexDic.Clear();
            currentOwningItemIndexDic.Clear();
            currentOwningItems.Clear();
        }

        /// <summary>
        /// 取得物件UI
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IBaseItemUI GetItemUI(string id)
        {
            // Returns null when the mode is none or the ID was not shown. IDs rejected by the
            // config check have no dictionary entry.
            IBaseItemUI itemUI = null;
            switch (Mode)
            {
                case ItemMode.Product:
                    if (currentProductIndexDic.ContainsKey(id))
                    {
                        itemUI = currentItemUIs[currentProductIndexDic[id]];
                    }
                    break;
                case ItemMode.OwningItem:
                    if (currentOwningItemIndexDic.ContainsKey(id))
                    {
                        itemUI = currentItemUIs[currentOwningItemIndexDic[id]];
                    }
                    break;
            }
            return itemUI;
        }

        public List<T> GetAllItemUI<T>() where T : IBaseItemUI
        {
            List<T> itemUI = new List<T>();
            for (int i = 0; i < currentItemUIs.Count; i++)
            {
                // The as cast yields a null entry for any card that is not a T, so the result
                // always has the same count as currentItemUIs.
                itemUI.Add(currentItemUIs[i] as T);
            }
            return itemUI;
        }

        public List<IBaseItemUI> GetAllItemUI()
        {
            // Returns the live list. Because the update methods replace the list instead of
            // editing it, a caller's reference stops tracking the grid after the next update.
            // ClearItems, however, empties that same list in place.
            return currentItemUIs;
        }

        /// <summary>
        /// 取得商品資料
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ProductProfile GetProductData(string id)
        {
            if(Mode != ItemMode.Product)
            {
                Debug.LogWarning("列表狀態不為商品模式!");
                return null;
            }
            // The dictionary index also works for currentProductProfiles because both lists get
            // their entries in the same order, starting with the unequip card's null entry.
            if (currentProductIndexDic.ContainsKey(id))
            {
                return currentProductProfiles[currentProductIndexDic[id]];
            }
            return null;
        }

        // 套用horizontal ScrollRect並且設定Scroll到對應位置
        private IEnumerator setScrollRectReposition(bool isCanScroll, float pos)
        {
            // Scrollable grids start with only the right arrow showing. After that, the
            // onScrolling listener keeps the arrows in step with the position.
            if (isCanScroll)
            {
                itemScrollRect.horizontal = true;
                //左往右按鈕隱藏
                leftDirectIcon.enabled = false;
                //右往左按鈕顯示
                rightDirectIcon.enabled = true;
            }
            else
            {
                itemScrollRect.horizontal = false;
                leftDirectIcon.enabled = false;
                rightDirectIcon.enabled = false;
            }
            // Waits one frame before setting the position, so it is applied after the cards and
            // layout changes made this frame.
            yield return null;

            itemScrollRect.horizontalNormalizedPosition = pos;
        }


    }
}
