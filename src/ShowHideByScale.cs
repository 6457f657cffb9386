using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pops this object in by scale, and with hide set keeps it shown for the given time and scales it
/// out again; then calls back. A new Play replaces a running one.
/// </summary>
public class ShowHideByScale : MonoBehaviour
{
	public float ScaleTime = 0.25f;

	public void Play(Action callback, bool hide, float time)
	{
		StopAllCoroutines();
		StartCoroutine(ShowAndHide(callback, hide, time));
	}

	private IEnumerator ShowAndHide(Action callback, bool hide, float time)
	{
		yield return StartCoroutine(ScaleTo(0f, 1f));
		if (hide)
		{
			yield return new WaitForSeconds(time);
			yield return StartCoroutine(ScaleTo(1f, 0f));
		}
		if (callback != null)
		{
			callback();
		}
	}

	private IEnumerator ScaleTo(float from, float to)
	{
		float elapsed = 0f;
		while (elapsed < ScaleTime)
		{
			transform.localScale = Vector3.one * Mathf.Lerp(from, to, elapsed / ScaleTime);
			yield return null;
			elapsed += Time.deltaTime;
		}
		transform.localScale = Vector3.one * to;
	}
}
