/*
 * One product tile in a store list. It shows a logo, a name and either a coin or a diamond price,
 * plus overlays for the locked and bought states. Its Toggle can join a ToggleGroup so that only
 * one tile is selected at a time. RefreshUI must run before SetIsBought, because it stores the
 * price type that decides which price text SetIsBought hides or restores. IsLock, IsBought and
 * IsEmpty have private setters and change only through their Set methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VeldaNo
{
    public class CarProductInfoHandler : MonoBehaviour
    {
        public bool IsLock { get; private set; }

        public bool IsBought { get; private set; }
        [SerializeField]
        private GameObject infoContainer;
        [SerializeField]
        private Image logoImg;
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text coinPriceText;
        [SerializeField]
        private Text diamondPriceText;

        [SerializeField]
        private GameObject boughtObj;
        [SerializeField]
        private GameObject unlockObj;
        [SerializeField]
        private GameObject lockObj;
        [SerializeField]
        private Toggle toggle;


        public string ProductID;
        public string ItemID;
        public int ProductIndex;
        public CarInfo.StyleType Style;
        public ProductProfile ProductInfo;
        public bool IsEmpty { get; private set; }

        private ProductProfile.PriceType priceType;
        private UnityEngine.Events.UnityAction<bool> onToggle;
        /// <summary>
        /// An empty tile hides its content and cannot be toggled; passing false restores both.
        /// </summary>
        public void SetEmptyInfo(bool isEmpty)
        {
            this.IsEmpty = isEmpty;

            if (isEmpty)
            {  
                this.toggle.interactable = false;
                infoContainer.SetActive(false);
            }
            else
            {
                this.toggle.interactable = true;
                infoContainer.SetActive(true);
            }

        }
        public void RefreshUI(Sprite logoSp, string name, ProductProfile.PriceType priceType, int price)
        {
            this.priceType = priceType;
            this.logoImg.sprite = logoSp;
            this.nameText.text = name;

            // Only the text for the given price type is shown. A price type other than SDCoin or
            // Diamond leaves both texts as they were.
            switch (priceType)
            {
                case ProductProfile.PriceType.SDCoin:
                    this.diamondPriceText.gameObject.SetActive(false);
                    this.coinPriceText.gameObject.SetActive(true);
                    this.coinPriceText.text = price.ToString();
                    break;
                case ProductProfile.PriceType.Diamond:
                    this.coinPriceText.gameObject.SetActive(false);
                    this.diamondPriceText.gameObject.SetActive(true);
                    this.diamondPriceText.text = price.ToString();
                    break;
            }

        }
        /// <summary>
        /// The previous listener is kept in onToggle and removed first, so calling this again
        /// replaces the callback instead of adding a second one.
        /// </summary>
        public void SetToggleAction(ToggleGroup group, UnityEngine.Events.UnityAction<bool> onToggle)
        {
            if (this.onToggle != null)
                this.toggle.onValueChanged.RemoveListener(this.onToggle);
            this.toggle.onValueChanged.AddListener(onToggle);
            this.toggle.group = group;
            this.onToggle = onToggle;

        }
        public void SetIsLock(bool isLock)
        {
            this.IsLock = isLock;

            // lockObj and unlockObj are always set opposite to each other.
            if (isLock)
            {
                this.lockObj.SetActive(true);
                this.unlockObj.SetActive(false);
            }
            else
            {
                this.lockObj.SetActive(false);
                this.unlockObj.SetActive(true);
            }

        }
        public void SetIsBought(bool isBought)
        {
            this.IsBought = isBought;

            if (isBought)
            {
                this.boughtObj.SetActive(true);
                // Uses the price type saved by the last RefreshUI call; before any call it is the
                // enum's default value.
                switch (priceType)
                {
                    case ProductProfile.PriceType.SDCoin:
                        this.coinPriceText.gameObject.SetActive(false);
                        break;
                    case ProductProfile.PriceType.Diamond:
                        this.diamondPriceText.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                this.boughtObj.SetActive(false);
                switch (priceType)
                {
                    case ProductProfile.PriceType.SDCoin:
                        this.coinPriceText.gameObject.SetActive(true);
                        break;
                    case ProductProfile.PriceType.Diamond:
                        this.diamondPriceText.gameObject.SetActive(true);
                        break;
                }
            }
        }
        public void SwitchToggle(bool isOn)
        {
            // Does nothing when the toggle has no group. Every toggle in the group is switched off
            // first and then this one is set, so passing false leaves the whole group unselected.
            if (this.toggle != null && this.toggle.group != null)
            {
                this.toggle.group.SetAllTogglesOff();
                toggle.isOn = isOn;
            }
        }
    }
}
