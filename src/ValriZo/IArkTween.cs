/*
 * Abstract base for the tweens. Subclasses supply init, which finds their target, the two reset
 * hooks, and excuteAnimation, which applies curveValue. On each Update tick, or each FixedUpdate
 * tick when UseFixedUpdate is set, forwardFlow or reverseFlow waits out Delay, maps PlayedDuration
 * / Duration through animationCurve into curveValue, and calls excuteAnimation. Forward play
 * counts PlayedDuration up from 0 and reverse play counts it down from Duration. Passes repeat
 * while Loop is set or PlayTimes allows, and the last pass ends on the exact curve end and raises
 * onFinished.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ValriZo
{
    public abstract class IArkTween : MonoBehaviour
    {
        public float Duration;
        public float Delay;
        public int PlayTimes;
        public bool Loop;
        public bool UseFixedUpdate;
        [SerializeField]
        protected AnimationCurve animationCurve;
        [SerializeField]
        protected UnityEvent onFinished;

        protected abstract void resetViewToFrom();
        protected abstract void resetViewToTo();
        protected abstract void init();
        protected abstract void excuteAnimation();

        private bool isInit = false;

        /// <summary>
        /// Direction used by Update and by PlayOnEnable. PlayForward and PlayReverse set it, and
        /// since it is public, callers can also set it before a reset.
        /// </summary>
        public bool IsPlayForward = true;

        public bool IsPlaying { get; protected set; }
        public float PlayedDuration { get; protected set; }
        protected float curveValue { get; private set; }

        private float delayCountDown = 0;
        private int playedTimes;
        /// <summary>
        /// Set when playback restarts, so the first tick after the delay shows the curve's start
        /// value exactly before any time is counted.
        /// </summary>
        private bool firstFPS = false;
        public bool PlayOnEnable = false;

        void Awake()
        {
            init();
            isInit = true;
        }

        void OnEnable()
        {
            if (PlayOnEnable)
            {
                Play(IsPlayForward);
            }
        }

        void OnDisable()
        {
            if (PlayOnEnable)
            {
                Stop();
            }
        }

        void Update()
        {
            if (!UseFixedUpdate && IsPlaying)
            {
                if (IsPlayForward)
                {
                    forwardFlow(Time.deltaTime);
                }
                else
                {
                    reverseFlow(Time.deltaTime);
                }
            }
        }

        void FixedUpdate()
        {
            if (UseFixedUpdate && IsPlaying)
            {
                if (IsPlayForward)
                {
                    forwardFlow(Time.fixedDeltaTime);
                }
                else
                {
                    reverseFlow(Time.fixedDeltaTime);
                }
            }
        }

        public void SetOnFinished(UnityAction unityAction)
        {
            onFinished.AddListener(unityAction);
        }

        public void RemoveOnFinished(UnityAction unityAction)
        {
            onFinished.RemoveListener(unityAction);
        }

        public void RemoveAllOnFinished()
        {
            onFinished.RemoveAllListeners();
        }

        /// <summary>
        /// init runs here too when Awake has not happened yet, for example while the GameObject has
        /// never been active.
        /// </summary>
        public void Play(bool forward = true)
        {
            if (!isInit)
            {
                init();
            }

            if (forward)
            {
                PlayForward();
            }
            else
            {
                PlayReverse();
            }
        }

        /// <summary>
        /// With reset false on a tween that is already playing, PlayedDuration and the delay state
        /// are kept, so a running reverse turns forward from its current point. playedTimes
        /// restarts at 1 in every case.
        /// </summary>
        public void PlayForward(bool reset = true)
        {
            if (!IsPlaying || reset)
            {
                PlayedDuration = 0;
                delayCountDown = 0.0f;
                firstFPS = true;
            }

            IsPlayForward = true;
            IsPlaying = true;
            playedTimes = 1;
        }

        public void PlayReverse(bool reset = true)
        {
            if (!IsPlaying || reset)
            {
                PlayedDuration = Duration;
                delayCountDown = 0.0f;
                firstFPS = true;
            }

            IsPlayForward = false;
            IsPlaying = true;
            playedTimes = 1;
        }

        /// <summary>
        /// Does not clear IsPlaying. It moves PlayedDuration to the end of the current direction
        /// and uses up the passes, so a playing tween ends on its final frame on a later tick and
        /// raises onFinished, unless Loop is set.
        /// </summary>
        public void Stop()
        {
            PlayedDuration = IsPlayForward ? Duration : 0;
            playedTimes = PlayTimes;
        }

        public void Pause()
        {
            IsPlaying = false;
        }

        public void Resume()
        {
            if (!isInit)
            {
                init();
            }
            IsPlaying = true;
        }

        /// <summary>
        /// Stops playback and snaps to the start value. init runs again, which each subclass init
        /// here turns into a no-op once its target is cached.
        /// </summary>
        public void ResetViewToFrom()
        {
            IsPlaying = false;
            init();
            resetViewToFrom();
        }

        public void ResetViewToTo()
        {
            IsPlaying = false;
            init();
            resetViewToTo();
        }

        private void forwardFlow(float delteTime)
        {
            // Delay is counted once per restart, because only a resetting Play call clears
            // delayCountDown and loop passes do not.
            if (Delay > 0 && delayCountDown < Delay)
            {
                delayCountDown += delteTime;
                return;
            }

            if (firstFPS)
            {
                firstFPS = false;
                curveValue = animationCurve.Evaluate(0);
                excuteAnimation();
            }
            else if (PlayedDuration < Duration)
            {
                curveValue = animationCurve.Evaluate(PlayedDuration / Duration);
                excuteAnimation();
            }
            else if (Loop || (PlayTimes != 0 && playedTimes < PlayTimes))
            {
                // Loop takes precedence over PlayTimes, and PlayTimes 0 without Loop means one
                // pass. Wrapping keeps the overshoot: with Duration 1, a PlayedDuration of 1.05
                // continues at 0.05.
                playedTimes++;
                PlayedDuration -= Duration;
                curveValue = animationCurve.Evaluate(PlayedDuration / Duration);
                excuteAnimation();
            }
            else
            {
                curveValue = animationCurve.Evaluate(1);
                excuteAnimation();
                IsPlaying = false;

                if (onFinished != null)
                    onFinished.Invoke();
            }

            PlayedDuration += delteTime;
        }

        private void reverseFlow(float delteTime)
        {
            if (Delay > 0 && delayCountDown < Delay)
            {
                delayCountDown += delteTime;
                return;
            }

            if (firstFPS)
            {
                firstFPS = false;
                curveValue = animationCurve.Evaluate(1);
                excuteAnimation();
            }
            else if (PlayedDuration > 0)
            {
                curveValue = animationCurve.Evaluate(PlayedDuration / Duration);
                excuteAnimation();
            }
            else if (Loop || (PlayTimes != 0 && playedTimes < PlayTimes))
            {
                playedTimes++;
                // PlayedDuration is zero or negative here, so with Duration 1 a value of -0.05
                // wraps to 0.95.
                PlayedDuration = Duration + PlayedDuration;
                curveValue = animationCurve.Evaluate(PlayedDuration / Duration);
                excuteAnimation();
            }
            else
            {
                curveValue = animationCurve.Evaluate(0);
                excuteAnimation();
                IsPlaying = false;

                if (onFinished != null)
                    onFinished.Invoke();
            }

            PlayedDuration -= delteTime;
        }
    }
}
