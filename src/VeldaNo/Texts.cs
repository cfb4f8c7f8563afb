/*
 * Keeps one string mirrored across several Text components: setting Text writes it to every entry
 * of TextUIs, while reading returns the last value set, not what the components show.
 */
using UnityEngine;
using UnityEngine.UI;
using ValriZo;

namespace VeldaNo
{
    [System.Serializable]
    public class Texts
    {
        public Text[] TextUIs;

        private string text;
        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
                for (int i = 0; i < this.TextUIs.Length; ++i)
                {
                    this.TextUIs[i].text = this.text;
                }
            }
        }
    }
}
