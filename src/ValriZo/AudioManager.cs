/*
 * A singleton that plays background music on one lazily created AudioSource and sound effects on
 * pooled AudioSources. Clips are resolved by name through the AudioDataBase on the same
 * GameObject, which init caches. Fades are flag-driven: PlayBGM and StopBGM set fadeInBgm or
 * fadeOutBgm, and Update steps the volume each frame. Sound sources are tracked in
 * playingSoundAudioSources. A coroutine started in OnEnable moves finished sources into a reuse
 * queue, or despawns them to the pool, once counts pass the pool's Limit. The volume and mute
 * setters push new values to every source that already exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ValriZo
{
    /// <summary>
    /// BGM和音效的管理
    /// </summary>
    [RequireComponent(typeof(AudioDataBase))]
    public class AudioManager : ISingletonMono<AudioManager>
    {
        #region 公開參數

        /// <summary>
        /// Range only limits values in the inspector. The property setters clamp only the lower
        /// bound.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float bgmVol;
        [Range(.01f, 30f)]
        [SerializeField]
        private float fadeInBGMDuration;
        [Range(.01f, 30f)]
        [SerializeField]
        private float fadeOutBGMDuration;
        [SerializeField]
        private bool muteBgm = false;
        [Range(0, 1)]
        [SerializeField]
        private float soundVol;
        [SerializeField]
        private bool muteSound = false;

        /// <summary>
        /// 設定背景音樂的音量
        /// </summary>
        public float BgmVol
        {
            get { return bgmVol; }
            set
            {
                // Negative values become 0. There is no upper clamp here, so values above 1 are
                // kept as given.
                bgmVol = value < 0 ? 0 : value;
                // The source is created lazily, so it is updated only once it exists.
                if (bgmAudioSource != null)
                    bgmAudioSource.volume = bgmVol;
            }
        }

        /// <summary>
        /// 背景音樂淡入長度
        /// </summary>
        public float FadeInBGMDuration
        {
            get { return fadeInBGMDuration; }
            set
            {
                // The 0.01 floor keeps the divisor in Update's fade step from reaching zero.
                fadeInBGMDuration = value < 0.01f ? 0.01f : value;
            }
        }

        /// <summary>
        /// 背景音樂淡出長度
        /// </summary>
        public float FadeOutBGMDuration
        {
            get { return fadeOutBGMDuration; }
            set
            {
                fadeOutBGMDuration = value < 0.01f ? 0.01f : value;
            }
        }

        /// <summary>
        /// 設定背景音樂是否靜音
        /// </summary>
        public bool MuteBgm
        {
            get { return muteBgm; }
            set
            {
                muteBgm = value;
                if (bgmAudioSource != null)
                    bgmAudioSource.mute = muteBgm;
            }
        }

        /// <summary>
        /// 背景音樂在撥放嗎
        /// </summary>
        public bool IsBgmPlaying
        {
            get
            {
                if (bgmAudioSource == null)
                    return false;
                return bgmAudioSource.isPlaying;
            }
        }

        /// <summary>
        /// 目前撥放的名稱
        /// </summary>
        public string CurBgmName
        {
            get
            {
                if (bgmAudioSource == null)
                    return string.Empty;
                // Returns an empty string until the first PlayBGM creates the source.
                return bgmAudioSource.clip.name;
            }
        }


        /// <summary>
        /// 設定音效的音量
        /// </summary>
        public float SoundVol
        {
            get { return soundVol; }
            set
            {
                soundVol = value < 0 ? 0 : value;
                // Only tracked sources are updated. Queued idle sources pick up the current volume
                // when PlaySound reuses them.
                for (int i = 0; i < playingSoundAudioSources.Count; i++)
                {
                    playingSoundAudioSources[i].volume = soundVol;
                }
            }
        }

        /// <summary>
        /// 設定音效是否靜音
        /// </summary>
        public bool MuteSound
        {
            get { return muteSound; }
            set
            {
                muteSound = value;
                for (int i = 0; i < playingSoundAudioSources.Count; i++)
                {
                    playingSoundAudioSources[i].mute = muteSound;
                }
            }
        }
        #endregion

        #region 私有參數


        /// <summary>
        /// The pool that spawns sound sources. Its Limit sets both recycling thresholds in
        /// checkAndRecycle.
        /// </summary>
        [SerializeField]
        private GamePool audioPlayerPool;
        /// <summary>
        /// 音效、音樂庫
        /// </summary>
        private AudioDataBase audioDataBase;
        /// <summary>
        /// 背景音樂
        /// </summary>
        private AudioSource bgmAudioSource;

        /// <summary>
        /// 背景音樂開始淡入
        /// </summary>
        private bool fadeInBgm = false;
        /// <summary>
        /// 背景音樂開始淡出
        /// </summary>
        private bool fadeOutBgm = false;

        // 播放中的音效
        private List<AudioSource> playingSoundAudioSources = new List<AudioSource>();
        // 脫離等待待法中的音效
        private Queue<AudioSource> unPlayingSoundAudioSources = new Queue<AudioSource>();
        // 音效元件的群組
        private Transform audioSourceRoot;
        // 回收檢查的協程
        private Coroutine recycleProcess;

        #endregion

        #region 公開方法

        /// <summary>
        /// 撥放背景音樂
        /// </summary>
        /// <param name="name">音樂檔名</param>
        /// <param name="loop">是否循環撥放</param>
        /// <param name="fadeIn">是否淡入</param>
        public void PlayBGM(string name, bool loop = false, bool fadeIn = false)
        {
            // An unknown name does nothing and logs nothing, unlike PlaySound.
            if (audioDataBase.IsExist(name))
            {
                if (bgmAudioSource == null)
                {
                    // The source is added to the manager's own GameObject and starts with the
                    // current volume and mute settings.
                    bgmAudioSource = gameObject.AddComponent<AudioSource>(); 
                    bgmAudioSource.volume = bgmVol;
                    bgmAudioSource.mute = muteBgm;
                }

                if (fadeIn)
                {
                    fadeInBgm = fadeIn;
                    // The fade-in starts from silence, and Update raises the volume toward BgmVol.
                    bgmAudioSource.volume = 0;
                }
                else
                {
                    bgmAudioSource.volume = bgmVol;
                }

                bgmAudioSource.Stop();
                // Clearing this cancels a fade-out left over from an earlier StopBGM, which would
                // otherwise stop the new clip.
                fadeOutBgm = false;
                bgmAudioSource.loop = loop;
                bgmAudioSource.clip = audioDataBase.GetClip(name);
                bgmAudioSource.Play();
            }
        }

        /// <summary>
        /// 停止背景音樂
        /// </summary>
        /// <param name="fadeOut">是否制動淡出功能</param>
        public void StopBGM(bool fadeOut = false)
        {
            if (bgmAudioSource == null)
                return;

            // With fadeOut, the volume is reset to BgmVol and Update lowers it until the source
            // stops. Without it, the source stops now and any running fade-out is cancelled.
            // Update checks fade-out before fade-in, so a fade-out takes precedence.
            fadeOutBgm = fadeOut;
            if (fadeOut)
            {
                bgmAudioSource.volume = BgmVol; 
            }
            else
            {
                bgmAudioSource.Stop(); 
            }
        }

        /// <summary>
        /// 暫停背景音樂
        /// </summary>
        public void PauseBGM()
        {
            if (bgmAudioSource == null)
                return;
            bgmAudioSource.Pause();
        }

        /// <summary>
        /// 回復被暫停的背景音樂
        /// </summary>
        public void UnPauseBGM()
        {
            if (bgmAudioSource == null)
                return;
            bgmAudioSource.UnPause();
        }

        /// <summary>
        /// 遊戲內聲音播放
        /// </summary>
        /// <param name="key">聲音名稱</param>
        /// <returns></returns>
        public AudioSource PlaySound(string key)
        {
            // Returns the source so callers can control it. An unknown key logs a warning and
            // returns null.
            if(audioDataBase.IsExist(key))
            {
                AudioSource audioSource;

                // Reused sources were removed from playingSoundAudioSources when queued, so they
                // are added back.
                if (unPlayingSoundAudioSources.Count > 0)
                {
                    // Queued idle sources are reused before new ones are spawned.
                    audioSource = unPlayingSoundAudioSources.Dequeue();
                    playingSoundAudioSources.Add(audioSource);
                }
                else
                {
                    // The pooled object is spawned under audioSourceRoot, which is the manager's
                    // transform, and must carry an AudioSource.
                    audioSource = audioPlayerPool.Spawn(audioSourceRoot).GetComponent<AudioSource>();
                    // Newly spawned sources are added to the tracking list.
                    playingSoundAudioSources.Add(audioSource);
                }                
                
                // Volume, clip and mute are set again on every play, because a reused source may
                // still hold settings from its previous use.
                audioSource.volume = soundVol;
                audioSource.clip = audioDataBase.GetClip(key);
                audioSource.mute = muteSound;
                audioSource.Play();

                return audioSource;
            }
            else
            {
                Debug.LogWarningFormat("該音效檔不存在{0}", key);
            }
            return null;
        }

        /// <summary>
        /// 停止遊戲內聲音
        /// </summary>
        public void StopSound()
        {
            // Stop, Pause and UnPause act only on tracked sources. Idle queued sources are not
            // touched.
            for (int i = 0; i < playingSoundAudioSources.Count; i++)
            {
                playingSoundAudioSources[i].Stop();
            }
        }

        /// <summary>
        /// 暫停遊戲聲音
        /// </summary>
        public void PauseSound()
        {
            for (int i = 0; i < playingSoundAudioSources.Count; i++)
            {
                playingSoundAudioSources[i].Pause();
            }
        }

        /// <summary>
        /// 恢復被遊戲內聲音被暫停的聲音
        /// </summary>
        public void UnPauseSound()
        {
            for (int i = 0; i < playingSoundAudioSources.Count; i++)
            {
                playingSoundAudioSources[i].UnPause();
            }
        }
        #endregion
        #region 協程管理

        private void OnEnable()
        {
            // Recycling runs only while the manager is enabled, and it restarts on each enable.
            recycleProcess = StartCoroutine(checkAndRecycleProcess());
        }

        private void OnDisable()
        {
            if (recycleProcess != null)
            {
                StopCoroutine(recycleProcess);
                recycleProcess = null;
            }
        }

        private IEnumerator checkAndRecycleProcess()
        {
            while (true)
            {
                // The recycle check runs about once per second.
                yield return new WaitForSeconds(1f);
                checkAndRecycle();
            }
        }
        #endregion
        #region 管理效能
        private void checkAndRecycle()
        {
            // Scanning starts only when tracked sources exceed Limit. For example, with Limit 10,
            // 11 tracked sources trigger a scan, while at 10 or fewer finished sources stay in the
            // list. Each finished source goes to the reuse queue until the queue holds more than
            // Limit, and after that finished sources are despawned.
            if (playingSoundAudioSources.Count > audioPlayerPool.Limit)
            {
                for (int i = 0; i < playingSoundAudioSources.Count; i++)
                {
                    var audioSoourceTemp = playingSoundAudioSources[i];
                    if (!audioSoourceTemp.isPlaying)
                    {
                        playingSoundAudioSources.Remove(audioSoourceTemp);

                        if (unPlayingSoundAudioSources.Count > audioPlayerPool.Limit)
                        {
                            audioPlayerPool.Despawn(audioSoourceTemp.gameObject);
                        }
                        else
                        {
                            unPlayingSoundAudioSources.Enqueue(audioSoourceTemp);
                        }
                    }
                }
            }
        }

        #endregion

        #region 基本設定
        private void Update()
        {
            // The step is deltaTime / duration, so a full-scale fade takes the set duration. For
            // example, with a duration of 2 at 60 fps, volume drops about 0.0083 per frame, and
            // going from 0.5 down takes about one second.
            if (fadeOutBgm)
            {
                if (bgmAudioSource.volume > 0.02f)
                {
                    bgmAudioSource.volume -= Time.deltaTime / FadeOutBGMDuration;
                }
                else
                {
                    // At or below 0.02, the volume is pinned to 0.01, the flag clears and playback
                    // stops.
                    bgmAudioSource.volume = 0.01f;
                    fadeOutBgm = false;
                    if (bgmAudioSource.isPlaying)
                        bgmAudioSource.Stop();
                }
            }
            else if (fadeInBgm)
            {
                // The volume rises by deltaTime / FadeInBGMDuration until it reaches BgmVol. It is
                // then set exactly to BgmVol to undo any overshoot.
                if (bgmAudioSource.volume < BgmVol)
                {
                    bgmAudioSource.volume += Time.deltaTime / FadeInBGMDuration;
                }
                else
                {
                    bgmAudioSource.volume = BgmVol;
                    fadeInBgm = false;
                }
            }
        }

        /// <summary>
        /// PlayBGM and PlaySound both use audioDataBase, so this setup must run before them.
        /// RequireComponent guarantees that the component exists.
        /// </summary>
        protected override void init()
        {
            audioSourceRoot = this.transform;

            audioDataBase = GetComponent<AudioDataBase>();
        }

        #endregion
    }
}
