/*
 * Shows a VIP card product together with the player's current VIP level badge. Only the overload
 * that takes data does any work, and the parameterless RefreshUI is empty, so a redraw needs the
 * data passed again. After price, own state, name, picture and discount are set, SetVIP hides the
 * badge at level 0. At any other level it shows the badge and picks its sprite by using the level
 * as an index into spriteVIPNum.
 */
namespace VeldaNo
{
    using ValriZo;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class VIPProductUI : IBaseItemUI
    {
        [SerializeField]
        private GameObject VIPObj;
        [SerializeField]
        private Image VIPImg;
        [SerializeField]
        private List<Sprite> spriteVIPNum = new List<Sprite>();

        public override void RefreshUI()
        {
        }

        public override void RefreshUI(ProductProfile data, string itemId)
        {
            this.data = data;
            this.SetProductID(data.ID);
            this.SetID(itemId);
            this.setPrice(data);
            this.SetOwn(false, false, true);
            this.setName(data, itemId);
            this.setPictureImage(data, itemId);
            this.SwitchDiscount(this.data.Discount != 100);
            this.SetVIP();
        }

        protected override void setName(ProductProfile data, string itemID)
        {
            this.nameText.text = string.Format(UIConfigMgr.Inst.VIPCardConfig.GetName(itemID), data.Items[0].ItemCount);
        }

        protected override void setPictureImage(ProductProfile data, string itemID)
        {
            // The base class's OnUnLockOpenOpenSellItemAction runs on every picture update, before
            // the icon is looked up.
            base.OnUnLockOpenOpenSellItemAction();
            Sprite sprite = UIConfigMgr.Inst.VIPCardConfig.GetIcon<Sprite>(itemID);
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

        private void SetVIP()
        {
            if (DataMgr.Inst.VIPInfoData.Lv == 0)
            {
                this.VIPObj.SetActive(false);
            }
            else
            {
                this.VIPObj.SetActive(true);
                // Levels at or past the end of the list keep the previous sprite. For example,
                // with 10 sprites, level 10 shows the badge but leaves VIPImg unchanged.
                if (DataMgr.Inst.VIPInfoData.Lv < this.spriteVIPNum.Count)
                {
                    this.VIPImg.sprite = this.spriteVIPNum[DataMgr.Inst.VIPInfoData.Lv];
                }
            }
        }
    }
}
