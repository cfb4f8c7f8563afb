/*
 * Runs the store page for exchanging victory performance items. It chooses which product is
 * selected when the page opens and previews the chosen item's sprite and name. Its button opens a
 * yes/no popup and then sends the player back through the game manager's store shortcut. updateUI
 * reads and clears the shortcut's IsSwitching flag, and the show and hide hooks add and remove the
 * equip-confirm listener as a pair.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;
using ValriZo;

namespace VeldaNo
{
    public class SecretaryPerformExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private LayoutElement MiddleArea;
        [SerializeField]
        private LayoutElement DownArea;

        [SerializeField]
        private Image ViewImg;
        [SerializeField]
        private Text ViewName;

        /// <summary>
        /// Preview id that changePreviewItem falls back to when it is given a null or empty id.
        /// </summary>
        private const string Default = "extra_performance_01";

        /// <summary>
        /// Built once in Start and kept, so that RemoveListener receives the very delegate
        /// AddListener got; a new lambda would not match and the old listener would stay.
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
            return ISingleton<UIConfigMgr>.Inst.BonusPerformConfig;
        }

        public override void updateUI()
        {
            // 更新列表
            if (ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                // With a shortcut item id, selection goes by the shortcut's ProductProfile.ID;
                // without one the list selects its first entry.
                if (!string.IsNullOrEmpty(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    productUIList.SetAssignItem(ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID);
                }
                else
                {
                    productUIList.SetSelectFirst();
                }
                // Cleared so the shortcut steers only one refresh; later refreshes take the else
                // branch and select the first product.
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
            var sprite = ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetResource<Sprite>(id);

            // Empty id: switch to Default and look its sprite up again, so the preview shows the
            // default item instead of a blank.
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                sprite = ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetResource<Sprite>(id);
            }

            if (sprite != null)
            {
                ViewImg.sprite = sprite;
                ViewImg.enabled = true;
                // Sizes the image to the sprite's own pixel size.
                ViewImg.SetNativeSize();
            }
            else
            {
                ViewImg.enabled = false;
            }

            ViewName.text = ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetName(id);
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        protected override void onshowWindowAddFun()
        {
            // 佈署 事件
            if (equipConfirmBtn)
            {
                // Paired with RemoveListener in onHideWindow, so repeated show/hide cycles never
                // stack several SwitchUI calls on one click.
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
                ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "62")),
                () =>
                {
                    // Runs only on yes; passes the regular and exchange item types, the selected
                    // product and its first item id, with an empty last argument.
                    ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.VictoryPerformance, ItemType.Exchange_VictoryPerformance,
                    selectingProduct, selectingProduct.Items[0].ItemID, string.Empty);
                }
            );
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // After the base purchase handling, flags the victory performance sale data for a
            // fresh fetch.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleVictoryPerformance).ShouldRefresh = true;
        }
    }

}
