using System;
using UnityEngine;

/// <summary>
/// Fades a target's alpha over time (scaled game time), keeping its RGB, then calls back; the base
/// of SpriteAlphaAnimator and TextMeshAlphaAnimator, which hand it their target's colour. The target
/// may sit on another object than this animator. The fade runs while this object is active.
/// </summary>
public abstract class AlphaAnimator : MonoBehaviour
{
	private UnityEngine.Object _target;
	private Func<Color> _getColor;
	private Action<Color> _setColor;
	private float _fromAlpha;
	private float _toAlpha;
	private float _duration;
	private float _elapsed;
	protected Action Callback;

	protected void Fade(UnityEngine.Object target, Func<Color> getColor, Action<Color> setColor, float toAlpha, float seconds)
	{
		_target = target;
		_getColor = getColor;
		_setColor = setColor;
		_fromAlpha = getColor().a;
		_toAlpha = toAlpha;
		_duration = seconds;
		_elapsed = 0f;

		// A zero-length fade is applied at once, in the same call.
		if (seconds <= 0f)
		{
			Step(0f);
		}
	}

	void Update()
	{
		if (_target != null)
		{
			Step(Time.deltaTime);
		}
	}

	private void Step(float deltaTime)
	{
		_elapsed += deltaTime;
		float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
		Color color = _getColor();
		_setColor(new Color(color.r, color.g, color.b, Mathf.Lerp(_fromAlpha, _toAlpha, t)));

		if (t >= 1f)
		{
			Action callback = Callback;
			_target = null;
			Callback = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
