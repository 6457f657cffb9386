/*
 * Keeps one instance alive across scene loads, calls the app-open hook once on first creation, and
 * sends a "Launch" event each time the app resumes from pause.
 */
using UnityEngine;

public class AdxManager : MonoBehaviour 
{
	static AdxManager _instance = null;
	public static AdxManager Instance { get { return _instance; } }
	// Use this for initialization
	void Awake()
	{
		

		// A second copy destroys its GameObject, so the first instance keeps serving as Instance.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		_instance = this;
		DontDestroyOnLoad(this);	
		SendAppOpenEvent();
	}

	void SendAppOpenEvent()
	{
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			SendEvent("Launch", "", "");
		}
	}

	#region Public
	public void SendEvent(string eventname, string valuestr, string currency)
	{
		eventname = eventname.Replace(" ", "_");
	}

	#endregion
}
