/*
 * Plays a frame animation on the Image of the same GameObject by picking a sprite from Sprites
 * according to curveValue. From and To are used only by the reset methods.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValriZo
{
    public class ArkSpriteAnimTween : IArkTween
    {
        public Sprite From;
        public Sprite To;
        public Sprite[] Sprites;

        private Sprite tempValue;
        private Image selfImage;

        protected override void resetViewToFrom()
        {
            selfImage.sprite = From;
        }

        protected override void resetViewToTo()
        {
            selfImage.sprite = To;
        }

        protected override void init()
        {
            if (selfImage == null)
            {
                selfImage = GetComponent<Image>();
            }
        }

        protected override void excuteAnimation()
        {
            tempValue = Sprites[calIndex()];
            selfImage.sprite = tempValue;
        }

        private int calIndex()
        {
            // Splits 0..1 into Sprites.Length equal bands. With four sprites, curveValue 0.3 gives
            // ceil(1.2)-1 = 1, a value of 0 gives -1 and is clamped to 0, and a value of 1 gives
            // 3.
            int newIndex = Mathf.CeilToInt(Sprites.Length * curveValue) - 1;
            if (newIndex < 0)
            {
                newIndex = 0;
            }
            else if (newIndex >= Sprites.Length)
            {
                newIndex = Sprites.Length - 1;
            }

            return newIndex;
        }
    }
}
