/*
 * Store page for exchanging wings; IBaseStoreUIHandler drives it through these overrides, and the
 * preview fits the chosen wing to the showroom car through AppCarMgr. Showing starts the showroom
 * camera coroutine for the wing. The confirm listener, added on show and removed on hide, opens a
 * yes/no popup whose yes branch switches back through StoreShortcut with the selected product's
 * first item and the filter's car id. updateUI waits for the end of the frame, applies a pending
 * shortcut once or picks the first product, then updates list state. A purchase flags the wing
 * sale data for refresh.
 */
namespace VeldaNo
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class WingExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;
        /// <summary>
        /// One stored delegate, so the removal on hide matches the addition on show.
        /// </summary>
        private UnityAction onEquipConfirmAction;

        private void Start()
        {
            this.onEquipConfirmAction = delegate {
                this.SwitchUI();
            };
        }

        public override void updateUI()
        {
            base.StartCoroutine(this.CR_updateui());
        }

        private IEnumerator CR_updateui()
        {
            yield return new WaitForEndOfFrame();
            if (ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching)
            {
                if (!string.IsNullOrEmpty(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ItemID))
                {
                    // A shortcut with an item id selects its product by ProductProfile.ID;
                    // otherwise the first product is taken.
                    this.productUIList.SetAssignItem(ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.ProductProfile.ID, true);
                }
                else
                {
                    this.productUIList.SetSelectFirst();
                }
                // Cleared so the shortcut selection happens only once.
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                this.productUIList.SetSelectFirst();
            }
            this.updateItemListState();
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.WingConfig;
        }

        protected override void changePreviewItem(string id)
        {
            // Fits the previewed wing to the showroom car and shows its configured name.
            ValriZo.ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Wing, id);
            this.ViewName.text = this.configHandler().GetName(id);
        }

        protected override void onshowWindow()
        {
            base.StartCoroutine(ValriZo.ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Wing));
        }

        protected override void onshowWindowAddFun()
        {
            if (this.equipConfirmBtn)
            {
                this.equipConfirmBtn.onClick.AddListener(this.onEquipConfirmAction);
            }
        }

        protected override void onHideWindow()
        {
            // Empties the name label before the confirm listener comes off.
            this.ViewName.text = string.Empty;
            if (this.equipConfirmBtn && this.onEquipConfirmAction != null)
            {
                this.equipConfirmBtn.onClick.RemoveListener(this.onEquipConfirmAction);
            }
        }

        private void SwitchUI()
        {
            string[] param = new string[] { ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "24") };
            ValriZo.ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo, string.Format(ValriZo.ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"), param), delegate {
                // Sends the wing type, its exchange type, the selected product, its first item's
                // ItemID and the filter's car id.
                ValriZo.ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.Wing, ItemType.Exchange_Wing, this.selectingProduct, this.selectingProduct.Items[0].ItemID, base.FilterselectCarUI.RecentSelectingCarId);
            }, null, 0f);
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();
            // Marks the wing sale data for refresh once the base purchase handling has run.
            ValriZo.ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleWing).ShouldRefresh = true;
        }
    }
}
