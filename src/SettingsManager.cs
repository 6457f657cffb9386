/*
 * Holds three on/off preferences: music, sound effects and pushes. They are loaded in Awake with
 * true as the default and saved on each toggle. Start and the music and SFX toggles apply the
 * flags to AudioManager right away.
 */
using UnityEngine;

public class SettingsManager : MonoBehaviour {

	private static SettingsManager _instance = null;
	public static SettingsManager Instance { get { return _instance; } }
	
	public bool IsMusicEnabled;
	public bool IsSFXEnabled;
	public bool IsPushesEnabled;
	
	void Awake() {
		if (_instance != null) return;
		
		_instance = this;	
		
		LoadStats();
	}
	
	void LoadStats() {
		IsMusicEnabled = SaveLoadManager.Instance.GetBool("MusicEnabled", true);
		IsSFXEnabled = SaveLoadManager.Instance.GetBool("SFXEnabled", true);
		IsPushesEnabled = SaveLoadManager.Instance.GetBool("PushesEnabled", true);
	}

	void Start () {
		// Applies the saved SFX flag to the supporters audio source once the scene starts.
		if (!IsSFXEnabled) {
			AudioManager.Instance.SupportersSource.mute = true;
		} else {
			AudioManager.Instance.SupportersSource.mute = false;
		}
	}
	
	void Update () {
	
	}
	
	public void ToggleMusic() {
		IsMusicEnabled = !IsMusicEnabled;
		SaveLoadManager.Instance.SetBool("MusicEnabled", IsMusicEnabled);
			
		// Toggle music
		if (!IsMusicEnabled) {
			AudioManager.Instance.Stop();
		} else {
			AudioManager.Instance.PlayLooped();
		}
	}
	
	public void ToggleSFX() {
		IsSFXEnabled = !IsSFXEnabled;
		SaveLoadManager.Instance.SetBool("SFXEnabled", IsSFXEnabled);
		
		if (!IsSFXEnabled) {
			AudioManager.Instance.SupportersSource.mute = true;
		} else {
			AudioManager.Instance.SupportersSource.mute = false;
			// The supporters idle sound is restarted only when a GameManager exists.
			if (GameManager.Instance != null) {
				AudioManager.Instance.PlaySupportersIdle();
			}
			
		}
	}
	
	public void TogglePushes() {
		IsPushesEnabled = !IsPushesEnabled;
		SaveLoadManager.Instance.SetBool("PushesEnabled", IsPushesEnabled);
	}

}
