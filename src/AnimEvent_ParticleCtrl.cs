using UnityEngine;

/// <summary>
/// Plays and stops one particle effect chosen by index (the gacha rarity), called from animation
/// events. An index with no effect set does nothing.
/// </summary>
public class AnimEvent_ParticleCtrl : MonoBehaviour {

	[SerializeField] ParticleSystem[] _particles;

	public void Anim_PlayParticle(byte index) {
		ParticleSystem particle = getParticle(index);
		if (particle != null) {
			particle.gameObject.SetActive(true);
			particle.Play();
		}
	}

	public void Anim_StopParticle(byte index) {
		ParticleSystem particle = getParticle(index);
		if (particle != null) {
			particle.Stop();
		}
	}

	ParticleSystem getParticle(byte index) {
		if (_particles == null || index >= _particles.Length) {
			return null;
		}
		return _particles[index];
	}
}
