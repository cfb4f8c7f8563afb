/*
 * Runs the photo-frame exchange page of the store and previews the chosen frame as a sprite over
 * the player's avatar image. Start creates the confirm delegate and the avatar offset table.
 * onshowWindowAddFun attaches that delegate to the equip confirm button and onHideWindow detaches
 * it, so both calls must use the same instance. updateUI picks the product to select, honouring a
 * pending store shortcut once, and then starts CR_WaitUpdateItem. changePreviewItem fills the
 * frame sprite, its name and the avatar's sprite and position, and a confirmed SwitchUI popup
 * hands the selection back to the photo-frame page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VeldaNo;

namespace VeldaNo
{
    public class HeadBoxExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        LayoutElement MiddleArea;

        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Image ViewImg;

        [SerializeField]
        GameObject RoleObj;
        [SerializeField]
        Image RoleImg;

        [SerializeField]
        Text ViewName;

        const string Default = "Default_PhotoFrame_default";

        /// <summary>
        /// Kept in a field so RemoveListener gets the very delegate that AddListener was given; a
        /// new lambda would not match, and the listener would stay attached.
        /// </summary>
        UnityAction onEquipConfirmAction;

        /// <summary>
        /// Local positions for RoleImg, keyed by avatar ID; an avatar that is not listed leaves
        /// RoleImg where it already was.
        /// </summary>
        Dictionary<string, Vector2> ImgPosDic = new Dictionary<string, Vector2>();

        void Start()
        {
            onEquipConfirmAction = () =>
            {
                SwitchUI();
            };

            // Add throws on a repeated key, so this table can only be filled once per instance;
            // girl_c and girl_d share one offset.
            ImgPosDic.Add("boy_a", new Vector2(0, -345));
            ImgPosDic.Add("boy_b", new Vector2(-24, -324));
            ImgPosDic.Add("boy_c", new Vector2(77, -353));
            ImgPosDic.Add("boy_d", new Vector2(53, -405));
            ImgPosDic.Add("girl_a", new Vector2(-30, -282));
            ImgPosDic.Add("girl_b", new Vector2(15.5f, -276));
            ImgPosDic.Add("girl_c", new Vector2(3.8f, -333));
            ImgPosDic.Add("girl_d", new Vector2(3.8f, -333));
        }

        protected override void SetDefaultItem()
        {

        }

        protected override BaseUIConfigHandler configHandler()
        { 
            return ValriZo.ISingleton<UIConfigMgr>.Inst.PhotoFrameConfig;
        }

        public override void updateUI()
        {
            // A pending shortcut that carries an item ID selects its product; otherwise the first
            // product is selected. The flag is cleared either way, so later refreshes select the
            // first product.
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
            // The follow-up work runs in CR_WaitUpdateItem, which starts only after a product has
            // been selected.
            StartCoroutine(CR_WaitUpdateItem());
        }

        protected override void changePreviewItem(string id)
        {
            // For a null or empty id, the sprite is looked up again under Default, so the sprite
            // and the name both come from that fallback entry.
            Sprite resource = configHandler().GetResource<Sprite>(id);
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                resource = configHandler().GetResource<Sprite>(id);
            }

            if (resource != null)
            {
                ViewImg.sprite = resource;
                ViewImg.enabled = true;
                // Resizes the image to the new sprite's own pixel size.
                ViewImg.SetNativeSize();
            }
            else
            {
                // With no sprite the image is hidden, but the name below is still set for the same
                // id.
                ViewImg.enabled = false;
            }
            ViewName.text = configHandler().GetName(id);

            // The avatar sprite depends only on the player's current avatar, not on id.
            resource = ValriZo.ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<Sprite>(ValriZo.ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetIconName());
            if (resource != null)
            {
                RoleImg.sprite = resource;
                RoleImg.enabled = true;
            }
            else
            {
                RoleImg.sprite = null;
                RoleImg.enabled = false;
            }
            Vector2 pos = Vector2.zero;
            // Example: avatar ID boy_b sets localPosition to (-24, -324, 0), while an unlisted ID
            // leaves the position unchanged.
            if (ImgPosDic.TryGetValue(ValriZo.ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.ID, out pos))
            {
                RoleImg.transform.localPosition = pos;
            }
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = true;
            DownArea.enabled = false;

            RoleObj.SetActive(true);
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
            // Clears the preview so the next show does not start with the last frame still
            // displayed.
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
            RoleObj.SetActive(false);
            // The null check covers a hide that arrives before Start has built the delegate.
            if (equipConfirmBtn && onEquipConfirmAction != null)
            {
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
            }
        }

        void SwitchUI()
        {
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(
                PopMsgUIHandler.PopType.MsgWithYesOrNo,
                string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"), ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "73")),
                () =>
                {
                    // Items[0] must exist; the first item's ID is sent back with the product to
                    // the photo-frame page.
                    ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.PhotoFrame, ItemType.Exchange_PhotoFrame, selectingProduct, selectingProduct.Items[0].ItemID);
                });

        }
        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Flags the SalePhotoFrame data timer for refresh after the base purchase handling has
            // run.
            ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SalePhotoFrame).ShouldRefresh = true;
        }
    }
}
