/*
 * Shows a clothing product whose name and icon are looked up in the PC config under the name the
 * player's avatar maps the item id to, not under the raw id. SetBoughtState turns on the bought
 * icon, and a missing icon disables the image.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class ClothingProductUI : IBaseItemUI
    {
        public override void SetBoughtState()
        {
            this.isBoughtIcon.SetActive(true);
        }

        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = UIConfigMgr.Inst.PcConfig.GetName(DataMgr.Inst.PlayerProfile.Avatar.GetClothingIdName(itemID));
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            Sprite sprite = UIConfigMgr.Inst.PcConfig.GetIcon<Sprite>(DataMgr.Inst.PlayerProfile.Avatar.GetClothingIdName(itemID));
            if (sprite != null)
            {
                this.pictureImg.sprite = sprite;
                this.pictureImg.enabled = true;
            }
            else
            {
                this.pictureImg.enabled = false;
            }
        }
    }
}
