/*
 * Drives one store item tile from a ProductProfile. RefreshUI binds the profile, fills the name
 * and picture through the abstract setName and setPictureImage overrides, then sets price, lock,
 * ownership, tip, discount and limit state in turn. SetLock, SetOwn and SetTip store their flags
 * on the tile and copy them into the bound profile when one is bound, so both stay in step. The
 * tile subscribes to its ItemUIAnimEvents in Start and unsubscribes in OnDestroy; those events
 * finish the unlock reveal that SetLock starts. ItemHintHandler clears hint and unlock-new flags
 * on tiles, gathers their product ids and reports them through a StoreSystem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public abstract class IBaseItemUI : MonoBehaviour
    {

        /// <summary>
        /// Plays the unlock-new and open sequences in SetLock; FetchUI takes it from
        /// unlockNewContainer. When it is unset, SetLock only toggles containers.
        /// </summary>
        [SerializeField] private Animator AnimatorByUnLock;
        /// <summary>
        /// Source of the two events whose handlers show unlockContainer and hide
        /// unlockNewContainer. FetchUI takes it from unlockNewContainer.
        /// </summary>
        public ItemUIAnimEvents itemUIAnimEvents;

        /// <summary>
        /// 道具是否已装备
        /// </summary>
        public bool IsEquip;
        /// <summary>
        /// 道具是否持有
        /// </summary>
        public bool IsOwning;
        /// <summary>
        /// 道具是否已锁定
        /// </summary>
        public bool IsLock;
        /// <summary>
        /// 道具是否没玩过
        /// </summary>
        public bool IsNew;
        /// <summary>
        /// 道具是否热门
        /// </summary>
        public bool IsHot;
        /// <summary>
        /// 做解锁用，单个道具看的，案了就不解锁，要点完全部道具才算没检视过
        /// </summary>
        public bool UnlockNew;
        /// <summary>
        /// 道具是否有提示
        /// </summary>
        public bool IsHint;

        [SerializeField] protected Toggle toggle;
        [SerializeField] protected GameObject container;//空白节点用
        [SerializeField] protected Image pictureImg;
        /// <summary>
        /// Picture size and position for a tile showing a price; cannotBuyLayout serves the other
        /// states. SetOwn applies either layout's Size only when canBuyLayout.Size is non-zero, and
        /// its Position only when canBuyLayout.Position is non-zero.
        /// </summary>
        [SerializeField] protected Layout canBuyLayout;
        [SerializeField] protected Layout cannotBuyLayout;

        [SerializeField] protected Text nameText;
        [SerializeField] protected GameObject isEquipIcon;
        [SerializeField] protected GameObject isBoughtIcon;

        [SerializeField] protected GameObject isNewIcon;
        [SerializeField] protected GameObject isHotIcon;
        [SerializeField] protected GameObject isHintIcon;

        /// <summary>
        /// 限时倒数标签
        /// </summary>
        [SerializeField]
        protected GameObject isLimitIcon;

        [SerializeField] protected GameObject priceContainer;

        [SerializeField] protected GameObject unlockNewContainer;
        [SerializeField] protected GameObject lockContainer;
        [SerializeField] protected GameObject unlockContainer;

        [SerializeField] protected GameObject normalPriceContainer;
        [SerializeField] protected GameObject discountPriceContainer;
        /// <summary>
        /// One entry per price category. setPrice fills and shows the entry matching the profile's
        /// category and hides the rest; FetchUI fills the texts of indices 0 to 3.
        /// </summary>
        [SerializeField] protected PriceUI[] priceUIs;

        /// <summary>
        /// Bound profile, or null after RefreshUI(string). The setters write their flags into it
        /// only while it is non-null.
        /// </summary>
        [SerializeField] protected ProductProfile data;

        /// <summary>
        /// 放置道具图片的外框
        /// </summary>
        public Image BoxBG;
        /// <summary>
        /// 一般状态时框的图片
        /// </summary>
        public Sprite NormalBGSources;
        /// <summary>
        /// 被按住时框的图片
        /// </summary>
        public Sprite SelectBGSources;

        public Toggle Toggle
        {
            get
            {
                return toggle;
            }
        }

        /// <summary>
        /// ProductID is set by both profile RefreshUI overloads and by SetProductID; ItemID only by
        /// RefreshUI(profile, itemId), RefreshUI(string) and SetID. The parameterless RefreshUI
        /// leaves ItemID as it was.
        /// </summary>
        public string ProductID { get; private set; }
        public string ItemID { get; private set; }

        public string ItemName
        {
            // Reads back whatever text setName last wrote.
            get { return nameText.text; }
        }

        public ProductProfile ProductProfileData
        {
            get { return data; }
        }

        public void Start()
        {
            // The implicit Unity bool check skips an unassigned or destroyed component.
            // Subscribing here makes the unlock reveal's two steps reach this tile's handlers.
            if (itemUIAnimEvents)
            {
                itemUIAnimEvents.OnUnLockOpenOpenSellItemAction += OnUnLockOpenOpenSellItemAction;
                itemUIAnimEvents.OnUnLockOpenCloseUnLockItemAction += OnUnLockOpenCloseUnLockItemAction;
            }
        }
        public void OnDestroy()
        {
            if (itemUIAnimEvents)
            {
                // Removes the same two handlers, so the event component keeps no reference to a
                // destroyed tile.
                itemUIAnimEvents.OnUnLockOpenOpenSellItemAction -= OnUnLockOpenOpenSellItemAction;
                itemUIAnimEvents.OnUnLockOpenCloseUnLockItemAction -= OnUnLockOpenCloseUnLockItemAction;
            }
        }
        #region 裡面內容是否有東西的切換
        /// <summary>
        /// 根據需求決定是否顯示內容
        /// </summary>
        /// <param name="isEmpty"></param>
        public void SwitchEmpty(bool isEmpty)
        {
            // A true argument hides the whole content node, leaving a blank tile.
            this.container.SetActive(!isEmpty);
        }


        public virtual void RefreshUI()
        {
            // Redraws from the profile already bound. Nothing changes when no profile is bound or
            // its ID is null or empty; so after RefreshUI(string) this call does nothing.
            if (this.data == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(this.data.ID))
            {
                return;
            }
            this.ProductID = this.data.ID;

            // Diamond products are named and pictured by their own product ID. Any other type uses
            // the first entry of Items, so such a profile needs at least one item.
            if (this.data.Type == ItemType.Diamond)
            {
                this.setName(this.data, this.data.ID);
                this.setPictureImage(data, this.data.ID);
            }
            else
            {
                this.setName(this.data, this.data.Items[0].ItemID);
                this.setPictureImage(data, this.data.Items[0].ItemID);
            }

            this.setPrice(this.data);
            this.SetLock(data.IsLock, data.UnlockNew);
            // Keeps the tile's current IsEquip. isSale is the inverse of IsOwn, so an unowned
            // product always shows its price.
            this.SetOwn(this.IsEquip, data.IsOwn, !data.IsOwn);
            this.SetTip(data.IsHint, data.IsNew, data.IsHot);
            // Any Discount value other than 100 switches to the discount price texts. For example,
            // 80 shows the discount container and 100 shows the normal one.
            this.SwitchDiscount(data.Discount != 100);
            // Any non-zero TimerEndTime shows the limited-time tag.
            this.SwitchLimit(data.TimerEndTime != 0);
        }

        public virtual void RefreshUI(ProductProfile data, string itemId)
        {
            // Binds a new profile and item id, then redraws like the parameterless overload. It
            // differs in two ways: it does not check the profile or its ID first, and it always
            // clears the equip state.
            this.data = data;
            this.ProductID = data.ID;
            this.ItemID = itemId;

            if (this.data.Type == ItemType.Diamond)
            {
                this.setName(this.data, this.data.ID);
                this.setPictureImage(data, this.data.ID);
            }
            else
            {
                this.setName(this.data, this.data.Items[0].ItemID);
                this.setPictureImage(data, this.data.Items[0].ItemID);
            }

            this.setPrice(this.data);
            this.SetLock(data.IsLock, data.UnlockNew);
            // Passing false for isEquip hides the equip icon whatever IsEquip held before.
            this.SetOwn(false, data.IsOwn, !data.IsOwn);
            this.SetTip(data.IsHint, data.IsNew, data.IsHot);
            this.SwitchDiscount(data.Discount != 100);
            this.SwitchLimit(data.TimerEndTime != 0);
        }
        protected abstract void setName(ProductProfile data,string itemId);
        /// <summary>
        /// Shows only the name and picture of an owned item, with no profile: afterwards data is
        /// null. Later SetLock, SetOwn and SetTip calls then only change the tile, and the
        /// parameterless RefreshUI returns early.
        /// </summary>
        public void RefreshUI(string itemId)
        {
            ItemID = itemId;
            setName(null, itemId);
            setPictureImage(null, itemId);
            data = null;
        }

        protected abstract void setPictureImage(ProductProfile data, string itemId);
        public void SetProductID(string id)
        {
            this.ProductID = id;
        }
        public void SetID(string itemId)
        {
            this.ItemID = itemId;
        }
        /// <summary>
        /// Picks one of three states. Locked shows only lockContainer. Unlocked but not yet viewed
        /// shows only unlockNewContainer and restarts its animation. Unlocked and viewed either
        /// plays the open animation or, without playUnlockAnim, shows unlockContainer directly.
        /// </summary>
        public void SetLock(bool islock, bool unlockNew, bool playUnlockAnim = false)
        {
            IsLock = islock;
            UnlockNew = unlockNew;
            // Copying into the profile means a later parameterless RefreshUI redraws the same lock
            // state.
            if(data != null)
            {
                data.IsLock = islock;
                data.UnlockNew = unlockNew;
            }
            if (islock)//未解鎖
            {
                lockContainer.SetActive(true);
                unlockContainer.SetActive(false);
                unlockNewContainer.SetActive(false);
            }
            else if(unlockNew)//解鎖且沒檢視過
            {
                lockContainer.SetActive(false);
                unlockContainer.SetActive(false);
                unlockNewContainer.SetActive(true);
                if (AnimatorByUnLock)
                {
                    // Play with layer -1 and time 0 restarts the "off" state from its start. The
                    // zero-length CrossFade jumps there at once. The IsUnLockIng trigger then
                    // starts the unlock sequence from a known pose, even if the tile was
                    // mid-animation.
                    AnimatorByUnLock.Play("off", -1, 0);
                    AnimatorByUnLock.CrossFade("off", 0);
                    AnimatorByUnLock.SetTrigger("IsUnLockIng");
                }
            }
            else//解鎖
            {
                lockContainer.SetActive(false);
                // unlockContainer is not switched on in this branch. It appears when
                // OnUnLockOpenOpenSellItemAction runs, and unlockNewContainer hides when
                // OnUnLockOpenCloseUnLockItemAction runs.
                if (playUnlockAnim)//解鎖時演示動畫
                {
                    Debug.Log("演出解鎖動畫");
                    unlockNewContainer.SetActive(true);
                    if (AnimatorByUnLock)
                    {
                        AnimatorByUnLock.SetTrigger("IsOpen");
                    }
                }
                else//累積解鎖
                {
                    unlockContainer.SetActive(true);
                    unlockNewContainer.SetActive(false);
                }
            }
        }

        public void OnUnLockOpenOpenSellItemAction()
        {
            // Second half of the open reveal started by SetLock: it shows the selling content.
            unlockContainer.SetActive(true);
        }

        public void OnUnLockOpenCloseUnLockItemAction()
        {
            // Ends the reveal by hiding the unlock-new overlay.
            unlockNewContainer.SetActive(false);
        }
        #region 道具是否已獲得
        /// <summary>
        /// 檢視該道具狀態是购买还是已拥有
        /// </summary>
        public virtual void SetBoughtState()
        {
            // The tile of no item (the unequip card) shows no bought icon; an owned item's tile
            // has no profile bound, so the tile's own item id decides.
            if (string.IsNullOrEmpty(ItemID))
            {
                isBoughtIcon.SetActive(false);
            }
            else
            {
                isBoughtIcon.SetActive(true);
            }
        }
        #endregion
        /// <summary>
        /// Branches by priority: equipped, then owned, then on sale, then none. The first three
        /// store their flags first and mirror IsOwn into the profile. Only the on-sale branch shows
        /// the price container and uses canBuyLayout; every other branch uses cannotBuyLayout. From
        /// RefreshUI, isSale is always the inverse of isOwn, so the final branch runs only when a
        /// caller passes both as false.
        /// </summary>
        public void SetOwn(bool isEquip, bool isOwn, bool isSale = false)
        {
            this.IsEquip = isEquip;
            this.IsOwning = isOwn;
            if (data != null)
            {
                data.IsOwn = isOwn;
            }
            if (isEquip)
            {
                isEquipIcon.SetActive(true);

                // An equipped tile lets SetBoughtState decide the bought icon. With an empty
                // ItemID, as on the unequip card, the icon stays hidden.
                SetBoughtState();

                // The guard tests canBuyLayout while the value assigned comes from
                // cannotBuyLayout. A zero canBuyLayout size therefore leaves the picture size
                // untouched.
                if (canBuyLayout.Size != Vector2.zero)
                {
                    pictureImg.rectTransform.sizeDelta = cannotBuyLayout.Size;
                }
                if (canBuyLayout.Position != Vector3.zero)
                {
                    pictureImg.rectTransform.localPosition = cannotBuyLayout.Position;
                }

                priceContainer.SetActive(false);
            }
            else if (isOwn)
            {
                isEquipIcon.SetActive(false);
                isBoughtIcon.SetActive(true);

                if (canBuyLayout.Size != Vector2.zero)
                {
                    pictureImg.rectTransform.sizeDelta = cannotBuyLayout.Size;
                }
                if (canBuyLayout.Position != Vector3.zero)
                {
                    pictureImg.rectTransform.localPosition = cannotBuyLayout.Position;
                }

                priceContainer.SetActive(false);
            }
            else if (isSale)
            {
                // Unowned but for sale: both state icons are hidden and the picture takes the
                // price-showing layout.
                isEquipIcon.SetActive(false);
                isBoughtIcon.SetActive(false);

                if (canBuyLayout.Size != Vector2.zero)
                {
                    pictureImg.rectTransform.sizeDelta = canBuyLayout.Size;
                }
                if (canBuyLayout.Position != Vector3.zero)
                {
                    pictureImg.rectTransform.localPosition = canBuyLayout.Position;
                }

                priceContainer.SetActive(true);
            }
            else
            {
                // Neither owned nor on sale: no icons, no price, and the picture uses the other
                // layout.
                isEquipIcon.SetActive(false);
                isBoughtIcon.SetActive(false);

                if (canBuyLayout.Size != Vector2.zero)
                {
                    pictureImg.rectTransform.sizeDelta = cannotBuyLayout.Size;
                }
                if (canBuyLayout.Position != Vector3.zero)
                {
                    pictureImg.rectTransform.localPosition = cannotBuyLayout.Position;
                }

                priceContainer.SetActive(false);
            }

        }
        /// <summary>
        /// Stores all three flags but shows at most one icon, by priority hint, new, hot. For
        /// example, (false, true, true) shows only the new icon.
        /// </summary>
        public void SetTip(bool isHint, bool isNew, bool isHot)
        {
            IsHint = isHint;
            IsNew = isNew;
            IsHot = isHot;
            if (data != null)
            {
                data.IsHint = isHint;
                data.IsNew = isNew;
                data.IsHot = isHot;
            }
            // The hint icon wins even when new or hot are also set.
            if (isHint)
            {
                isHintIcon.SetActive(true);
                isNewIcon.SetActive(false);
                isHotIcon.SetActive(false);
            }
            else if (isNew)
            {
                isHintIcon.SetActive(false);
                isNewIcon.SetActive(true);
                isHotIcon.SetActive(false);
            }
            else if (isHot)
            {
                isHintIcon.SetActive(false);
                isNewIcon.SetActive(false);
                isHotIcon.SetActive(true);
            }
            else
            {
                isHintIcon.SetActive(false);
                isNewIcon.SetActive(false);
                isHotIcon.SetActive(false);
            }
        }

        public void SwitchDiscount(bool isDiscount)
        {
            if (isDiscount)
            {
                normalPriceContainer.SetActive(false);
                discountPriceContainer.SetActive(true);
            }
            else
            {
                normalPriceContainer.SetActive(true);
                discountPriceContainer.SetActive(false);
            }
        }

        public void SwitchLimit(bool isLimit)
        {
            isLimitIcon.SetActive(isLimit);
        }
        #endregion

        /// <summary>
        /// 設置道具名稱
        /// </summary>
        /// <param name="text"></param>
        public void setName(string text)
        {
            // Writes the name text directly, bypassing the abstract setName used by RefreshUI.
            nameText.text = text;
        }


        /// <summary>
        /// 設置道具貨幣與价格
        /// </summary>
        /// <param name="data"></param>
        protected void setPrice(ProductProfile data)
        {
            // Every entry whose Category equals the profile's PriceCategory is filled and shown,
            // and all others are hidden. Both the normal and the original text get Price, and the
            // discounted text gets Sale. SwitchDiscount then decides which container is visible.
            for (int i = 0; i < priceUIs.Length; i++)
            {
                if (data.PriceCategory == priceUIs[i].Category)
                {
                    priceUIs[i].NormalPriceText.text = data.Price.ToString();
                    priceUIs[i].OriginPriceText.text = data.Price.ToString();
                    priceUIs[i].DiscountPriceText.text = data.Sale.ToString();
                    priceUIs[i].Toggle(true);
                }
                else
                {
                    priceUIs[i].Toggle(false);
                }
            }
        }
        protected void setPrice2(ProductProfile data)
        {
            // Same as setPrice but driven by PriceCategory2, Price2 and Sale2.
            for (int i = 0; i < priceUIs.Length; i++)
            {
                if (data.PriceCategory2 == priceUIs[i].Category)
                {
                    priceUIs[i].NormalPriceText.text = data.Price2.ToString();
                    priceUIs[i].OriginPriceText.text = data.Price2.ToString();
                    priceUIs[i].DiscountPriceText.text = data.Sale2.ToString();
                    priceUIs[i].Toggle(true);
                }
                else
                {
                    priceUIs[i].Toggle(false);
                }
            }
        }

        [ContextMenu("Init UI")]
        private void initUIinEditor()
        {
            // Context-menu action that hides the content node and every state, price and tag
            // object, giving a blank starting look.
            this.container.SetActive(false);

            this.lockContainer.SetActive(false);
            this.unlockContainer.SetActive(false);
            this.unlockNewContainer.SetActive(false);

            this.priceContainer.SetActive(false);
            this.isEquipIcon.SetActive(false);
            this.isBoughtIcon.SetActive(false);

            this.isHintIcon.SetActive(false);
            this.isNewIcon.SetActive(false);
            this.isHotIcon.SetActive(false);
            this.isLimitIcon.SetActive(false);
        }

        [ContextMenu("FetchUI")]
        private void FetchUI()
        {
            // Context-menu action that wires the serialized references from fixed child paths.
            // Each path except Limit must exist, or the call fails at that lookup. priceUIs must
            // already hold at least four entries.
            toggle = this.gameObject.GetComponent<Toggle>();
            container = this.gameObject.transform.Find("Container").gameObject;

            pictureImg = this.gameObject.transform.Find("Container/SellingContainer/Mask/Picture").GetComponent<Image>();
            nameText = this.gameObject.transform.Find("Container/SellingContainer/NameArea/NameText").GetComponent<Text>();
            isEquipIcon = this.gameObject.transform.Find("Container/StateContainer/EquipContainer").gameObject;
            isBoughtIcon = this.gameObject.transform.Find("Container/SellingContainer/BotArea/Bought").gameObject;
            isNewIcon = this.gameObject.transform.Find("Container/StateContainer/NewContainer").gameObject;
            isHotIcon = this.gameObject.transform.Find("Container/StateContainer/HotContainer").gameObject;
            isHintIcon = this.gameObject.transform.Find("Container/StateContainer/HintContainer").gameObject;

            Transform findObj = this.gameObject.transform.Find("Container/SellingContainer/Limit");
            // The limit tag may sit in either of two places; if neither exists, isLimitIcon keeps
            // its previous value.
            if (findObj != null)
            {
                isLimitIcon = this.gameObject.transform.Find("Container/SellingContainer/Limit").gameObject;
            }
            else
            {
                findObj = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/Limit");
                if (findObj != null)
                    isLimitIcon = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/Limit").gameObject;
            }

            priceContainer = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer").gameObject;

            unlockNewContainer = this.transform.Find("Container/UnLockNewContainer").gameObject;
            lockContainer = this.transform.Find("Container/LockContainer").gameObject;
            unlockContainer = this.transform.Find("Container/SellingContainer").gameObject;

            normalPriceContainer = this.transform.Find("Container/SellingContainer/BotArea/PriceContainer/NormalPriceContainer").gameObject;
            discountPriceContainer = this.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer").gameObject;

            // Index 0 takes the SDCoin texts, 1 Diamond, 2 Cash and 3 DD. Each entry's Category is
            // not set here, so it must match these texts in the inspector.
            priceUIs[0].NormalPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/NormalPriceContainer/SDCoinPriceText").GetComponent<Text>();
            priceUIs[0].OriginPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/SDCoinOriginPriceText").GetComponent<Text>();
            priceUIs[0].DiscountPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/ResultArea/SDCoinDiscountPriceText").GetComponent<Text>();

            priceUIs[1].NormalPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/NormalPriceContainer/DiamondPriceText").GetComponent<Text>();
            priceUIs[1].OriginPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/DiamondOriginPriceText").GetComponent<Text>();
            priceUIs[1].DiscountPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/ResultArea/DiamondDiscountPriceText").GetComponent<Text>();

            priceUIs[2].NormalPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/NormalPriceContainer/CashPriceText").GetComponent<Text>();
            priceUIs[2].OriginPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/CashOriginPriceText").GetComponent<Text>();
            priceUIs[2].DiscountPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/ResultArea/CashDiscountPriceText").GetComponent<Text>();

            priceUIs[3].NormalPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/NormalPriceContainer/DDPriceText").GetComponent<Text>();
            priceUIs[3].OriginPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/DDOriginPriceText").GetComponent<Text>();
            priceUIs[3].DiscountPriceText = this.gameObject.transform.Find("Container/SellingContainer/BotArea/PriceContainer/DiscountPriceContainer/ResultArea/DDDiscountPriceText").GetComponent<Text>();

            BoxBG = this.gameObject.transform.Find("Container/SellingContainer").gameObject.GetComponent<Image>();

            // Both components come from unlockNewContainer, the overlay that SetLock animates.
            AnimatorByUnLock = this.unlockNewContainer.GetComponent<Animator>();
            itemUIAnimEvents = this.unlockNewContainer.GetComponent<ItemUIAnimEvents>();
        }

        [System.Serializable]
        public class PriceUI
        {
            /// <summary>
            /// Links one price category to its three texts. Toggle shows or hides all three
            /// together.
            /// </summary>
            public ProductProfile.PriceType Category;
            public Text NormalPriceText;
            public Text OriginPriceText;
            public Text DiscountPriceText;
            public PriceUI() { }
            public void Toggle(bool active)
            {
                // The three texts are switched as one unit, so a category never shows only part of
                // its price.
                NormalPriceText.gameObject.SetActive(active);
                OriginPriceText.gameObject.SetActive(active);
                DiscountPriceText.gameObject.SetActive(active);
            }
        }

        [System.Serializable]
        public class Layout
        {
            /// <summary>
            /// Picture size and position for one tile state. A zero value in canBuyLayout makes
            /// SetOwn skip that property.
            /// </summary>
            public Vector2 Size;
            public Vector3 Position;
            public Layout() { }
        }
    }

    /// <summary>
    /// 背包提示處理
    /// </summary>
    public class ItemHintHandler
    {
        /// <summary>
        /// Stays null until Init runs; until then CheckViewLogReply does nothing. The two lists
        /// below gather product ids until a send succeeds.
        /// </summary>
        private StoreSystem storeSystem;
        //檢視提示List
        private List<string> viewHintList = new List<string>();
        //解鎖檢視List
        private List<string> viewUnlockNewList = new List<string>();

        public ItemHintHandler() { }

        /// <summary>
        /// Must run before CheckViewLogReply for any log to be sent.
        /// </summary>
        public void Init(StoreSystem storeSystem)
        {
            this.storeSystem = storeSystem;
        }

        //觸發提示
        public void TriggerHint(IBaseItemUI productUI)
        {
            // Clears at most one flag per call, and unlock-new takes priority over hint. Because
            // the flag is cleared, a second trigger on the same tile adds nothing, unless the flag
            // has been set again meanwhile.
            if (productUI.UnlockNew)
            {
                // Passing playUnlockAnim true on an unlocked tile plays the open reveal as the
                // unlock-new state is dropped; IsLock is left as it was.
                productUI.SetLock(productUI.IsLock, false, true);
                viewUnlockNewList.Add(productUI.ProductID);
            }
            else if (productUI.IsHint)
            {
                // Only the hint is cleared, so SetTip now shows the new or hot icon if either is
                // set.
                productUI.SetTip(false, productUI.IsNew, productUI.IsHot);
                viewHintList.Add(productUI.ProductID);
            }
        }


        //檢查並回送檢視log
        public void CheckViewLogReply()
        {
            // Sends the hint ids and the unlock ids as separate requests, each only when its list
            // has entries. With both lists empty, nothing is sent or subscribed.
            if (storeSystem != null)
            {
                if (viewHintList.Count > 0 || viewUnlockNewList.Count > 0)
                {
                    // The response handler is added whenever either list has entries to send.
                    storeSystem.OnSetViewLogReplyResponse += onSetViewLogReplyResponse;
                }
                if (viewHintList.Count > 0)
                {
                    // The list itself is passed to StoreSystem, and it is cleared only after a
                    // successful response.
                    storeSystem.SendSetViewLogReply(ViewType.Hint, viewHintList);
                }
                if (viewUnlockNewList.Count > 0)
                {
                    storeSystem.SendSetViewLogReply(ViewType.Unlock, viewUnlockNewList);
                }
            }
        }
        private void onSetViewLogReplyResponse(bool success)
        {
            // The handler removes itself on the first response that arrives. If that response
            // succeeds, both lists are cleared, even when both were sent. If it fails, the ids are
            // kept and go out again on the next call, together with any new ones.
            storeSystem.OnSetViewLogReplyResponse -= onSetViewLogReplyResponse;
            if (success)
            {
                viewHintList.Clear();
                viewUnlockNewList.Clear();
            }
        }
    }
}
