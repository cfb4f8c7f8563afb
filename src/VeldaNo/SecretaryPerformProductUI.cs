/*
 * Shows a secretary performance product with its name and icon from the bonus perform config,
 * disabling the image when no icon is found. SetBoughtState only turns the bought icon on and
 * leaves the rest of the display as it is.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class SecretaryPerformProductUI : IBaseItemUI
    {
        public override void SetBoughtState()
        {
            this.isBoughtIcon.SetActive(true);
        }

        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = UIConfigMgr.Inst.BonusPerformConfig.GetName(itemID);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            Sprite sprite = UIConfigMgr.Inst.BonusPerformConfig.GetIcon<Sprite>(itemID);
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
