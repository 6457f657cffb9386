using System;
using UnityEngine;

/// <summary>
/// A countdown written into a label as prefix + time left ("1d 02:03:04", or "02:03:04" under a
/// day), counted in real time. At zero it calls back once and removes its own object (each timer
/// is made on a new object of its own).
/// </summary>
public class Timer : MonoBehaviour
{
	private tk2dTextMesh _label;
	private string _prefix;
	private float _endTime;
	private Action _onFinished;
	private bool _isRunning = false;

	public void SetTimer(tk2dTextMesh label, string prefix, TimeSpan remaining, Action onFinished)
	{
		_label = label;
		_prefix = prefix;
		_endTime = Time.realtimeSinceStartup + (float)remaining.TotalSeconds;
		_onFinished = onFinished;
		_isRunning = true;
		ShowTimeLeft();
	}

	void Update()
	{
		if (!_isRunning)
		{
			return;
		}

		if (Time.realtimeSinceStartup >= _endTime)
		{
			_isRunning = false;
			if (_onFinished != null)
			{
				_onFinished();
			}
			Destroy(gameObject);
			return;
		}

		ShowTimeLeft();
	}

	private void ShowTimeLeft()
	{
		TimeSpan left = TimeSpan.FromSeconds(Mathf.Max(0f, _endTime - Time.realtimeSinceStartup));
		string time = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);
		if (left.Days > 0)
		{
			time = left.Days + "d " + time;
		}
		_label.text = _prefix + time;
	}
}
