// Stand-in for UnityEngine.Time (Unity engine): values advanced by EngineLoop.Step, one step per frame.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		internal static float fixedTime { get; set; }
		// Loop time, not the wall clock, so runs with simulated time stay reproducible.
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void ResetAll()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
