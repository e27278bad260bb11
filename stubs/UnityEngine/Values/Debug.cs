// Stands in for UnityEngine.Debug: writes the log to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
			Application.CallLogCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		// Nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			switch (type) {
			case LogType.Log: Console.WriteLine(text); break;
			case LogType.Warning: Console.WriteLine("Warning: " + text); break;
			default: Console.WriteLine(type + ": " + text); break;
			}
			// As a build that logs no stack trace for plain messages.
			Application.CallLogCallback(text, type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}
	}
}
