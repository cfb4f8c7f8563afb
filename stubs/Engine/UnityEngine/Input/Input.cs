// Stand-in for UnityEngine.Input / Touch / KeyCode (Unity engine): no device is attached, so nothing is touched; a key is down only
// when the host presses it (PressKey).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		BackQuote = 96,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public class Input
	{
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetButtonDown(string buttonName) { return false; }
		static KeyCode s_PressedKey;
		static int s_PressedFrame = -1;

		/// <summary>The device presses a key (the host's typed `back` is the phone's back key, Escape): it is down in the next frame only.</summary>
		public static void PressKey(KeyCode key)
		{
			s_PressedKey = key;
			s_PressedFrame = Time.frameCount + 1;
		}

		public static bool GetKeyDown(KeyCode key) { return key == s_PressedKey && Time.frameCount == s_PressedFrame; }
	}
}
