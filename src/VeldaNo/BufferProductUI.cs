/*
 * Displays a product using the item config of its first item: the name text is formatted with that
 * item's count, and the picture is hidden when no icon sprite exists.
 */
using ValriZo;
using UnityEngine;

namespace VeldaNo
{
    public class BufferProductUI : IBaseItemUI
    {
        protected override void setName(ProductProfile data, string itemID)
        {
            nameText.text = string.Format(ISingleton<UIConfigMgr>.Inst.ItemConfig.GetName(itemID), data.Items[0].ItemCount);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            var sprite = ISingleton<UIConfigMgr>.Inst.ItemConfig.GetIcon<Sprite>(itemID);
            if (sprite != null)
            {
                pictureImg.sprite = sprite;
                pictureImg.enabled = true;
            }
            else
            {
                pictureImg.enabled = false;
            }
        }

        /// <summary>
        /// Does nothing when there is no data or the product ID is empty; ownership is always set
        /// to the fixed SetOwn(false, false, true) state.
        /// </summary>
        public override void RefreshUI()
        {
            if (data == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(data.ID))
            {
                return;
            }

            SetProductID(data.ID);
            SetID(ItemID);
            setName(data, data.Items[0].ItemID);
            setPictureImage(data, data.Items[0].ItemID);
            setPrice(data);

            SetLock(data.IsLock, data.UnlockNew);
            SetOwn(false, false, true);
            SetTip(data.IsHint, data.IsNew, data.IsHot);
            // A discount of 100 shows no discount badge, and a nonzero TimerEndTime shows the
            // limited-time mark.
            SwitchDiscount(data.Discount != 100);
            SwitchLimit(data.TimerEndTime != 0);
        }

        /// <summary>
        /// Stores the given data, then refreshes like the parameterless overload but without its
        /// null and empty-ID checks, so data must be non-null with at least one item.
        /// </summary>
        public override void RefreshUI(ProductProfile data, string itemId)
        {
            this.data = data;
            SetProductID(data.ID);
            SetID(itemId);
            setName(data, data.Items[0].ItemID);
            setPictureImage(data, data.Items[0].ItemID);
            setPrice(data);

            SetLock(data.IsLock, data.UnlockNew);
            SetOwn(false, false, true);
            SetTip(data.IsHint, data.IsNew, data.IsHot);
            SwitchDiscount(data.Discount != 100);
            SwitchLimit(data.TimerEndTime != 0);
        }
    }
}
