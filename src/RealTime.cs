using UnityEngine;

/// <summary>
/// The real (unscaled) time of the last frame, for timers that must run while the game is paused
/// or sped up. Created on first use and kept across scenes.
/// </summary>
public class RealTime : MonoBehaviour
{
	private static RealTime _instance = null;
	public static RealTime Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject singleton = new GameObject("(singleton) RealTime");
				_instance = singleton.AddComponent<RealTime>();
				DontDestroyOnLoad(singleton);
			}
			return _instance;
		}
	}

	private float _deltaTime = 0f;
	private float _lastRealTime;

	public float DeltaTime
	{
		get { return _deltaTime; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		_lastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		_deltaTime = Time.realtimeSinceStartup - _lastRealTime;
		_lastRealTime = Time.realtimeSinceStartup;
	}
}
