/*
 * Scales this GameObject's transform locally from From to To, interpolating each axis by
 * curveValue without clamping; going from (1,1,1) to (2,2,2), the scale at 0.5 is (1.5,1.5,1.5). A
 * curve that dips below 0 shrinks it below From.
 */
using UnityEngine;

namespace ValriZo
{
    public class ArkScaleTween : IArkTween
    {
        public Vector3 From;
        public Vector3 To;

        private Vector3 tempValue;
        private Transform selfTransform;

        protected override void resetViewToFrom()
        {
            selfTransform.localScale = From;
        }

        protected override void resetViewToTo()
        {
            selfTransform.localScale = To;
        }

        protected override void init()
        {
            if (selfTransform == null)
            {
                selfTransform = transform;
            }
        }

        protected override void excuteAnimation()
        {
            tempValue.x = ((To.x - From.x) * curveValue) + From.x;
            tempValue.y = ((To.y - From.y) * curveValue) + From.y;
            tempValue.z = ((To.z - From.z) * curveValue) + From.z;
            selfTransform.localScale = tempValue;
        }
    }
}
