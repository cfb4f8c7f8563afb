/*
 * Fills one purchase panel with an icon and name looked up by id in a caller-supplied config
 * handler, an owned-count label, a selected-quantity label and a price block. SetPrice first picks
 * the normal or the discount price container through SwitchDiscount. It then shows the price
 * entries whose category matches the product and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class BufferBuyUIHandler : MonoBehaviour
    {
        [SerializeField]
        private Image Img;
        [SerializeField]
        private Text Name;
        [SerializeField]
        private Text SelectContent;
        [SerializeField]
        private Text Own;
        [SerializeField]
        protected GameObject normalPriceContainer;
        [SerializeField]
        protected GameObject discountPriceContainer;
        [SerializeField]
        protected IBaseItemUI.PriceUI[] priceUIs;

        public void UpdateOwnCont(int value)
        {
            // The label is the workshop config text under key "50", then " : ", then the count, so
            // a count of 3 ends in " : 3".
            Own.text = UIConfigMgr.Inst.GetText(UIConfigType.WorkshopConfig, "50") + " : " + value.ToString();
        }

        public void SetInfo(BaseUIConfigHandler configHandler, string id)
        {
            Img.sprite = configHandler.GetIcon<Sprite>(id);
            Name.text = configHandler.GetName(id);
        }

        public void SwitchDiscount(bool isDiscount)
        {
            if (isDiscount == true)
            {
                this.normalPriceContainer.SetActive(false);
                this.discountPriceContainer.SetActive(true);
            }
            else
            {
                this.normalPriceContainer.SetActive(true);
                this.discountPriceContainer.SetActive(false);
            }
        }

        public void SetPrice(ProductProfile data)
        {
            // Any Discount other than 100 shows the discount container, and exactly 100 shows the
            // normal one.
            this.SwitchDiscount(data.Discount != 100);
            for (int i = 0; i < this.priceUIs.Length; i++)
            {
                if (data.PriceCategory == this.priceUIs[i].Category)
                {
                    // Normal and origin texts both receive Price, while the discount text receives
                    // Sale, so whichever container is active shows matching values. If several
                    // entries share the category, all of them are shown.
                    this.priceUIs[i].NormalPriceText.text = data.Price.ToString();
                    this.priceUIs[i].OriginPriceText.text = data.Price.ToString();
                    this.priceUIs[i].DiscountPriceText.text = data.Sale.ToString();
                    this.priceUIs[i].Toggle(true);
                }
                else
                {
                    this.priceUIs[i].Toggle(false);
                }
            }
        }

        public void SetSelectContent(int value)
        {
            SelectContent.text = value.ToString();
        }
    }
}
