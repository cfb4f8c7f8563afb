/*
 * Runs the store page for exchanging secretary skins. It chooses which product is selected on
 * open, previews the skin sprite and name inside a rect taken from inspector values, and offers a
 * button that, after a yes/no popup, switches back through the game manager's store shortcut.
 * updateUI consumes the shortcut's IsSwitching flag, onshowWindow lays out the preview image, and
 * the show and hide hooks add and remove the equip-confirm listener as a pair.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
    public class SecretarySkinExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        /// <summary>
        /// Preview placement packed in one vector: x and y are the image's local position, z and w
        /// its width and height.
        /// </summary>
        [SerializeField]
        private Vector4 Rect;
        /// <summary>
        /// Aspect ratio handed to aspectRatioFitter each time the window is shown.
        /// </summary>
        [SerializeField]
        private float WHRatio;
        [SerializeField]
        private AspectRatioFitter aspectRatioFitter;

        [SerializeField]
        LayoutElement MiddleArea;
        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Image ViewImg;
        [SerializeField]
        Text ViewName;

        /// <summary>
        /// Preview id that changePreviewItem uses when given a null or empty id.
        /// </summary>
        private const string Default = "SG_A00";

        /// <summary>
        /// Kept so the same delegate instance can be removed on hide; RemoveListener only matches
        /// the instance that was added.
        /// </summary>
        private UnityAction onEquipConfirmAction;

        // Use this for initialization
        private void Start()
        {
            // 佈署 事件
            onEquipConfirmAction = () => SwitchUI();
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig;
        }

        public override void updateUI()
        {
            // 更新列表
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                // A shortcut with an item id selects by its ProductProfile.ID; otherwise the first
                // product is selected.
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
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

            StartCoroutine(CR_WaitUpdateItem());
        }

        protected override void SetDefaultItem()
        { }

        protected override void changePreviewItem(string id)
        {
            var sprite = ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetResource<Sprite>(id);

            // Empty id falls back to Default, and the sprite is fetched again for that id.
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                sprite = ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetResource<Sprite>(id);
            }

            if (sprite != null)
            {
                ViewImg.sprite = sprite;
                ViewImg.enabled = true;
            }
            else
            {
                // No sprite found: the image is hidden rather than showing the previous skin.
                ViewImg.enabled = false;
            }

            ViewName.text = ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetName(id);
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = false;
            DownArea.enabled = true;
            ViewImg.rectTransform.localPosition = Vector3.zero;
            ViewImg.rectTransform.sizeDelta = Vector2.zero;
            // Example: Rect (10, 20, 300, 400) puts the image at local position (10, 20) with
            // sizeDelta (300, 400).
            var pos = new Vector2(Rect.x, Rect.y);
            ViewImg.rectTransform.localPosition = pos;
            var size = new Vector2(Rect.z, Rect.w);
            ViewImg.rectTransform.sizeDelta = size;
            // Applied after the size is set, so the fitter sizes the image from the new rect.
            aspectRatioFitter.aspectRatio = WHRatio;
        }

        protected override void onshowWindowAddFun()
        {
            // 佈署 事件
            if (equipConfirmBtn)
            {
                // Added on every show and removed on every hide, so one click triggers SwitchUI
                // only once.
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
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
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "64")),
                () =>
                {
                    // Called only when the player confirms; hands the shortcut both skin item
                    // types, the selected product and its first item id.
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.SecretarySkin, ItemType.Exchange_SecretarySkin,
                    selectingProduct, selectingProduct.Items[0].ItemID, string.Empty);
                }
            );
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Base purchase handling first, then the secretary skin sale data is flagged for
            // refresh.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleSecretarySkin).ShouldRefresh = true;
        }
    }

}
