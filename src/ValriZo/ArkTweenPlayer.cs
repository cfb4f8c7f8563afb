/*
 * Plays a set of serialized tweens together from one coroutine. Play restarts the coroutine, which
 * waits Delay once, then starts every tween and waits the player's own Duration on each pass. It
 * repeats until PlayTimes passes are done unless Loop is set, and then raises onFinished. Stop
 * kills the coroutine without raising onFinished and tells each tween to stop. CalTweensDuration
 * and SetDuration rescale the tweens' own durations so the longest one matches the player's
 * Duration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace ValriZo
{
    public class ArkTweenPlayer : MonoBehaviour
    {
        [Tooltip("該物件開啟時,自動撥放")]
        public bool EnablePlay;
        [Tooltip("將該播放器底下的所有tween設為連播N次")]
        public int PlayTimes;
        [Tooltip("將該播放器底下的所有tween的秒數等比例調整")]
        public float Duration;
        public bool Loop;
        public float Delay;

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// This event is not serialized; it is filled only through SetOnFinished at run time.
        /// </summary>
        private UnityEvent onFinished = new UnityEvent();
        [SerializeField]
        private IArkTween[] tweens;
        private int playedTimes;

        /// <summary>
        /// With EnablePlay set, every enable starts forward playback and every disable stops it.
        /// </summary>
        void OnEnable()
        {
            if (EnablePlay)
            {
                Play(true);
            }
        }

        void OnDisable()
        {
            if (EnablePlay)
            {
                Stop();
            }
        }

        public void SetOnFinished(UnityAction unityAction)
        {
            if (unityAction != null)
                onFinished.AddListener(unityAction);
        }

        public void RemoveOnFinished(UnityAction unityAction)
        {
            if (unityAction != null)
                onFinished.RemoveListener(unityAction);
        }

        public void ResetViewToFrom()
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].ResetViewToFrom();
            }
        }

        public void ResetViewToTo()
        {
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].ResetViewToTo();
            }
        }

        public void Play(bool forward = true)
        {
            StopAllCoroutines();
            IsPlaying = true;
            StartCoroutine(play(forward));
        }

        public void Stop()
        {
            StopAllCoroutines();
            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].Stop();
            }
            IsPlaying = false;
        }

        /// <summary>
        /// Copies a repeat count onto each tween, ignoring zero or negative counts. Play does not
        /// push the player's own PlayTimes to the tweens.
        /// </summary>
        public void SetTweensRepeatTimes(int times)
        {
            if (times <= 0)
                return;

            for (int i = 0; i < tweens.Length; i++)
            {
                tweens[i].PlayTimes = times;
            }
        }

        /// <summary>
        /// 快進該播放器裡的tween以便符合預期時長
        /// </summary>
        /// <param name="targetDuration">所有tween的時間總和</param>
        /// <returns>返回設置過後各個tween的時長表,若預期時長<=0則不做設置,會返回null</returns>
        public List<float> CalTweensDuration(float targetDuration)
        {
            List<float> result = null;
            if (targetDuration > 0)
            {
                result = new List<float>();
                Duration = targetDuration;
                // The longest tween sets the scale factor: tweens of 2 s and 1 s with a target of
                // 4 give a factor of 2 and durations of 4 and 2. With no tweens, the list comes
                // back empty rather than null.
                IArkTween maxDurationTween = tweens.OrderByDescending(o => o.Duration).FirstOrDefault();
                if (maxDurationTween != null)
                {
                    float divide = targetDuration / maxDurationTween.Duration;
                    for (int i = 0; i < tweens.Length; i++)
                    {
                        result.Add(tweens[i].Duration * divide);
                    }
                }
            }

            return result;
        }

        public void SetDuration(List<float> secList)
        {
            // A list of the wrong length is ignored, because values are matched to tweens by
            // index.
            if (secList != null && secList.Count == tweens.Length)
            {
                for (int i = 0; i < tweens.Length; i++)
                {
                    tweens[i].Duration = secList[i];
                }
            }
        }

        private IEnumerator play(bool forward)
        {
            playedTimes = 0;
            // WaitForSeconds runs on scaled time, so Time.timeScale stretches the delay and each
            // pass.
            yield return new WaitForSeconds(Delay);
            do
            {
                playedTimes++;
                for (int i = 0; i < tweens.Length; i++)
                {
                    // Each tween's Play restarts it from its start, so a tween longer than the
                    // player's Duration is cut short by the next pass.
                    tweens[i].Play(forward);
                }
                yield return new WaitForSeconds(Duration);
                // PlayTimes 0 and PlayTimes 1 both give a single pass, because playedTimes is
                // already 1 here.
                if (playedTimes >= PlayTimes && !Loop)
                    break;
            } while (IsPlaying);
            IsPlaying = false;
            onFinished.Invoke();
        }

        /// <summary>
        /// 快進該播放器裡的tween以便符合預期時長,快速設置依據檢視器中的Duration欄位
        /// </summary>
        [ContextMenu("SET DURATION TO TWEENS")]
        private void setDurationToTweens()
        {
            SetDuration(CalTweensDuration(Duration));
        }
    }
}
