using UnityEngine;

/// <summary>
/// Save/load manager.
/// 
/// Handles saving and loading of local values, e.g. preferences, setting values etc.
/// 
/// There is a bunch of shortcut functions / properties for convenient Get/Set.
/// </summary>
public class SaveLoadManager
{

    /// <summary>
    /// Creates the SaveLoadManager instance.
    /// </summary>
    public SaveLoadManager()
    {

        // initialize storage
        ES.Init();
    }

    /// <summary>
    /// Created lazily on first access, which also runs ES.Init; no locking is used.
    /// </summary>
    private static SaveLoadManager _instance = null;
    /// <summary>
    /// Instance of this singleton.
    /// </summary>
    public static SaveLoadManager Instance
    {
        get
        {
            // Not a MonoBehaviour, so it lives for the whole process and survives scene loads.
            if (_instance == null) _instance = new SaveLoadManager();
            return _instance;
        }
    }

    /// <summary>
    /// Gets the int from the storage.
    /// </summary>
    /// <returns>The value read from the storage converted to int.</returns>
    /// <param name="key">Key (basically a file name).</param>
    /// <param name="defaultValue">Default value - used when the file is not present (e.g. first run)</param>
    public int GetInt(string key, int defaultValue = 0)
    {
        // Each key is stored independently through Easy Save, and the default is returned when the
        // key has never been saved.
        return ES.Load<int>(key, defaultValue);
    }

    public long GetLong(string key, long defaultValue = 0)
    {
        return ES.Load<long>(key, defaultValue);
    }

    /// <summary>
    /// Long values use their own keys; reading a key with a different type than it was saved with
    /// is not reconciled here.
    /// </summary>
    public void SetLong(string key, long value)
    {
        ES.Save(key, value);
    }

    /// <summary>
    /// Saves the int value to storage.
    /// </summary>
    /// <param name="key">Key (file name).</param>
    /// <param name="value">Value to save.</param>
    public void SetInt(string key, int value)
    {
        ES.Save(key, value);
    }

    /// <summary>
    /// Gets the string from storage.
    /// </summary>
    /// <returns>The string from storage.</returns>
    /// <param name="key">Key (file name).</param>
    /// <param name="defaultValue">Default value (used when the key is not found in the storage, e.g. first run).</param>
    public string GetString(string key, string defaultValue = "")
    {
        return ES.Load<string>(key, defaultValue);
    }

    /// <summary>
    /// Saves the string to storage.
    /// </summary>
    /// <param name="key">Key (file name).</param>
    /// <param name="value">Value.</param>
    public void SetString(string key, string value)
    {
        // Keys share one namespace across types, so a string and an int must not reuse the same
        // key name.
        ES.Save(key, value);
    }

    /// <summary>
    /// Gets the boolean value from the storage.
    /// </summary>
    /// <returns><c>true</c>, if bool was gotten, <c>false</c> otherwise.</returns>
    /// <param name="key">Key (file name).</param>
    /// <param name="defaultValue">Default value - used when the file is not found in the storage, e.g. first run.</param>
    public bool GetBool(string key, bool defaultValue = false)
    {
        return ES.Load<bool>(key, defaultValue);
    }

    /// <summary>
    /// Sets the bool.
    /// </summary>
    /// <param name="key">Key (file name).</param>
    /// <param name="value">If set to <c>true</c> value.</param>
    public void SetBool(string key, bool value)
    {
        ES.Save(key, value);
    }

}
