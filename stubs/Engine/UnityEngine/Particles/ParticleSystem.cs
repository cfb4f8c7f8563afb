// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state and main-module values only, nothing is emitted.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1
	}

	public class ParticleSystem : Component
	{
		bool m_Playing;
		float m_Duration = 5f;

		public struct MainModule
		{
			internal ParticleSystem m_ParticleSystem;
			public float duration { get { return m_ParticleSystem.m_Duration; } set { m_ParticleSystem.m_Duration = value; } }
		}

		public MainModule main { get { return new MainModule { m_ParticleSystem = this }; } }

		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Arguments are ignored; Unity also stops child systems when withChildren is true.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { m_Playing = false; }
	}
}
