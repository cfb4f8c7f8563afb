/*
 * Tweens a plain float that has no view of its own: every value, including the ones set by the
 * resets, is stored in CurrentValue and raised through OnValueChanged for listeners to apply.
 */
using UnityEngine;
using System;

namespace ValriZo
{
    public class ArkFloatTween : IArkTween
    {
        public float From;
        public float To = 1;

        public float CurrentValue { get; private set; }

        public event Action<float> OnValueChanged;

        void OnDestroy()
        {
            OnValueChanged = null;
        }

        protected override void resetViewToFrom()
        {
            SetCurrentValue(From);
        }

        protected override void resetViewToTo()
        {
            SetCurrentValue(To);
        }

        protected override void init()
        {
        }

        protected override void excuteAnimation()
        {
            // Mathf.Lerp clamps curveValue to 0..1, so an overshooting curve stops at From or To.
            SetCurrentValue(Mathf.Lerp(From, To, curveValue));
        }

        void SetCurrentValue(float value)
        {
            CurrentValue = value;

            if (OnValueChanged != null)
                OnValueChanged(CurrentValue);
        }
    }
}
