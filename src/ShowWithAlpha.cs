using System;
using UnityEngine;

/// <summary>
/// Fades the sprite on this object from its current alpha to DestinationAlpha over Duration
/// seconds of scaled game time, then calls back. Stop ends a fade without calling back.
/// </summary>
public class ShowWithAlpha : MonoBehaviour
{
	public float DestinationAlpha = 1f;
	public float Duration = 0.25f;

	private tk2dBaseSprite _sprite;
	private bool _isPlaying = false;
	private float _fromAlpha;
	private float _elapsed;
	private Action _callback;

	public void Play(Action callback = null)
	{
		_sprite = GetComponent<tk2dBaseSprite>();
		_fromAlpha = _sprite.color.a;
		_elapsed = 0f;
		_callback = callback;
		_isPlaying = true;
	}

	public void Stop()
	{
		_isPlaying = false;
		_callback = null;
	}

	void Update()
	{
		if (!_isPlaying)
		{
			return;
		}

		_elapsed += Time.deltaTime;
		float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
		Color color = _sprite.color;
		_sprite.color = new Color(color.r, color.g, color.b, Mathf.Lerp(_fromAlpha, DestinationAlpha, t));

		if (t >= 1f)
		{
			Action callback = _callback;
			Stop();
			if (callback != null)
			{
				callback();
			}
		}
	}
}
