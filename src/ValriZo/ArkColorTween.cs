/*
 * Tweens the color of the MaskableGraphic on the same GameObject, which init finds once and
 * caches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
    public class ArkColorTween : IArkTween
    {
        public Color From;
        public Color To;

        private Color tempValue;
        private MaskableGraphic colorTarget;

        protected override void resetViewToFrom()
        {
            colorTarget.color = From;
        }

        protected override void resetViewToTo()
        {
            colorTarget.color = To;
        }

        protected override void init()
        {
            if (colorTarget == null)
            {
                colorTarget = GetComponent<MaskableGraphic>();
            }
        }

        /// <summary>
        /// Each channel is interpolated without clamping, so a curve that overshoots 1 overshoots
        /// the colour too; for example From alpha 0, To alpha 1 and curveValue 0.25 give alpha
        /// 0.25.
        /// </summary>
        protected override void excuteAnimation()
        {
            tempValue.r = ((To.r - From.r) * curveValue) + From.r;
            tempValue.b = ((To.b - From.b) * curveValue) + From.b;
            tempValue.g = ((To.g - From.g) * curveValue) + From.g;
            tempValue.a = ((To.a - From.a) * curveValue) + From.a;
            colorTarget.color = tempValue;
        }
    }
}
