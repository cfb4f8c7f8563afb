/*
 * A playlist controller for AudioManager's background music. With more than one entry, Play
 * restarts a coroutine that plays each entry for its Duration, with a wait before and after it.
 * With one entry, Play calls PlayBGM directly using the loop flag. The coroutine runs on
 * AudioManager.Inst, so disabling this component does not stop it. PlayNext, PlayPrevious and
 * PlayAssign stop the current music, set StartAudioIndex and call Play again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{


    /// <summary>
    /// 背景音樂的撥放清單控制
    /// </summary>
    public class BGMPlayer : MonoBehaviour
    {
        /// <summary>
        /// All timings are whole seconds passed to WaitForSeconds. StartInterval is the silence
        /// before the clip, Duration is the play time, and EndInterval is the wait after it.
        /// </summary>
        [System.Serializable]
        public struct BGMInfo
        {
            public string AudioName;
            public int Duration;
            public int StartInterval;
            public int EndInterval;
        }
        public BGMInfo[] AudioInfos;
        public int StartAudioIndex = 0;
        public bool loop;
        public bool PlayOnEnable = false;
        public bool PlayOnDisable = false;
        public bool FadeInPlay;
        public bool FadeOutStop;

        private int curPlayAudioIndex = 0;
        private Coroutine playListProgress;

        private void OnEnable()
        {
            if (PlayOnEnable)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            if (PlayOnDisable)
            {
                Play();
            }
        }

        /// <summary>
        /// 撥放音樂
        /// </summary>
        public void Play()
        {
            if (AudioInfos.Length > 1)
            {
                // The playlist restarts from StartAudioIndex, and any running playlist coroutine
                // is replaced rather than duplicated.
                curPlayAudioIndex = StartAudioIndex;
                if(playListProgress != null)
                {
                    AudioManager.Inst.StopCoroutine(playListProgress);
                    playListProgress = null;
                }
                playListProgress = AudioManager.Inst.StartCoroutine(playAudioList());
            }
            else if(AudioInfos.Length > 0)
            {
                // When the array holds one entry, this ends up playing that entry with the loop
                // and fade-in settings.
                if (StartAudioIndex > 0 && StartAudioIndex < AudioInfos.Length)
                {
                    AudioManager.Inst.PlayBGM(AudioInfos[curPlayAudioIndex].AudioName, loop, FadeInPlay);
                }
                else
                {
                    AudioManager.Inst.PlayBGM(AudioInfos[0].AudioName, loop, FadeInPlay);
                }
            }
        }

        public void PlayNext()
        {
            AudioManager.Inst.StopBGM(FadeOutStop);
            // The index wraps forward. With 3 entries and the current index at 2, the next index
            // is 0.
            StartAudioIndex = curPlayAudioIndex + 1 > AudioInfos.Length - 1 ? 0 : curPlayAudioIndex + 1;
            Play();
        }

        public void PlayPrevious()
        {
            AudioManager.Inst.StopBGM(FadeOutStop);
            // The index wraps backward. With 3 entries and the current index at 0, the previous
            // index is 2.
            StartAudioIndex = curPlayAudioIndex - 1 < 0 ? AudioInfos.Length - 1 : curPlayAudioIndex - 1;
            Play();
        }

        public void PlayAssign(int index)
        {
            AudioManager.Inst.StopBGM(FadeOutStop);
            StartAudioIndex = index;
            Play();
        }

        /// <summary>
        /// 停止音樂
        /// </summary>
        public void Stop()
        {
            // The music stops, fading if FadeOutStop is set, and the playlist coroutine is
            // cancelled so it cannot start the next entry.
            AudioManager.Inst.StopBGM(FadeOutStop);
            if (playListProgress != null)
            {
                AudioManager.Inst.StopCoroutine(playListProgress);
                playListProgress = null;
            }
        }

        public void Pause()
        {
            AudioManager.Inst.PauseBGM();
        }

        public void UnPause()
        {
            AudioManager.Inst.UnPauseBGM();
        }


        public void PlayOrStop(bool play)
        {
            if (play)
                Play();
            else
                Stop();
        }

        public void SwitchPause(bool pause)
        {
            if (pause)
                Pause();
            else
                UnPause();
        }

        private IEnumerator playAudioList()
        {
            // The playlist repeats while loop is true; with loop off it plays through to the end
            // of the list once.
            while (true)
            {
                var tempAudioInfo = AudioInfos[curPlayAudioIndex];
                yield return new WaitForSeconds(tempAudioInfo.StartInterval);
                // Each entry plays without looping whatever loop is set to. loop instead decides
                // whether the whole list repeats.
                AudioManager.Inst.PlayBGM(tempAudioInfo.AudioName, false, FadeInPlay);
                if (FadeOutStop)
                {
                    // The fade starts EndInterval seconds before Duration ends. For example, with
                    // Duration 60 and EndInterval 5, the fade begins at 55 s, the player waits
                    // FadeOutBGMDuration, then waits 5 s more.
                    yield return new WaitForSeconds(tempAudioInfo.Duration - tempAudioInfo.EndInterval);
                    AudioManager.Inst.StopBGM(true);
                    yield return new WaitForSeconds(AudioManager.Inst.FadeOutBGMDuration);
                }
                else
                {
                    yield return new WaitForSeconds(tempAudioInfo.Duration);
                    AudioManager.Inst.StopBGM();
                }
                yield return new WaitForSeconds(tempAudioInfo.EndInterval);
                // When the index wraps back to 0 with loop off, the coroutine ends and leaves the
                // index at 0.
                curPlayAudioIndex++;
                if (curPlayAudioIndex > AudioInfos.Length - 1)
                {
                    curPlayAudioIndex = 0;
                    if (!loop)
                    {
                        yield break;
                    }
                }
            }
        }
    }

}
