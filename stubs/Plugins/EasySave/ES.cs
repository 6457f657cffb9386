// Stand-in for Easy Save (the ES and ES2 calls the game makes): one key/value store shared by both
// names, kept as a JSON object in EasySave.json under Application.persistentDataPath. It is read when
// first used (again whenever persistentDataPath has changed) and written after every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES
{
	static Dictionary<string, JsonElement> store;
	static string loadedFrom;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "EasySave.json"); }
	}

	internal static Dictionary<string, JsonElement> Store
	{
		get
		{
			Init();
			return store;
		}
	}

	internal static void Write()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
		File.WriteAllText(loadedFrom, JsonSerializer.Serialize(store));
	}

	public static void Init()
	{
		string path = FilePath;
		if (store == null || loadedFrom != path)
		{
			store = File.Exists(path)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
				: new Dictionary<string, JsonElement>();
			loadedFrom = path;
		}
	}

	public static T Load<T>(string key, T defaultValue)
	{
		JsonElement value;
		return Store.TryGetValue(key, out value) ? value.Deserialize<T>() : defaultValue;
	}

	public static void Save<T>(string key, T value)
	{
		Store[key] = JsonSerializer.SerializeToElement(value);
		Write();
	}
}

public static class ES2
{
	public static bool Exists(string key)
	{
		return ES.Store.ContainsKey(key);
	}

	public static void Delete(string key)
	{
		if (ES.Store.Remove(key))
			ES.Write();
	}
}
