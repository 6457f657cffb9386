/*
 * Runs a countdown bar. SetTime hides the clock, then after the delay shows it with the full time.
 * Update drains the bar as remaining time over total and, at zero, hides the clock and calls the
 * callback.
 */
using System;
using UnityEngine;

public class OrbTimerController : MonoBehaviour
{
    public tk2dUIProgressBar ProgressBar;
    public GameObject Clock;

    float _currentTime;
    float _maxTime;
    int _setTimeId;

    Action callback;

	// Use this for initialization
	void Start () 
    {
        _currentTime = 0.0f;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (Clock.activeSelf && _currentTime > 0.0f)
        {
            _currentTime -= Time.deltaTime;

            float progress = _currentTime / _maxTime;

            ProgressBar.Value = progress;

            if (_currentTime <= 0.0f)
            {
                Clock.SetActive(false);

                if (callback != null)
                {
                    callback();
                }
            }
        }
    }

    public void SetTime(float _time, float _delay, Action _callback)
    {
        Clock.SetActive(false);

        _currentTime = 0.0f;
        _maxTime = _time;
        // Each call takes a new id, so a pending start from an older call sees a mismatch and
        // returns. For example, SetTime(10, 1, a) followed within a second by SetTime(5, 0, b)
        // leaves only the 5-second run.
        int setTimeId = ++_setTimeId;
      
        callback = _callback;

        Utils.WaitForSecondsUtils(this, _delay, () =>
        {
            if (setTimeId != _setTimeId)
            {
                return;
            }
            Clock.SetActive(true);
            _currentTime = _time;
        });
    }
}
