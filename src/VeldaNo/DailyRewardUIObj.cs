/*
 * Fills one reward row with an item's picture and label. GachaCardObj.SetItemPic is tried first.
 * If it returns false, a currency sprite index is chosen (SdCoin 0, Diamond 1, DdCoin 2) and the
 * picture size is reset. The label starts as the item name and gets a type text prefix for items
 * in the UnitCard to NavigatorCard range. It is then formatted with the count for currencies, or
 * gets an xN suffix when the count is above 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class DailyRewardUIObj : MonoBehaviour
    {
        [SerializeField]
        private Image _itemPic;
        [SerializeField]
        private Image _itemBack;
        [SerializeField]
        private AspectRatioFitter _itemFitter;
        [SerializeField]
        private Sprite _ledColorPicBase;
        [SerializeField]
        private Text _itemText;
        [SerializeField]
        private VariableImage _variableImageForCoin;

        public void Set(ItemInfo itemInfo)
        {
            if (!GachaCardObj.SetItemPic(_itemPic, _itemBack, _itemFitter, _ledColorPicBase, itemInfo))
            {
                if (itemInfo.ItemType == ItemType.SdCoin)
                {
                    _variableImageForCoin.ChangeSprite(0, false);
                }
                else if (itemInfo.ItemType == ItemType.DdCoin)
                {
                    _variableImageForCoin.ChangeSprite(2, false);
                }
                else if (itemInfo.ItemType == ItemType.Diamond)
                {
                    _variableImageForCoin.ChangeSprite(1, false);
                }
                else
                {
                    _itemText.text = string.Empty;
                }
                GachaCardObj.SetItemPicSize(_itemPic, _itemFitter);
            }

            _itemText.text = GachaProbObj.GetItemNameStr(itemInfo);

            // This range check relies on the declared order of ItemType between UnitCard and
            // NavigatorCard.
            if (itemInfo.ItemType >= ItemType.UnitCard && itemInfo.ItemType <= ItemType.NavigatorCard)
            {
                var textStr = ValriZo.ISingleton<UIConfigMgr>.Inst.ItemTypeTextConfig.GetText(((int)itemInfo.ItemType).ToString());
                if (!string.IsNullOrEmpty(textStr))
                {
                    _itemText.text = textStr + " " + _itemText.text;
                }
            }

            if (itemInfo.ItemType == ItemType.SdCoin || itemInfo.ItemType == ItemType.DdCoin || itemInfo.ItemType == ItemType.Diamond)
            {
                // For currencies, the label is used as a format string, so any {0} in it takes the
                // count, even a count of 1. Other items show a count only when it is above 1, for
                // example " x3".
                _itemText.text = string.Format(_itemText.text, itemInfo.ItemCount);
            }
            else if (itemInfo.ItemCount > 1)
            {
                _itemText.text += " x" + itemInfo.ItemCount;
            }
        }
    }
}
