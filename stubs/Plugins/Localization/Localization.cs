// Stand-in for NGUI's Localization: the language saved in PlayerPrefs "Language" (English at first)
// is read from the key = value text asset Resources/Localization/<language> with the tree's
// ByteReader; a key that is missing is returned as it is.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static Localization mInstance;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new Localization();
				mInstance.Load(PlayerPrefs.GetString("Language", "English"));
			}
			return mInstance;
		}
	}

	void Load(string language)
	{
		TextAsset asset = Resources.Load<TextAsset>("Localization/" + language);
		if (asset != null)
			mDictionary = new ByteReader(asset).ReadDictionary();
		PlayerPrefs.SetString("Language", language);
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}

	public string Get(string key)
	{
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}

	public bool Contains(string key)
	{
		return mDictionary.ContainsKey(key);
	}
}
