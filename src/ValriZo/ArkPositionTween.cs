/*
 * Moves this GameObject's transform in local space from From to To, interpolating each axis by
 * curveValue without clamping. For example From (0,0,0), To (100,0,0) and curveValue 0.5 give
 * (50,0,0), while a curve value of 1.2 places it at 120, past To.
 */
using UnityEngine;

namespace ValriZo
{
    public class ArkPositionTween : IArkTween
    {
        public Vector3 From;
        public Vector3 To;

        private Vector3 tempValue;
        private Transform selfTransform;

        protected override void resetViewToFrom()
        {
            selfTransform.localPosition = From;
        }

        protected override void resetViewToTo()
        {
            selfTransform.localPosition = To;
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
            selfTransform.localPosition = tempValue;
        }
    }
}
