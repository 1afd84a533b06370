// Stand-in for UnityEngine's Debug (the real engine is not available here): messages go to the console; Logged lets others listen.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool Echo = true;
		public static event Action<LogType, string> Logged;

		static void Write(LogType type, string prefix, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			if (Echo) Console.Out.WriteLine(prefix + s);
			Logged?.Invoke(type, s);
		}
		public static void Log(object message) { Write(LogType.Log, "", message); }
		public static void Log(object message, Object context) { Write(LogType.Log, "", message); }
		public static void LogWarning(object message) { Write(LogType.Warning, "WARNING: ", message); }
		public static void LogError(object message) { Write(LogType.Error, "ERROR: ", message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, "ERROR: ", message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, "EXCEPTION: ", exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, "EXCEPTION: ", exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}
