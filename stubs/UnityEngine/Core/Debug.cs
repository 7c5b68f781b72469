// Stand-in for UnityEngine.Debug (Unity engine): log to standard output and raise Application.logMessageReceived*.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object s_Lock = new object();


		internal static void Write(LogType type, string message, string stackTrace)
		{
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "Warning: "; break;
				case LogType.Error: prefix = "Error: "; break;
				case LogType.Assert: prefix = "Assert: "; break;
				case LogType.Exception: prefix = "Exception: "; break;
				default: prefix = ""; break;
			}
			lock (s_Lock)
			{
				Console.Out.WriteLine(prefix + message);
				Console.Out.Flush();
			}
			Application.RaiseLog(message, stackTrace ?? "", type);
		}

		static string Str(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		public static void Log(object message, Object context) { Write(LogType.Log, Str(message), null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message), null); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Str(message), null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) return;
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.ToString());
			Console.Out.WriteLine(exception.StackTrace);
		}


		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), null); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Str(message), null); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}
}
