/*
 * Doubles PowerupsManager's fans-support multiplier for six duel results, which it counts through
 * GameManager's duel-result-finished event. Once the count runs out, it destroys its own object,
 * which unsubscribes and resets the multiplier to 1.
 */
using UnityEngine;

public class PowerUpFansSupportController : MonoBehaviour {

	public int turnsLeft;

	private static PowerUpFansSupportController _instance = null;
	public static PowerUpFansSupportController Instance {
		get {
			return _instance;
		}
	}

	void Awake () {
		
		// A later instance leaves Instance pointing at the first one and stays alive.
		if (_instance != null) {
			return;
		}

		_instance = this;
	}

	void OnStart(){
		PowerupsManager.Instance.FansSupportMultiplier = 2f;
		this.turnsLeft = 6;
		this.SubscribeToDuelResultFinished ();
	}

	void OnFinish(){
		PowerupsManager.Instance.FansSupportMultiplier = 1f;
	}

	void Destroy(){
		Destroy(this.gameObject);
	}
	void SubscribeToDuelResultFinished(){
		GameManager.Instance.SubscribeToDuelResultFinishedEvent (DecreaseTurnsCounter);
	}

	void UnSubscribeToDuelResultFinished(){
		GameManager.Instance.UnSubscribeToDuelResultFinishedEvent (DecreaseTurnsCounter);
	}

	void DecreaseTurnsCounter(){
		// Each finished duel decrements the count; starting from 6, the sixth result brings it to
		// 0 and destroys the object.
		this.turnsLeft--;
		if (turnsLeft <= 0) {
			Destroy();
		}
	}

	/// <summary>
	/// Unsubscribes and restores the multiplier on any destruction, not only when the countdown
	/// ends.
	/// </summary>
	void OnDestroy(){
		this.UnSubscribeToDuelResultFinished ();
		OnFinish ();
	}

	// Use this for initialization
	void Start () {
		OnStart ();
	}
}
