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
		public static float fixedTime { get; internal set; }
		public static float fixedUnscaledTime { get { return fixedTime; } }
		public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
		internal static float LevelLoadTime { get; set; }
		// Loop time, not the wall clock, so runs with simulated time stay reproducible.
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int captureFramerate { get; set; }
		public static bool inFixedTimeStep { get; internal set; }

		internal static void ResetAll()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = LevelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
