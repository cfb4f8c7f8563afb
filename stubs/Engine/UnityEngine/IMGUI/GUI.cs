// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUIStyle, GUISkin, Event, TextEditor...): nothing is drawn, calls return their defaults.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Layout calls hand back what they are given, so OnGUI code runs without error but its
	/// controls never report a click or an edit. GUI.skin is created on first read, and GUIUtility
	/// keeps one state object per type and control ID.
	/// </summary>
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12,
		[Obsolete("Use KeyDown instead")] keyDown = 4
	}

	[Serializable]
	public class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class Font : Object
	{
		public int fontSize { get; set; }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
		public int fontSize { get; set; }
	}

	public class Event
	{
		/// <summary>
		/// Starts as a Layout event and changes only when assigned, whereas Unity sets the current
		/// event for each GUI pass.
		/// </summary>
		public static Event current { get; set; } = new Event { type = EventType.Layout };

		public EventType type { get; set; }
		public char character { get; set; }
		public KeyCode keyCode { get; set; }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyle() { }

		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState onNormal { get; set; } = new GUIStyleState();
		public GUIStyleState onHover { get; set; } = new GUIStyleState();
		public GUIStyleState onActive { get; set; } = new GUIStyleState();
		public RectOffset padding { get; set; } = new RectOffset();
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public Vector2 contentOffset { get; set; }
	}

	[Serializable]
	public sealed class GUISkin : ScriptableObject
	{
		GUIStyle m_Box = new GUIStyle { name = "box" };
		GUIStyle m_Button = new GUIStyle { name = "button" };
		GUIStyle m_Toggle = new GUIStyle { name = "toggle" };
		GUIStyle m_Label = new GUIStyle { name = "label" };
		GUIStyle m_TextField = new GUIStyle { name = "textfield" };
		GUIStyle m_TextArea = new GUIStyle { name = "textarea" };
		GUIStyle m_Window = new GUIStyle { name = "window" };

		public GUIStyle box { get { return m_Box; } set { m_Box = value; } }
		public GUIStyle button { get { return m_Button; } set { m_Button = value; } }
		public GUIStyle toggle { get { return m_Toggle; } set { m_Toggle = value; } }
		public GUIStyle label { get { return m_Label; } set { m_Label = value; } }
		public GUIStyle textField { get { return m_TextField; } set { m_TextField = value; } }
		public GUIStyle textArea { get { return m_TextArea; } set { m_TextArea = value; } }
		public GUIStyle window { get { return m_Window; } set { m_Window = value; } }

		public IEnumerator GetEnumerator()
		{
			return new List<GUIStyle> { m_Box, m_Button, m_Toggle, m_Label, m_TextField, m_TextArea, m_Window }.GetEnumerator();
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption(float value) { m_Value = value; }
		internal float m_Value;
	}

	public class GUI
	{
		static GUISkin s_Skin;

		public delegate void WindowFunction(int id);

		public static GUISkin skin
		{
			get { if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>(); return s_Skin; }
			set { s_Skin = value; }
		}
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void SetNextControlName(string name) { }
		public static void FocusControl(string name) { }
		public static void BringWindowToBack(int windowID) { }
	}

	public class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		/// <summary>
		/// Always false, so code behind a button never runs; Unity returns true on the frame the
		/// button is clicked.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		/// <summary>
		/// Toggle, TextField, TextArea and HorizontalSlider return their input unchanged, where
		/// Unity returns the value the user set.
		/// </summary>
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// Returns the rectangle unchanged and never calls func, so the window's contents never
		/// run; Unity calls the window function and returns the possibly moved rectangle.
		/// </summary>
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return screenRect; }
	}

	public class GUILayoutUtility
	{
		/// <summary>
		/// A fixed rectangle, where Unity returns the layout rectangle of the last control.
		/// </summary>
		public static Rect GetLastRect() { return new Rect(0f, 0f, 1f, 1f); }
	}

	public class GUIUtility
	{
		static readonly Dictionary<KeyValuePair<Type, int>, object> s_States = new Dictionary<KeyValuePair<Type, int>, object>();

		public static int keyboardControl { get; set; }
		public static int hotControl { get; set; }
		public static string systemCopyBuffer { get; set; } = "";

		public static object GetStateObject(Type t, int controlID)
		{
			object o;
			var key = new KeyValuePair<Type, int>(t, controlID);
			if (!s_States.TryGetValue(key, out o))
				s_States[key] = o = Activator.CreateInstance(t);
			return o;
		}

		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}

	public class TextEditor
	{
		public string text { get; set; } = "";
		public int cursorIndex { get; set; }
		public int selectIndex { get; set; }
	}
}
