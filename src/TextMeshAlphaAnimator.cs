using System;
using UnityEngine;

/// <summary>
/// Fades a tk2d text mesh's alpha (see AlphaAnimator). A new fade replaces a running one, whose
/// callback is then dropped.
/// </summary>
public class TextMeshAlphaAnimator : AlphaAnimator
{
	public void ChangeAlpha(tk2dTextMesh text, float toAlpha, float seconds, Action callback = null)
	{
		Callback = callback;
		Fade(text, () => text.color, color => text.color = color, toAlpha, seconds);
	}
}
