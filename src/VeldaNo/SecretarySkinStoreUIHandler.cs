/*
 * Previews items from SecretaryClothesConfig as a sprite and a name, and relabels the empty-ID
 * default entry with the configured default's name and ownership flags. On show it places the
 * preview image using the serialized Rect and aspect ratio; on hide it clears the preview.
 */
using ValriZo;
using SQLite4Unity3d;
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class SecretarySkinStoreUIHandler : IBaseStoreUIHandler
    {
        /// <summary>
        /// Packs the preview image's layout: x and y give its local position, z and w its size.
        /// </summary>
        [SerializeField]
        private Vector4 Rect;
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
        private Text ViewName = null;
        private const string Default = "SG_A00_00";

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig;
        }

        /// <summary>
        /// The default entry is always shown as owned, and it is flagged equipped only when it is
        /// the base class's equipped entry.
        /// </summary>
        protected override void SetDefaultItem()
        {
            IBaseItemUI temp = null;
            //美女服装默认档名称替换

            temp = productUIList.GetItemUI(string.Empty);

            if (temp)
            {
                temp.setName(ValriZo.ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetName(Default));
                if (temp != curEquipingItemUI)
                {
                    temp.SetOwn(false, true, false);
                }
                else
                {
                    temp.SetOwn(true, true, false);
                }
            }
        }

        /// <summary>
        /// An empty id falls back to Default for the sprite and the name. Unlike the perform tab
        /// there is no SetNativeSize, so the image keeps the size set in onshowWindow.
        /// </summary>
        protected override void changePreviewItem(string id)
        {
            Sprite texture = ValriZo.ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetResource<Sprite>(id);
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                texture = ValriZo.ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetResource<Sprite>(id);
            }
            if (texture != null)
            {
                ViewImg.sprite = texture;
                ViewImg.enabled = true;
            }
            else
            {
                ViewImg.enabled = false;
            }
            ViewName.text = ValriZo.ISingleton<UIConfigMgr>.Inst.SecretaryClothesConfig.GetName(id);
        }

        /// <summary>
        /// Example: Rect (0, -50, 400, 600) places the image at (0, -50) with size 400 by 600, and
        /// aspectRatioFitter then applies WHRatio.
        /// </summary>
        protected override void onshowWindow()
        {
            MiddleArea.enabled = false;
            DownArea.enabled = true;
            ViewImg.rectTransform.localPosition = Vector3.zero;
            ViewImg.rectTransform.sizeDelta = Vector2.zero;
            Vector2 positon = new Vector2(Rect.x, Rect.y);
            ViewImg.rectTransform.localPosition = positon;
            Vector2 size = new Vector2(Rect.z, Rect.w);
            ViewImg.rectTransform.sizeDelta = size;            
            aspectRatioFitter.aspectRatio = WHRatio;
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
        }

    }
}
