// Part of the Unity engine stand-in: PlayerPrefs kept in memory, saved to <persistentDataPath>/PlayerPrefs.json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		// value: "i:<int>" or "s:<string>"
		static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		public static void SetInt(string key, int value) => s_values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => s_values[key] = "s:" + value;
		public static int GetInt(string key, int defaultValue) =>
			s_values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) =>
			s_values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;

		/// <summary>
		/// Writes the whole dictionary as one JSON object of prefixed strings, creating the folder
		/// first, where Unity keeps prefs in a platform store such as the registry or a plist.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_values));
		}
		internal static void LoadFile()
		{
			s_values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))) s_values[kv.Key] = kv.Value;
		}
		internal static void Clear() => s_values.Clear();
	}
}
