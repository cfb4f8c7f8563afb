/*
 * Shows a license plate product, setting the name and picture sprite from the license plate
 * config. The image stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
	using ValriZo;
	using UnityEngine;
	using UnityEngine.UI;

	public class CarLicensePlateItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.LicensePlateConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.LicensePlateConfig.GetIcon<Sprite>(itemId);
        }
    }
}
