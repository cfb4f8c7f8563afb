/*
 * A component that plays one named sound through AudioManager when it is enabled, when it is
 * disabled, or on demand. It keeps the returned source, which is null if the name is not
 * registered.
 */
using UnityEngine;

namespace ValriZo
{
    /// <summary>
    /// 撥放指定名稱的音效
    /// </summary>
    public class SoundPlayer : MonoBehaviour
    {
        public string AudioName;
        public bool PlayOnEnable = false;
        public bool PlayOnDisable = false;
        private AudioSource audioSource;

        private void OnEnable()
        {
            if (PlayOnEnable)
            {
                Debug.Log(gameObject.name);
                Play();
            }
        }

        private void OnDisable()
        {
            if (PlayOnDisable)
            {
                Debug.Log(gameObject.name);
                Play();                
            }
        }

        /// <summary>
        /// 撥放音效
        /// </summary>
        public void Play()
        {
            audioSource = AudioManager.Inst.PlaySound(AudioName);
        }

        /// <summary>
        /// 撥放音效
        /// </summary>
        public void Play(bool play)
        {
            // Passing false does nothing; it does not stop a sound that is already playing.
            if(play)
                audioSource = AudioManager.Inst.PlaySound(AudioName);
        }
    }
}
