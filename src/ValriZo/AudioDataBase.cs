/*
 * A registry of AudioClips keyed by clip name. init fills it from the serialized local container,
 * and LoadAssetInit loads a container asset through AssetLoader once. Every AddClip and RemoveClip
 * overload for arrays and containers loops down to the single-clip version, so all of them share
 * the same null and duplicate rules. GetClip and IsExist then resolve names against the
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using VeldaNo;

namespace ValriZo
{
    public class AudioDataBase : ISingletonMono<AudioDataBase>
    {
        [SerializeField]
        private AudioClipsContainer localClipsContainer;

        /// <summary>
        /// The flag is set after the load attempt even when the asset was not found, so
        /// LoadAssetInit never retries.
        /// </summary>
        private bool IsLoad = false;

        private Dictionary<string, AudioClip> clipDic = new Dictionary<string, AudioClip>();

        protected override void init()
        {
            if (localClipsContainer != null)
            {
                AddClip(localClipsContainer);
            }
        }

        public void LoadAssetInit()
        {
            if (IsLoad)
                return;

            LoadAudioClipsContainer();            
            IsLoad = true;
        }

        /// <summary>
        /// 讀取管理音效的設定檔
        /// </summary>
        public void LoadAudioClipsContainer()
        {
            // The loaded object is cast with as, so an asset of another type yields null and
            // nothing is added. Calling this method directly skips the IsLoad guard, but repeated
            // adds are ignored by name anyway.
            AudioClipsContainer audioClipsContainer = AssetLoader.Load<UnityEngine.Object>(ResCategory.Audio.ToString(), "BGMAudioClipsContainer", "." + ResType.asset) as AudioClipsContainer;
            if (audioClipsContainer != null)
            {
                AddClip(audioClipsContainer);
            }
        } 

        /// <summary>
        /// 新增音效
        /// </summary>
        /// <param name="clip"></param>
        public void AddClip(AudioClip clip)
        {
            // The first clip registered under a name keeps the key. For example, if two clips are
            // both named "Hit", the second is silently ignored.
            if (clip != null && !clipDic.ContainsKey(clip.name))
            {
                clipDic.Add(clip.name, clip);
            }
        }

        /// <summary>
        /// 新增音效們
        /// </summary>
        /// <param name="clips"></param>
        public void AddClip(AudioClip[] clips)
        {
            for (int i = 0; i < clips.Length; i++)
            {
                AddClip(clips[i]);
            }
        }

        /// <summary>
        /// 特別方便不同地方設定的音效表
        /// </summary>
        /// <param name="clipsContainer"></param>
        public void AddClip(AudioClipsContainer clipsContainer)
        {
            AddClip(clipsContainer.Clips);
        }

        public void RemoveClip(AudioClip clip)
        {
            // Removal goes by name only, so it also removes a different clip object that was
            // registered under the same name.
            if (clip != null && clipDic.ContainsKey(clip.name))
            {
                clipDic.Remove(clip.name);
            }
        }

        public void RemoveClip(AudioClip[] clips)
        {
            for (int i = 0; i < clips.Length; i++)
            {
                RemoveClip(clips[i]);
            }
        }


        public void RemoveClip(AudioClipsContainer clipsContainer)
        {
            RemoveClip(clipsContainer.Clips);
        }

        /// <summary>
        /// 取得音效
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AudioClip GetClip(string name)
        {
            // Unknown names return null instead of throwing, so callers must check the result.
            if (clipDic.ContainsKey(name))
            {
                return clipDic[name];
            }
            return null;
        }

        /// <summary>
        /// 是否已經註冊存在此音效
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsExist(string name)
        {
            return clipDic.ContainsKey(name);
        }

    }
}
