/*
 * Lets an animation event play a named sound through AudioManager, logging an error instead when
 * the name is null or empty.
 */
using UnityEngine;
using ValriZo;



public class AnimEvent_Audio : MonoBehaviour {

	public void PlayAudio(string audioName) {
        if (string.IsNullOrEmpty(audioName)) {
            Debug.LogError("invalid audioName");
            return;
        }
        AudioManager.Inst.PlaySound (audioName);
    }

}
