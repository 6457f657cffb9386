using System;
using UnityEngine;

/// <summary>
/// Fades a tk2d sprite's alpha (see AlphaAnimator). A new fade replaces a running one, whose
/// callback then runs when the new fade ends (callers wait on it: the board overlay's hide after a
/// move, which a later hide without callback replaces).
/// </summary>
public class SpriteAlphaAnimator : AlphaAnimator
{
	public void ChangeAlpha(tk2dBaseSprite sprite, float toAlpha, float seconds, Action callback = null)
	{
		Callback += callback;
		Fade(sprite, () => sprite.color, color => sprite.color = color, toAlpha, seconds);
	}
}
