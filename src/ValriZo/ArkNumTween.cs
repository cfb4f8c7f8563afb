/*
 * Counts a whole number shown in the Text on the same GameObject from From to To, formatting it
 * with Format.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
    public class ArkNumTween : IArkTween
    {
        public long From;
        public long To;
        public string Format = string.Empty;

        public long CurrentValue { get { return tempValue; } }
        private long tempValue;

        private Text uguiText;

        protected override void resetViewToFrom()
        {
            uguiText.text = From.ToString(Format);
        }

        protected override void resetViewToTo()
        {
            uguiText.text = To.ToString(Format);
        }

        protected override void init()
        {
            if (uguiText == null)
            {
                uguiText = GetComponent<Text>();
            }
        }

        /// <summary>
        /// The value is worked out in decimal so the midpoint rounds away from zero: From 0, To 5
        /// and curveValue 0.5 give 2.5, shown as 3. CurrentValue changes only here, not on resets.
        /// </summary>
        protected override void excuteAnimation()
        {
            // 使用Math.Round會將半值變為偶數,好像不是我們要的四捨五入
            tempValue = (long)System.Math.Round((To - From) * (decimal)curveValue, System.MidpointRounding.AwayFromZero) + From;
            uguiText.text = tempValue.ToString(Format);
        }
    }
}
