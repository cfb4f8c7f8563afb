/*
 * Drives the exchange store page for clothing: it previews the selected outfit's sprite and name
 * inside a view area laid out from serialized rect and ratio values. Preview lookups convert the
 * product ID to a clothing ID name through the player's avatar. When the ID is empty, the avatar's
 * default store product is used instead. On show, the image is placed and sized from Rect and its
 * aspect ratio is set from WHRatio. The add-function hook and onHideWindow add and remove the
 * equip-confirm listener as a pair. Confirming a switch returns the player to the regular clothing
 * store with the selected product, and a successful purchase flags clothing sale data for refetch.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace VeldaNo
{
    public class ClothingExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        /// <summary>
        /// Packs the preview layout: x and y become the image's local position, and z and w become
        /// its sizeDelta (width and height).
        /// </summary>
        [SerializeField]
        private Vector4 Rect;
        /// <summary>
        /// Width-to-height ratio assigned to aspectRatioFitter when the window shows.
        /// </summary>
        [SerializeField]
        private float WHRatio;
        [SerializeField]
        private AspectRatioFitter aspectRatioFitter;

        [SerializeField]
        private LayoutElement MiddleArea;
        [SerializeField]
        private LayoutElement DownArea;
        [SerializeField]
        private Image ViewImg;
        [SerializeField]
        private Text ViewName;

        /// <summary>
        /// Stored so the same instance can be removed later; RemoveListener only matches the
        /// delegate that was added.
        /// </summary>
        private UnityEngine.Events.UnityAction onEquipConfirmAction;

        void Start()
        {
            onEquipConfirmAction = () =>
            {
                SwitchUI();
            };
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.PcConfig;
        }

        /// <summary>
        /// Same selection rule as the CD album page: use the shortcut's product when switching with
        /// an item ID, otherwise select the first product.
        /// </summary>
        public override void updateUI()
        {
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID, true);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }

                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }

            StartCoroutine(CR_WaitUpdateItem());
        }

        /// <summary>
        /// Left empty so the base class does not apply its own default item; changePreviewItem
        /// supplies a fallback when the ID is empty.
        /// </summary>
        protected override void SetDefaultItem()
        {
        }

        protected override void changePreviewItem(string id)
        {
            // The sprite is keyed by the avatar's clothing ID name, not by the product ID itself.
            var sprite = ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id), string.Empty);

            // For an empty ID, both the ID and the sprite are replaced with the avatar's default
            // store product, so the name lookup below also uses the default.
            if (string.IsNullOrEmpty(id))
            {
                id = ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetDefaultStoreProductId();
                sprite = ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<Sprite>(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id), string.Empty);
            }
            if (sprite != null)
            {
                ViewImg.sprite = sprite;
                // SetNativeSize is not called here, because size comes from the Rect layout and
                // the aspect ratio fitter.
                ViewImg.enabled = true;
            }
            else
            {
                ViewImg.enabled = false;
            }
            // The name also comes from the clothing ID name, so it matches the sprite shown.
            ViewName.text = ISingleton<UIConfigMgr>.Inst.PcConfig.GetName(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id));
        }

        protected override void onshowWindow()
        {
            // Clothing uses the bottom layout area; the CD album page uses the middle one.
            MiddleArea.enabled = false;
            DownArea.enabled = true;
            //服飾展示適應視圖
            ViewImg.rectTransform.localPosition = Vector3.zero;
            // Zeroes position and size before the Rect values are applied below.
            ViewImg.rectTransform.sizeDelta = Vector2.zero;

            //用讀表數據去Set畫面 (userdefine),  此資料來源為 : UI_Clothing 的 Rect TAG 值
            Vector2 rectPosition = new Vector2(Rect.x, Rect.y);
            ViewImg.rectTransform.localPosition = rectPosition;
            Vector2 rectSizeDelta = new Vector2(Rect.z, Rect.w);
            // For example, Rect (0, 50, 400, 600) puts the image at (0, 50) with a 400 by 600
            // sizeDelta.
            ViewImg.rectTransform.sizeDelta = rectSizeDelta;
            //用哪個Ratio去Set畫面 (userdefine),  此資料來源為 : UI_Clothing 的 WHRatio TAG 值
            aspectRatioFitter.aspectRatio = WHRatio;
        }

        protected override void onshowWindowAddFun()
        {
            if (equipConfirmBtn)
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
        }

        protected override void onHideWindow()
        {
            // Unlike the CD album page, there is no music to stop; only the preview and the
            // listener are cleared.
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
            if (equipConfirmBtn && onEquipConfirmAction != null)
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
        }

        private void SwitchUI()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
            string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"),
            ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "41")),
            () =>
            {
                // On Yes, switches back from Exchange_Clothing to the Clothing store, carrying the
                // selected product and the ItemID of its first item.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Clothing, ItemType.Exchange_Clothing, selectingProduct, selectingProduct.Items[0].ItemID, string.Empty);
            }, null, 0f);
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();

            // Flags clothing sale data as stale so the store refetches it on the next list
            // request.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleClothing).ShouldRefresh = true;
        }
    }
}
