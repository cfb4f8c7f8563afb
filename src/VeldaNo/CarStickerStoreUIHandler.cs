using ValriZo;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    /// <summary>
    /// Store screen for stickers. The preview goes on the 3D car and the name goes in ViewName.
    /// </summary>
    public class CarStickerStoreUIHandler : IBaseItemStoreUIHandler
    {
        [SerializeField]
        private Text ViewName;

        protected override void init()
        {
            this.itemType = ItemType.Sticker;
        }

        /// <summary>
        /// The sticker part is set on the car immediately for the chosen id. The name comes from
        /// StickerConfig.
        /// </summary>
        protected override void changePreviewItem(string itemId)
        {
            ISingleton<AppCarMgr>.Inst.SetPart(global::ItemType.Sticker, itemId);
            this.ViewName.text = this.configHandler().GetName(itemId);
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.StickerConfig;
        }

        /// <summary>
        /// The camera setup runs as a coroutine and may complete after the item UIs update.
        /// </summary>
        protected override void onShowWindowByItemUIsUpdateBefore()
        {
            base.StartCoroutine(ISingleton<AppCarMgr>.Inst.ShowRoomAndSetCamera(global::ItemType.Sticker));
        }

        protected override void onShowWindowByAfterItemUIsUpdate()
        {
        }

        /// <summary>
        /// The name text is cleared so it does not carry over to other screens.
        /// </summary>
        protected override void onHideWindow()
        {
            this.ViewName.text = string.Empty;
        }
    }
}
