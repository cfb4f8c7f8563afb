/*
 * Drives a photo frame store window, previewing the selected frame's sprite and name from the
 * photo frame config. Behind the frame it shows the player's avatar icon from the PC config,
 * positioned by avatar id from a fixed table. An empty id stands for the built-in default frame,
 * both when previewing and when labelling the default list item. Showing the window activates the
 * role object, and hiding it clears the preview and deactivates that object.
 */
using ValriZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace VeldaNo
{
    public class HeadBoxStoreUIHandler : IBaseStoreUIHandler
    {
        [SerializeField]
        LayoutElement MiddleArea;

        [SerializeField]
        LayoutElement DownArea;

        [SerializeField]
        Image ViewImg;

        [SerializeField]
        UnityEngine.GameObject RoleObj;

        [SerializeField]
        Image RoleImg;

        [SerializeField]
        Text ViewName;

        /// <summary>
        /// Config key of the default photo frame, used wherever the item id is empty.
        /// </summary>
        const string Default = "Default_PhotoFrame_default";

        /// <summary>
        /// Local positions for the role image keyed by avatar ID, filled in Start. An ID that is
        /// not in the table leaves the image where it was.
        /// </summary>
        Dictionary<string, UnityEngine.Vector2> ImgPosDic = new Dictionary<string, UnityEngine.Vector2>();
        // Use this for initialization
        void Start () {
            ImgPosDic.Add("boy_a", new UnityEngine.Vector2(0f, -345f));
            ImgPosDic.Add("boy_b", new UnityEngine.Vector2(-24f, -324f));
            ImgPosDic.Add("boy_c", new UnityEngine.Vector2(77f, -353f));
            ImgPosDic.Add("boy_d", new UnityEngine.Vector2(53f, -405f));
            ImgPosDic.Add("girl_a", new UnityEngine.Vector2(-30f, -282f));
            ImgPosDic.Add("girl_b", new UnityEngine.Vector2(15.5f, -276f));
            ImgPosDic.Add("girl_c", new UnityEngine.Vector2(3.8f, -333f));
            ImgPosDic.Add("girl_d", new UnityEngine.Vector2(3.8f, -333f));
        }

        protected override void SetDefaultItem()
        {
            IBaseItemUI item = null;
            item = productUIList.GetItemUI(string.Empty);
            if (item)
            {
                // Names the empty-id item after the default frame, and its owned state follows
                // whether it is the equipped item.
                item.setName(configHandler().GetName(Default));

                if (item != curEquipingItemUI)
                    item.SetOwn(false, true);
                else
                    item.SetOwn(true, true);
            }
        }

        protected override BaseUIConfigHandler configHandler()
        {
            return ISingleton< UIConfigMgr >.Inst.PhotoFrameConfig;
        }

        protected override void changePreviewItem(string id)
        {
            var spr = configHandler().GetResource<UnityEngine.Sprite>(id, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Default;
                spr = configHandler().GetResource<UnityEngine.Sprite>(id, string.Empty);
            }
            if (spr != null)
            {
                ViewImg.sprite = spr;
                ViewImg.enabled = true;
                ViewImg.SetNativeSize();
            }
            else
            {
                ViewImg.enabled = false;
            }
            ViewName.text = configHandler().GetName(id);
            // The role icon is looked up in the PC config under the avatar's icon name. If no
            // sprite is found, the image is cleared and hidden.
            spr = ISingleton<UIConfigMgr>.Inst.PcConfig.GetResource<UnityEngine.Sprite>(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.GetIconName(), string.Empty);
            if (spr != null)
            {
                RoleImg.sprite = spr;
                RoleImg.enabled = true;
            }
            else
            {
                RoleImg.sprite = null;
                RoleImg.enabled = false;
            }
            UnityEngine.Vector2 vec = UnityEngine.Vector2.zero;

            // An avatar ID missing from the table keeps the previous position, while "girl_b"
            // moves the role image to (15.5, -276).
            if (ImgPosDic.TryGetValue(ISingleton<DataMgr>.Inst.PlayerProfile.Avatar.ID, out vec))
            {
                RoleImg.transform.localPosition = vec;
            }
        }

        protected override void onshowWindow()
        {
            MiddleArea.enabled = true;
            DownArea.enabled = false;
            RoleObj.SetActive(true);
        }

        protected override void onHideWindow()
        {
            ViewImg.enabled = false;
            ViewName.text = string.Empty;
            RoleObj.SetActive(false);
        }
    }
}
