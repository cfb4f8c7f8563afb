/*
 * Rotates this GameObject by writing localEulerAngles interpolated per axis from From to To
 * without clamping. Angles are treated as plain numbers, so From 0 and To 270 on y pass through
 * 135 at the midpoint, turning the long way round with no shortest-path wrap.
 */
using UnityEngine;

namespace ValriZo
{
    public class ArkRotationTween : IArkTween
    {
        public Vector3 From;
        public Vector3 To;

        private Vector3 tempValue;
        private Transform selfTransform;

        protected override void resetViewToFrom()
        {
            selfTransform.localEulerAngles = From;
        }

        protected override void resetViewToTo()
        {
            selfTransform.localEulerAngles = To;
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
            selfTransform.localEulerAngles = tempValue;
        }
    }
}
