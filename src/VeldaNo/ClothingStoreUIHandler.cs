/*
 * Drives a clothing store window using the PC config. Store product ids are mapped to clothing
 * names through the player's avatar to look up the preview sprite and name, and an empty id stands
 * for the avatar's default store product. On show, the preview image is placed and sized from the
 * serialized Rect and its aspect ratio is set from WHRatio. On hide, the preview is cleared.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaNo
{
    public class ClothingStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        UnityEngine.Vector4 Rect;

        [SerializeField]
        float WHRatio;

        [SerializeField]
        AspectRatioFitter aspectRatioFitter;

        [SerializeField]
        LayoutElement MiddleArea;

        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Image ViewImg;

        [SerializeField]
        Text ViewName;

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton<UIConfigMgr>.Inst.PcConfig;
        }

        /// <summary>
        /// Labels the item registered under an empty id with the default product's clothing name.
        /// It is marked owned only when it is the currently equipped item.
        /// </summary>
        protected override void SetDefaultItem()
        {
            IBaseItemUI item = null;
            item = productUIList.GetItemUI(string.Empty);
            if (item)
            {
                item.setName(ISingleton<UIConfigMgr>.Inst.PcConfig.GetName(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetDefaultStoreProductId())));

                if (item != curEquipingItemUI)
                    item.SetOwn(false, true);
                else
                    item.SetOwn(true, true);
            }
        }

        protected override void changePreviewItem(string id)
        {
            var spr = ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<UnityEngine.Sprite>(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id), string.Empty);
            // An empty id means the default product, so the sprite is looked up again for it,
            // replacing the result of the first lookup made with the empty id.
            if (string.IsNullOrEmpty(id))
            {
                id = ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetDefaultStoreProductId();
                spr = ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<UnityEngine.Sprite>(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id), string.Empty);
            }
            if (spr != null)
            {
                ViewImg.sprite = spr;

                ViewImg.enabled = true;
            }
            else
            {
                ViewImg.enabled = false;
            }
            ViewName.text = ISingleton<UIConfigMgr>.Inst.PcConfig.GetName(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetClothingIdName(id));
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = false;
            DownArea.enabled = true;

            ViewImg.rectTransform.localPosition = UnityEngine.Vector3.zero;
            ViewImg.rectTransform.sizeDelta = UnityEngine.Vector2.zero;
			
            // Rect packs the layout: x,y become the local position and z,w the size delta, so
            // (0,50,400,600) puts the image at (0,50) with a size of 400x600.
            UnityEngine.Vector2 tCenter = new UnityEngine.Vector2(Rect.x,Rect.y);
            ViewImg.rectTransform.localPosition = tCenter;
            UnityEngine.Vector2 tCenter2 = new UnityEngine.Vector2(Rect.z,Rect.w);
            ViewImg.rectTransform.sizeDelta = tCenter2;
            aspectRatioFitter.aspectRatio = WHRatio;
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
        }
    }
}
