// Stand-in for UnityEngine.AudioClip / AudioSource (Unity engine): no sound is played, the play state is stored.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = clip != null; }
		public void Stop() { m_Playing = false; }
		public void Pause() { m_Playing = false; }
		public void UnPause() { m_Playing = clip != null; }
	}
}
