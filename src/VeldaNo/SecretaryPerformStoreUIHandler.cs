/*
 * Previews items from BonusPerformConfig as a sprite and a name, and relabels the empty-ID default
 * entry with the configured default's name and ownership flags. On show it switches the layout to
 * the middle area; on hide it clears the preview.
 */
using UnityEngine;
using UnityEngine.UI;
namespace VeldaNo
{
    public class SecretaryPerformStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField] private LayoutElement MiddleArea;
        [SerializeField] private LayoutElement DownArea;
        [SerializeField]
        private Image ViewImg;
        [SerializeField]
        private Text ViewName = null;
        private const string Default = "extra_performance_01";

        protected override BaseUIConfigHandler configHandler()
        {
            return ValriZo.ISingleton<UIConfigMgr>.Inst.BonusPerformConfig;
        }

        /// <summary>
        /// The default entry is always shown as owned, and it is flagged equipped only when it is
        /// the base class's equipped entry.
        /// </summary>
        protected override void SetDefaultItem()
        {
            IBaseItemUI temp = null;
            //美女开场默认档名称替换

            temp = productUIList.GetItemUI(string.Empty);

            if (temp)
            {
                temp.setName(ValriZo.ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetName(Default));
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
        /// An empty id falls back to Default for both the sprite and the name. A missing sprite
        /// hides the image but still sets the name, and SetNativeSize sizes the image to its
        /// sprite.
        /// </summary>
        protected override void changePreviewItem(string id)
        {
            Sprite texture = ValriZo.ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetResource<Sprite>(id);
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                texture = ValriZo.ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetResource<Sprite>(id);
            }
            if (texture != null)
            {
                ViewImg.sprite = texture;
                ViewImg.enabled = true;
                ViewImg.SetNativeSize();            }
            else
            {
                ViewImg.enabled = false;
            }
            ViewName.text = ValriZo.ISingleton<UIConfigMgr>.Inst.BonusPerformConfig.GetName(id);
        }

        /// <summary>
        /// Enables the middle area's layout element and disables the lower one.
        /// </summary>
        protected override void onshowWindow()
        {
            MiddleArea.enabled = true;
            DownArea.enabled = false;
        }

        protected override void onHideWindow()
        {            
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
        }
    }
}
