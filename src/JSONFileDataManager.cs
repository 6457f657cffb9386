/*
 * Saves one JSON text per resource label through SaveLoadManager under the key
 * "JSONCache_<label>", keeps the last text in memory, and falls back to a bundled default resource
 * when nothing is saved. Load tries the memory copy first, then the saved string, then the
 * default. When it uses the default, it also saves it, so later loads skip the resource.
 */
using System;
using System.Collections.Generic;

public class JSONFileDataManager
{
    private string _resourceLabel;
    private string _saveKey;
    private string _customDefaultLabelOverride;
    private string _dataCache = null;
    public JSONFileDataManager(string resourceLabel, string customDefaultLabelOverride = null)
    {
        _resourceLabel = resourceLabel;
        _customDefaultLabelOverride = customDefaultLabelOverride;
        _saveKey = "JSONCache_" + _resourceLabel;
        // Every construction appends to the static list, so two instances with the same label add
        // the same key twice.
        _registeredSaveKeys.Add(_saveKey);
    }

    private static List<String> _registeredSaveKeys = new List<string>();
    public static List<String> RegisteredSaveKeys { get {return _registeredSaveKeys; } }

    public string Load()
    {
        if (_dataCache != null)
        {
            return _dataCache;
        }

        string result = SaveLoadManager.Instance.GetString(_saveKey, string.Empty);

        if (String.IsNullOrEmpty(result))
        {
            UnityEngine.Debug.Log(_resourceLabel + " load from defaults");
            // For example, the label "maps" with no override reads "DefaultJsonFiles/maps"; an
            // override replaces only the file name.
            string defaultPath = "DefaultJsonFiles/" + (_customDefaultLabelOverride ?? _resourceLabel);
            // Throws if the resource is absent, because Resources.Load then returns null.
            string defaultJsonString = UnityEngine.Resources.Load<UnityEngine.TextAsset>(defaultPath).text;
            Store(defaultJsonString);
            return defaultJsonString;
        }
        else
        {
            _dataCache = result;
            return result;
        }
    }

    public void Store(string data)
    {
        // Null is refused, so it never replaces the cached or saved value.
        if (data == null)
        {
            UnityEngine.Debug.LogWarning(string.Format("JSONFileDataManager: Received null JSON text content for resource: {0}. Skipping save.", _resourceLabel));
            return;
        }
        _dataCache = data;
        SaveLoadManager.Instance.SetString(_saveKey, data);
    }
}
