/*
 * Picks a weather effect for the current stadium when the scene starts and shows it by enabling
 * the matching particle system. The candidate list always holds None and may gain one effect from
 * the field type, so a stadium that allows rain or snow gets it about half the time. SetWeather
 * stops and hides both systems, records the choice through CurrentWeatherSystem and then plays the
 * chosen one.
 */
using UnityEngine;
using System.Collections.Generic;

public enum WeatherSystem {
	None    = 0,
	Rain    = 1,
	Snow    = 2,

	Last = Snow
}

public class WeatherManager : MonoBehaviour {
	private static WeatherManager _instance = null;
	public static WeatherManager Instance { get { return _instance; } }

	WeatherSystem _currentWeatherSystem;

	public ParticleSystem Rain;
	public ParticleSystem Snow;

	private void Awake () {
		if(_instance != null) { return; }
		_instance = this;
	}
	
	public WeatherSystem CurrentWeatherSystem {
		get {
			return _currentWeatherSystem;
		}
		set {
			// The change check ends the loop between this setter and SetWeather, which assigns
			// this property again; on the second pass the value is already equal, so nothing more
			// happens.
			if (_currentWeatherSystem != value) {
				_currentWeatherSystem = value;
				SetWeather (_currentWeatherSystem);
			}
		}
	}
	private void Start () {
		SetWeatherForCurrentStadium();
	}

	private void SetWeatherForCurrentStadium() {
		EnumPlayingField playingField = SharedManager.Instance.CurrentMapData.PlayingFieldType;
		List<WeatherSystem> weatherSystems = new List<WeatherSystem>();
		weatherSystems.Add(WeatherSystem.None);
		switch(playingField) {
		case EnumPlayingField.Sand:
			break;
		case EnumPlayingField.Snow:
			// Snow is offered only when StadiumType is not 2, and rain only on grass with
			// StadiumType 0 once the tutorial is complete.
			if(SharedManager.Instance.CurrentMapData.StadiumType != 2) {
				weatherSystems.Add(WeatherSystem.Snow);	
			}
			break;
		case EnumPlayingField.Grass:
			if(SharedManager.Instance.CurrentMapData.StadiumType == 0 && TutorialManager.Instance.TutorialIsCompleted) {
				weatherSystems.Add(WeatherSystem.Rain);
			}
			break;
		}
		if(weatherSystems.Count == 1) {
			SetWeather(weatherSystems[0]);
		} else {
			// The upper bound is exclusive, so with two candidates the index is 0 or 1.
			int index = Random.Range(0, weatherSystems.Count);
			SetWeather(weatherSystems[index]);
		}
	}

	private void Update () {
	}
	
	public void SetWeather (WeatherSystem weather) {
		StopAllWeather();
		
		CurrentWeatherSystem = 	weather;
		
		switch (weather) {
		case WeatherSystem.Rain:
			Rain.gameObject.SetActive(true);
			Rain.Play();
			break;
			
		case WeatherSystem.Snow:
			Snow.gameObject.SetActive(true);
			Snow.Play();
			break;
		default:
			break;
		}
		
	}
	
	private void StopAllWeather () {
		Rain.Stop();
		Snow.Stop();
		
		Rain.gameObject.SetActive(false);
		Snow.gameObject.SetActive(false);
	}
}
