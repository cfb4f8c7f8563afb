/*
 * Tweens both vertex colours of the UI Extensions Gradient effect on the same GameObject, moving
 * Vertex1 from FromVertex1 to ToVertex1 and Vertex2 from FromVertex2 to ToVertex2 together.
 */
using UnityEngine;
using Gradient = UnityEngine.UI.Extensions.Gradient;

namespace ValriZo
{
    public class ArkGradientColorTween : IArkTween
    {
        public Color FromVertex1 = Color.white;
        public Color FromVertex2 = Color.white;
        public Color ToVertex1 = Color.white;
        public Color ToVertex2 = Color.white;

        private Color tempValue;
        private Gradient _target;

        protected override void resetViewToFrom()
        {
            _target.Vertex1 = FromVertex1;
            _target.Vertex2 = FromVertex2;
        }

        protected override void resetViewToTo()
        {
            _target.Vertex1 = ToVertex1;
            _target.Vertex2 = ToVertex2;
        }

        protected override void init()
        {
            if (_target == null)
            {
                _target = GetComponent<Gradient>();
            }
        }

        protected override void excuteAnimation()
        {
            // Color.Lerp clamps curveValue to 0..1; with the white defaults on all four fields
            // nothing visibly changes until the colours are set.
            _target.Vertex1 = Color.Lerp(FromVertex1, ToVertex1, curveValue);
            _target.Vertex2 = Color.Lerp(FromVertex2, ToVertex2, curveValue);
        }
    }
}
