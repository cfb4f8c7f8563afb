/*
 * Shows a CD album product whose name is "No." plus the item id with "CDAlbum_bgm" removed, so
 * "CDAlbum_bgm12" reads "No.12". The icon comes from the CD config, and the image is hidden when
 * no icon is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CDProductUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = "No." + itemID.Replace("CDAlbum_bgm", string.Empty);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            Sprite sprite = UIConfigMgr.Inst.CDConfig.GetIcon<Sprite>(itemID);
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
