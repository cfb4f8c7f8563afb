/*
 * Fills a player info panel with text: the name, the currencies and a rich-text list of cars with
 * their levels. One RefreshUI overload takes loose values and sets only the name, coin and diamond
 * texts. The other takes a PlayerProfile and also fills the DD coin, player level, VIP level and
 * VIP point texts.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using UnityEngine.UI;

namespace VeldaNo
{
    public class BindInfoUIHandler : MonoBehaviour
    {
        public Color CarNameColor;
        public Color CarLvColor;

        /// <summary>
        /// 原本的資料UI
        /// </summary>
        /// 
        [SerializeField]
        private Text nameText;

        [SerializeField]
        private Text coinText;

        [SerializeField]
        private Text diamondText;

        [SerializeField]
        private Text ddCointText;

        [SerializeField]
        private Text carListText;

        [SerializeField]
        private Text playerLvText;

        [SerializeField]
        private Text vipLvText;

        [SerializeField]
        private Text vipPointText;

        public void RefreshUI(string name, int coin, int diamond, Dictionary<string, int> cars)
        {
            nameText.text = name;
            coinText.text = coin.ToString();
            diamondText.text = diamond.ToString();

            string carNamesStr = string.Empty;

            // ToHtmlStringRGBA returns eight hex digits without a leading #, hence the "<color=#"
            // prefix.
            string CarNameHtmlColor = ColorUtility.ToHtmlStringRGBA(CarNameColor);
            string CarLvHtmlColor = ColorUtility.ToHtmlStringRGBA(CarLvColor);

            // The flag puts a newline between entries but not before the first. Example: one car
            // at level 3 gives "<color=#...>name</color>  <color=#...>LV3</color>". An empty
            // dictionary leaves the list text empty, and the dictionary's enumeration order
            // decides the line order.
            bool first = true;
            foreach (KeyValuePair<string, int> pair in cars)
            {
                if (first) first = false;
                else carNamesStr += "\n";

                carNamesStr += "<color=#" + CarNameHtmlColor + ">" + ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(pair.Key) + "</color>  " + "<color=#" + CarLvHtmlColor + ">LV" + pair.Value + "</color>";
            }
            Vector2 tempVector2 = carListText.rectTransform.sizeDelta;

            carListText.text = carNamesStr;
        }

        /// <summary>
        /// 轉讓電軌幣UI
        /// </summary>

        public void RefreshUI(PlayerProfile profile, string nickName, Dictionary<string, int> cars)
        {
            // Unlike the other overload, the shown name comes from the nickName argument, not from
            // the profile.
            nameText.text = nickName;
            coinText.text = profile.SDCoin.ToString();
            diamondText.text = profile.Diamond.ToString();
            ddCointText.text = profile.DD_coin.ToString();
            playerLvText.text = profile.Ranking.ToString();
            vipLvText.text = profile.VipLv.ToString();
            vipPointText.text = profile.VipPoint.ToString();

            string carNamesStr = string.Empty;

            string CarNameHtmlColor = ColorUtility.ToHtmlStringRGBA(CarNameColor);
            string CarLvHtmlColor = ColorUtility.ToHtmlStringRGBA(CarLvColor);

            bool first = true;
            // Builds the car list the same way as the first overload.
            foreach (KeyValuePair<string, int> pair in cars)
            {
                if (first) first = false;
                else carNamesStr += "\n";

                carNamesStr += "<color=#" + CarNameHtmlColor + ">" + ISingleton<UIConfigMgr>.Inst.CarUIConfig.GetName(pair.Key) + "</color>  " + "<color=#" + CarLvHtmlColor + ">LV" + pair.Value + "</color>";
            }
            Vector2 tempVector2 = carListText.rectTransform.sizeDelta;

            carListText.text = carNamesStr;
        }
    }
}
