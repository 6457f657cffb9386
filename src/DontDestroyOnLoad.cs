using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {

	/// <summary>
	/// Static, so it survives scene loads; it is never reset, so only the first instance ever
	/// persists.
	/// </summary>
	static bool isExist = false;
	void Start () {
		if(isExist)
		{
			// The whole duplicate GameObject is removed here, so it does not stay in the
			// new scene.
			Destroy(gameObject);
			return;
		}
		isExist = true;
		DontDestroyOnLoad(gameObject);
	}
}
