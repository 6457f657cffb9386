/*
 * Plays a list of sprite animators as a staggered fireworks show, starting each one 0.15 seconds
 * after the previous one. When the last animator raises an animation event, all animators are
 * hidden and stopped, and then the caller's callback runs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class StadiumFireworksController : MonoBehaviour {
	public List<tk2dSpriteAnimator> Fireworks = new List<tk2dSpriteAnimator>();

	Action OnFinishCallback;

	// Use this for initialization
	void Start () {
		ShowFireworks(false);
	}

	void ShowFireworks(bool show)
	{
		for(int i = 0 ; i < Fireworks.Count ; i++)
		{
			if(Fireworks[i] != null)
			{
				Fireworks[i].gameObject.SetActive(show);
			}
			if(show == false)
			{
				Fireworks[i].Stop();
			}
		}
	}

	int fireworksIndex = 0;
	public void PlayFireworksAnimation(Action callback)
	{
		fireworksIndex = 0;
		// Only the last animator's event ends the show, and each call replaces the handler left by
		// the previous call.
		Fireworks[Fireworks.Count-1].AnimationEventTriggered = ((anim, clip, idx) =>
		{
			ShowFireworks(false);
			if(callback != null)
				callback();
		});
		PlayFireworks();
	}

	void PlayFireworks()
	{
		if(fireworksIndex >= Fireworks.Count)
			return;
		Fireworks[fireworksIndex].gameObject.SetActive(true);
		Fireworks[fireworksIndex].Play();
		Utils.WaitForSecondsUtils(this, 0.15f, () =>
		{
			fireworksIndex += 1;
			PlayFireworks();
		});
	}

	// Update is called once per frame
	void Update () {
		
	}
}
