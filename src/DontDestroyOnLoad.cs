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
			// Only the component is removed here, so the duplicate GameObject itself stays in the
			// new scene.
			Destroy(this);
			return;
		}
		isExist = true;
		DontDestroyOnLoad(gameObject);
	}
}
