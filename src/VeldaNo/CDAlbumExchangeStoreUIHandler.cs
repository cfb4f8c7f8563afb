/*
 * Drives the exchange store page for CD albums: it previews the selected album's artwork and name,
 * and plays its audition track. The window hooks drive it. On show, a coroutine waits for the
 * waiting overlay and then starts audio asset loading. The add-function hook wires the
 * equip-confirm button, and on hide the music stops and the preview is cleared. updateUI picks the
 * product to select, either the one handed over by the store shortcut or the first one. Confirming
 * a switch sends the player back to the regular CD album store with the selected product. A
 * successful purchase flags the CD album sale data to be refetched.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace VeldaNo
{
    public class CDAlbumExchangeStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        private LayoutElement MiddleArea;
        [SerializeField]
        private LayoutElement DownArea;
        [SerializeField]
        private Image ViewImg;
        [SerializeField]
        private Text ViewName;
        [SerializeField]
        private AudioSource Audiosource;

        /// <summary>
        /// Kept in a field so onHideWindow can pass the same delegate instance to RemoveListener; a
        /// fresh lambda would not match the one that was added.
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
            return ValriZo.ISingleton<UIConfigMgr>.Inst.CDConfig;
        }

        /// <summary>
        /// When arriving through the store shortcut with an item ID, this selects the shortcut's
        /// product; otherwise, or on a normal open, it selects the first product.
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

                // Clearing the flag makes the shortcut selection apply once, so later refreshes
                // fall back to selecting the first product.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.IsSwitching = false;
            }
            else
            {
                productUIList.SetSelectFirst();
            }

            StartCoroutine(CR_WaitUpdateItem());
        }

        protected override void changePreviewItem(string id)
        {
            // A missing sprite hides the image instead of showing a stale one from the previous
            // selection.
            var sprite = ISingleton<UIConfigMgr>.Inst.CDConfig.GetResource<Sprite>(id, string.Empty);
            if (sprite != null)
            {
                ViewImg.sprite = sprite;
                ViewImg.enabled = true;
                // Sizes the image to the sprite's own pixel size, because album art is not fitted
                // to a preset rect.
                ViewImg.SetNativeSize();
            }
            else
            {
                ViewImg.enabled = false;
            }
            ViewName.text = ISingleton<UIConfigMgr>.Inst.CDConfig.GetName(id);

            //Name轉BGM
            string bgmType = "bgm" + id.Replace("CDAlbum_bgm", string.Empty) + "_audition";
            // The BGM key comes from the ID: "CDAlbum_bgm07" loses its "CDAlbum_bgm" part to leave
            // "07", which becomes "bgm07_audition".
            ISingletonMono<AudioManager>.Inst.PlayBGM(bgmType, false, false);
        }

        protected override void onshowWindow()
        {
            StartCoroutine(CRLoadAssetInit());

            // Album pages use the middle layout area and turn the bottom one off; the clothing
            // page does the opposite.
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        protected override void onshowWindowAddFun()
        {
            if (equipConfirmBtn)
                equipConfirmBtn.onClick.AddListener(onEquipConfirmAction);
        }

        private System.Collections.IEnumerator CRLoadAssetInit()
        {
            yield return new WaitForEndOfFrame();
            float time = Time.realtimeSinceStartup;
            // Waits until the waiting overlay reports it is showing, checking once per frame and
            // giving up after about one second of real time.
            while (!ISingletonMonoDynamic<WaitingUIHandler>.Inst.IsShowing())
            {
                yield return null;
                if (Time.realtimeSinceStartup - time > 1f)
                    break;
            }
            yield return new WaitForSeconds(0.2f); // 另一個視窗隱藏需要時間
            // Asset loading starts only after the waits above, so it runs behind the waiting
            // overlay.
            ISingletonMono<AudioDataBase>.Inst.LoadAssetInit();
        }

        protected override void onHideWindow()
        {
            // Stops the audition track so it does not keep playing after the window closes.
            ISingletonMono<AudioManager>.Inst.StopBGM(false);

            ViewImg.enabled = false;
            ViewName.text = string.Empty;
            if (equipConfirmBtn && onEquipConfirmAction != null)
                equipConfirmBtn.onClick.RemoveListener(onEquipConfirmAction);
        }

        private void SwitchUI()
        {
            ISingletonMono<PopMsgUIHandler>.Inst.Show(PopMsgUIHandler.PopType.MsgWithYesOrNo,
            string.Format(ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.WorkshopConfig, "exchange_1"),
            ISingleton<UIConfigMgr>.Inst.GetText(UIConfigType.ItemTypeTextConfig, "45")),
            () =>
            {
                // On Yes, switches back from the exchange category to the CDAlbum store, passing
                // the selected product and the ItemID of its first item.
                ISingletonMonoDynamic<GameManager>.Inst.StoreShortcut.SwithchBackFrom(ItemType.CDAlbum, ItemType.Exchange_CDAlbum, selectingProduct, selectingProduct.Items[0].ItemID, string.Empty);
            }, null, 0f);
        }

        public override void OnBuySuccess()
        {
            base.OnBuySuccess();

            // Marks the CD album sale list as stale so the next list request fetches it again
            // rather than using cached data.
            ISingletonMono<DataTimerMgr>.Inst.GetDataTimer(Data.SaleCDAlbum).ShouldRefresh = true;
        }
    }
}
