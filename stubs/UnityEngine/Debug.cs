// Part of the Unity engine stand-in: Debug logging to the console and to Application.RegisterLogCallback handlers.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) => Write(message, LogType.Log);
		/// <summary>
		/// The context object is ignored here, whereas Unity links the console message to that
		/// object.
		/// </summary>
		public static void Log(object message, Object context) => Write(message, LogType.Log);
		public static void LogWarning(object message) => Write(message, LogType.Warning);
		public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
		public static void LogError(object message) => Write(message, LogType.Error);
		public static void LogError(object message, Object context) => Write(message, LogType.Error);
		public static void LogException(Exception exception) => StandInEngine.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception, exception);

		static void Write(object message, LogType type) =>
			StandInEngine.Log(message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace, type, null);
	}
}
