// Stand-in for UnityEngine.Debug (Unity engine): log lines go to Debug.Sink (default: the console).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		/// <summary>Where log lines go; the host or a test may replace it.</summary>
		public static Action<LogType, string> Sink = DefaultSink;

		public static bool developerConsoleVisible { get; set; }

		static void DefaultSink(LogType type, string message)
		{
			if (type == LogType.Log)
				Console.WriteLine(message);
			else
				Console.WriteLine("[" + type + "] " + message);
		}

		static void Write(LogType type, string message)
		{
			Action<LogType, string> sink = Sink;
			if (sink != null)
				sink(type, message);
		}

		static string Str(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Write(LogType.Log, Str(message)); }
		/// <summary>
		/// The context object is ignored here, while Unity uses it to tie the console entry to that
		/// object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, Str(message)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message)); }
		public static void LogError(object message) { Write(LogType.Error, Str(message)); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Str(message)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception.ToString()); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			// This gives .NET's Environment.StackTrace text, not Unity's own stack frame format.
			return Environment.StackTrace;
		}
	}
}
