/*
 * Shows a headlight as a colour swatch: the config's icon string is parsed as an HTML colour and
 * tinted onto the picture, and the name comes from the headlight config.
 */
using ValriZo;
using UnityEngine;

namespace VeldaNo
{
    public class CarHeadLightItemUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemId)
        {
            nameText.text = ISingleton<UIConfigMgr>.Inst.HeadLightConfig.GetName(itemId);
        }

        protected override void setPictureImage(ProductProfile data, string itemId)
        {
            string headLightColors = ISingleton<UIConfigMgr>.Inst.HeadLightConfig.GetIcon(itemId);
            Color tempColor = new Color();
            ColorUtility.TryParseHtmlString(headLightColors, out tempColor);
            pictureImg.color = tempColor;
        }
    }
}
