// Part of the Unity engine stand-in: simulated time (a frame is 1/60 s; never the wall clock) and Application.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Simulated frame time and application state: StandInEngine sets the time values, and
	/// Application hands level loads, quits and URLs to StandInEngine.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
				static float _timeScale = 1f;
		public static float timeScale
		{
			get => _timeScale;
			set => _timeScale = value < 0 ? 0 : value;
		}
		internal static void ResetAll()
		{
			deltaTime = time = unscaledTime = realtimeSinceStartup = 0;
			frameCount = 0;
			_timeScale = 1f;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
	}

	public delegate void LogCallback(string condition, string stackTrace, LogType type);

	public static class Application
	{
		internal static string s_loadedLevelName = "";
		internal static int s_loadedLevel = -1;
		internal static string s_persistentDataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");
		internal static LogCallback s_logCallback;

		// At the end of the frame (see StandInEngine.LoadScene).
		public static void LoadLevel(string name) => StandInEngine.RequestLoad(name);
		public static string loadedLevelName => s_loadedLevelName;
		public static int loadedLevel => s_loadedLevel;

		// Set through StandInEngine.SetPersistentDataPath.
		public static string persistentDataPath => s_persistentDataPath;
		// The player's data folder (Unity's <name>_Data) inside the program's folder.
		public static string dataPath => System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
		public static RuntimePlatform platform => StandInEngine.Platform;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only records the URL in StandInEngine.OpenedUrls; Unity opens it instead.
		/// </summary>
		public static void OpenURL(string url) => StandInEngine.OpenedUrls.Add(url);
		public static void Quit() => StandInEngine.QuitRequested = true;
		public static void RegisterLogCallback(LogCallback handler) => s_logCallback = handler;
	}
}
