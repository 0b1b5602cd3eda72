// Stand-in for Unity's UnityEngine.Debug: the log goes to standard output.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		internal static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			Console.Out.WriteLine(prefix + message);
			Application.RaiseLog(message, stackTrace, type);
		}

		public static void Log(object message) { Write(LogType.Log, message == null ? "Null" : message.ToString(), ""); }
		/// <summary>
		/// The context object is ignored in this stub; Unity keeps it with the console entry so
		/// that selecting the entry highlights that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message == null ? "Null" : message.ToString(), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Write(LogType.Error, message == null ? "Null" : message.ToString(), Environment.StackTrace); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); Console.Out.WriteLine(exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		// Lines are drawn in the editor's scene view only.
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
