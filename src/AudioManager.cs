/*
 * Plays the game's music and sound effects by string key. Start copies the inspector array
 * SoundEffectsArray into two dictionaries, one for the clip and one for the volume of each key.
 * Methods that look up a key throw if they run before Start or get a key that is not in the array.
 * Music plays on this GameObject's own AudioSource, and iTween tweens animate its volume by
 * calling ChangeMusicVolume by name. Effects go through tk2dUIAudioManager at their stored volume,
 * while SupportersSource loops the crowd sound that PlaySupporters pauses for reaction clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
	public SoundEffectEntry[] SoundEffectsArray;
	private Dictionary<string, AudioClip> SoundEffectsDict;
	private Dictionary<string, float> SoundEffectsVolumesDict;
	
	public AudioSource SupportersSource;
	public AudioClip[] SupportersIdleClips; // [0] = Small, [1] = Medium, [2] = Large
	
	public string AwaitingMusic;
	
	private float currentMusicVolume;
	
	/// <summary>
	/// Set by the first Awake; a later instance's Awake returns early and leaves this pointing at
	/// the first one.
	/// </summary>
	private static AudioManager _instance = null;
	public static AudioManager Instance {
		get {
			return _instance;	
		}
	}
	
	void Awake()
	{
		if(_instance != null)
			return;
		
		_instance = this;
		
		// PlayLooped uses no dictionary, so it can play the AudioSource's preset clip here, before
		// Start has built them.
		_instance.PlayLooped();
	}

	// Use this for initialization
	void Start ()
	{
		
		SoundEffectsDict = new Dictionary<string, AudioClip>();
		SoundEffectsVolumesDict = new Dictionary<string, float>();
		
		for(int i = 0; i < SoundEffectsArray.Length; i++)
		{
			// Dictionary.Add throws ArgumentException on a repeated key, so every entry in
			// SoundEffectsArray needs a distinct Key.
			SoundEffectsDict.Add(SoundEffectsArray[i].Key, SoundEffectsArray[i].Clip);
			SoundEffectsVolumesDict.Add(SoundEffectsArray[i].Key, SoundEffectsArray[i].volume);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void PlayLooped()
	{
		if(!SettingsManager.Instance.IsMusicEnabled)
			return;
		
		audio.Play();
	}
	
	public void PlayOnce()
	{
		if(!SettingsManager.Instance.IsMusicEnabled)
			return;

		audio.PlayOneShot(audio.clip);
	}
	
	public void SetMusic(string _music)
	{
		
		// When the requested track is already the clip, nothing happens, so it is not restarted by
		// Play. Unlike SetJingle, the volume is left as it is.
		if(audio.clip != SoundEffectsDict[_music])
		{
			audio.clip = SoundEffectsDict[_music];
			
			PlayLooped();
		}
	}
	
	public void SetJingle(string _music)
	{
		
		// The jingle becomes the music source's clip, so a later SetMusic with the previous track
		// sees a different clip and starts it again.
		if(audio.clip != SoundEffectsDict[_music])
		{
			audio.clip = SoundEffectsDict[_music];
			audio.volume = SoundEffectsVolumesDict[_music];
			
			PlayOnce();
		}
	}
	
	public void PlaySFX(string _soundEffect)
	{
		if(!SettingsManager.Instance.IsSFXEnabled)
			return;
		
		tk2dUIAudioManager.Instance.Play(SoundEffectsDict[_soundEffect], SoundEffectsVolumesDict[_soundEffect]);
	}
	
	public void PlayButtonSFX()
	{
		
		// Integer Random.Range excludes the upper bound and gives 0 to 3, one case for each button
		// sound.
		int random = Random.Range(0, 4);
		switch(random)
		{
		case 0:
			PlaySFX(SoundEffects.MenusButton_01);
			break;
		case 1:
			PlaySFX(SoundEffects.MenusButton_02);
			break;
		case 2:
			PlaySFX(SoundEffects.MenusButton_03);
			break;
		case 3:
			PlaySFX(SoundEffects.MenusButton_04);
			break;
		}
	}
	
	public void PlayWhistle()
	{
		
		if(Random.Range(0f, 1f) <= 0.5f)
		{
			PlaySFX(SoundEffects.Whistle);
		} else {
			PlaySFX(SoundEffects.Whistle2);
		}
	}
	
	public void PlayGoal(int stadiumType)
	{
		PlaySFX(SoundEffects.VOCGoal[Random.Range(0, SoundEffects.VOCGoal.Length)]);
		
		// A stadiumType of 2 picks the large crowd pool and 1 the medium one; any other value
		// falls through to the small one.
		if(stadiumType == 2)
		{
			PlaySupporters(SoundEffects.SupportersGoalSuccessLarge[Random.Range(0, SoundEffects.SupportersGoalSuccessLarge.Length)]);
			
		} else if (stadiumType == 1) {
			
			PlaySupporters(SoundEffects.SupportersGoalSuccessMedium[Random.Range(0, SoundEffects.SupportersGoalSuccessMedium.Length)]);
			
		} else {
			
			PlaySupporters(SoundEffects.SupportersGoalSuccessSmall[Random.Range(0, SoundEffects.SupportersGoalSuccessSmall.Length)]);
		}
	}
	
	public void FadeInMusic(string _music, float time)
	{
		
		// iTween calls ChangeMusicVolume by name on this GameObject with each interpolated value,
		// so renaming that method stops the fade from changing the volume. ignoretimescale keeps
		// the tween running while Time.timeScale is 0.
		iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", time,
			"ignoretimescale", true,
			"from", audio.volume,
			"to", SoundEffectsVolumesDict[_music],
			"onupdatetarget", gameObject,
			"onupdate", "ChangeMusicVolume"
			)
		);
		
		// The clip is swapped at once while the tween moves the volume from its current level to
		// the track's stored volume. If the clip is already this track, SetMusic leaves it playing
		// and only the volume moves.
		SetMusic(_music);		
	}
	
	public void FadeOutMusic(float time)
	{
		iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", time,
			"ignoretimescale", true,
			"from", audio.volume,
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "ChangeMusicVolume"
			)
		);
	}
	
	public void FadeBetweenMusicTracks(string _music, float timeOut, float timeIn)
	{
		
		// The check skips a track that is already playing or already queued, so repeated calls
		// during a crossfade don't stack tweens.
		if(audio.clip != SoundEffectsDict[_music] && AwaitingMusic != _music)
		{
			
			AwaitingMusic = _music;
			
			// After the volume fades to 0 over timeOut, iTween calls FadeBetweenMusicTracks_Next
			// with timeIn as its parameter.
			iTween.ValueTo(gameObject, iTween.Hash(
				"isLocal", true,
				"time", timeOut,
				"ignoretimescale", true,
				"from", audio.volume,
				"to", 0f,
				"onupdatetarget", gameObject,
				"onupdate", "ChangeMusicVolume",
				"oncompletetarget", gameObject,
				"oncompleteparams", timeIn,
				"oncomplete", "FadeBetweenMusicTracks_Next"
				)
			);	
		}
	}
	
	public void FadeOutMusicForAchievementSound()
	{
		currentMusicVolume = audio.volume;
		iTween.ValueTo(gameObject, iTween.Hash(
			"isLocal", true,
			"time", 0.3f,
			"ignoretimescale", true,
			"from", audio.volume,
			"to", 0f,
			"onupdatetarget", gameObject,
			"onupdate", "ChangeMusicVolume",
			"oncompletetarget", gameObject,
			"oncomplete", "FadeInBackMusicAfterAchievementSound"
			)
		);	
	}
	
	public void FadeInBackMusicAfterAchievementSound()
	{
		// After the 0.3 s fade-out, this waits 1.5 s and then fades back over 0.3 s, so the music
		// is lowered for about 2.1 s in all.
		iTween.ValueTo(gameObject, iTween.Hash(
			"delay", 1.5f,
			"isLocal", true,
			"time", 0.3f,
			"ignoretimescale", true,
			"from", audio.volume,
			"to", currentMusicVolume,
			"onupdatetarget", gameObject,
			"onupdate", "ChangeMusicVolume"
			)
		);	
	}
	
	public void FadeBetweenMusicTracks_Next(object param)
	{
		FadeInMusic(AwaitingMusic, (float)param);
		// Cleared after FadeInMusic has read it, so a later FadeBetweenMusicTracks can queue the
		// same name again.
		AwaitingMusic = null;
	}
	
	public void ChangeMusicVolume(float volume)
	{
		audio.volume = volume;
	}
	
	public void PlaySaved(int stadiumType)
	{
		PlaySFX(SoundEffects.VOCSaved[Random.Range(0, SoundEffects.VOCSaved.Length)]);
		
		if(stadiumType == 2)
		{
			
			PlaySupporters(SoundEffects.SupportersGoalFailLarge[Random.Range(0, SoundEffects.SupportersGoalFailLarge.Length)]);
			
		} else if (stadiumType == 1) {
			
			PlaySupporters(SoundEffects.SupportersGoalFailMedium[Random.Range(0, SoundEffects.SupportersGoalFailMedium.Length)]);
			
		} else {
			
			PlaySupporters(SoundEffects.SupportersGoalFailSmall[Random.Range(0, SoundEffects.SupportersGoalFailSmall.Length)]);
			
		}
	}
	
	public void Stop()
	{
		audio.Stop();
	}
	
	public void PlaySupportersIdle()
	{
		if(!SettingsManager.Instance.IsSFXEnabled)
			return;
		
		SupportersSource.Play();
	}
	
	public void StopSupportersIdle()
	{
		SupportersSource.Stop();
	}
	
	private void pauseSupporters()
	{
		SupportersSource.Pause();
	}
	
	public void PlaySupporters(string sfx)
	{
		// The crowd loop is paused while the reaction clip plays. PlaySupportersIdle then runs
		// from a callback handed to Utils.WaitForSecondsUtils with 2f, and it checks IsSFXEnabled
		// again, so the loop stays off if effects were turned off in the meantime.
		pauseSupporters();
		
		PlaySFX(sfx);
		
		Utils.WaitForSecondsUtils(this, 2f, () => 
		{
            PlaySupportersIdle();
        });

	}
	
	public void SetSupportersIdle(int stadiumType)
	{
		if(!SettingsManager.Instance.IsSFXEnabled)
			return;
		
		// stadiumType indexes SupportersIdleClips directly and must be a valid index. Unlike
		// PlayGoal and PlaySaved, which treat other values as small, this has no fallback.
		SupportersSource.clip = SupportersIdleClips[stadiumType];
		SupportersSource.Play();
	}
}
