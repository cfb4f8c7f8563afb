/*
 * Shows a tachometer style product, setting the name and picture sprite from the tachometer style
 * config. The image stays enabled even when no sprite is found.
 */
namespace VeldaNo
{
    using ValriZo;
    using UnityEngine;
    using UnityEngine.UI;

    public class CarTachometerStyleItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            this.nameText.text = UIConfigMgr.Inst.TachometerStyleConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            this.pictureImg.sprite = UIConfigMgr.Inst.TachometerStyleConfig.GetIcon<Sprite>(itemId);
        }
    }
}
