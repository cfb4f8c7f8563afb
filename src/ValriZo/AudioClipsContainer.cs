/*
 * A ScriptableObject asset that holds an array of audio clips. Its editor context-menu check logs
 * each empty slot and each clip whose name matches a different clip in the same array.
 */
using System.Linq;
using UnityEngine;

namespace ValriZo
{
    [CreateAssetMenu(fileName = "AudioClipsContainer", menuName = "ValriZo/AudioClipsContainer")]
    public class AudioClipsContainer : ScriptableObject
    {
        public AudioClip[] Clips;

        #region 編輯器功能


        [ContextMenu("checkIsHaveSameClip")]
        private void checkIsHaveSameClip()
        {
            for (int i = 0; i < Clips.Length; i++)
            {
                if(Clips[i] == null)
                {
                    Debug.LogFormat("音效檔為空[{0}]", i);
                    continue;
                }
                
                // The search skips only the entry that is the same object, so two distinct clips
                // that share a name each find the other. That pair logs the name twice, while one
                // asset listed in two slots is not reported.
                var value = Clips.Where(w => w != Clips[i] && w.name == Clips[i].name).FirstOrDefault();
                if(value != null)
                {
                    Debug.LogFormat("重複檔名的音效檔[{0}]", value.name);
                }
            }

            Debug.LogFormat("音效檔檢查完成");
        }


        [ContextMenu("Feach")]
        private void Feach()
        {
            
        }        

        #endregion
    }
}
