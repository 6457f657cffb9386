using System;
using UnityEngine;

/// <summary>
/// Fades a tk2d sprite's alpha over time (scaled game time), keeping its RGB, then calls back. The
/// sprite may sit on another object than this animator. A new fade replaces a running one, whose
/// callback then runs when the new fade ends (callers wait on it: the board overlay's hide after a
/// move, which a later hide without callback replaces). The fade runs while this object is active.
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour
{
	private tk2dBaseSprite _sprite;
	private float _fromAlpha;
	private float _toAlpha;
	private float _duration;
	private float _elapsed;
	private Action _callback;

	public void ChangeAlpha(tk2dBaseSprite sprite, float toAlpha, float seconds, Action callback = null)
	{
		_sprite = sprite;
		_fromAlpha = sprite.color.a;
		_toAlpha = toAlpha;
		_duration = seconds;
		_elapsed = 0f;
		_callback += callback;

		// A zero-length fade is applied at once, in the same call.
		if (seconds <= 0f)
		{
			Step(0f);
		}
	}

	void Update()
	{
		if (_sprite != null)
		{
			Step(Time.deltaTime);
		}
	}

	private void Step(float deltaTime)
	{
		_elapsed += deltaTime;
		float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
		Color color = _sprite.color;
		_sprite.color = new Color(color.r, color.g, color.b, Mathf.Lerp(_fromAlpha, _toAlpha, t));

		if (t >= 1f)
		{
			Action callback = _callback;
			_sprite = null;
			_callback = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
