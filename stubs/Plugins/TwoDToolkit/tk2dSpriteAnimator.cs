// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimation,
// tk2dSpriteAnimationClip, tk2dSpriteAnimationFrame): plays a clip's frames at its fps over
// Time.deltaTime, shows each frame's sprite on the sprite of the same object, raises
// AnimationEventTriggered on frames that carry an event and AnimationCompleted when a Once clip
// ends. A clip missing from the library (no art) plays as a blank one-frame clip without events.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Once;
}

/// <summary>The clip library asset.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		foreach (tk2dSpriteAnimationClip clip in clips)
		{
			if (clip != null && clip.name == clipName)
			{
				return clip;
			}
		}
		return null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public int DefaultClipId;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip currentClip;
	bool playing;
	float clipTime;
	int nextFrame;	// frames shown so far, counting loops
	int playCount;

	public void Play()
	{
		if (currentClip == null && Library != null && DefaultClipId >= 0 && DefaultClipId < Library.clips.Length)
		{
			currentClip = Library.clips[DefaultClipId];
		}
		Play(currentClip ?? Placeholder(""));
	}

	public void Play(string clipName)
	{
		tk2dSpriteAnimationClip clip = Library != null ? Library.GetClipByName(clipName) : null;
		Play(clip ?? Placeholder(clipName));
	}

	void Play(tk2dSpriteAnimationClip clip)
	{
		currentClip = clip;
		playing = true;
		clipTime = 0f;
		nextFrame = 0;
		playCount++;
	}

	public void Stop()
	{
		playing = false;
	}

	static tk2dSpriteAnimationClip Placeholder(string clipName)
	{
		tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
		clip.name = clipName;
		clip.frames = new tk2dSpriteAnimationFrame[] { new tk2dSpriteAnimationFrame() };
		return clip;
	}

	protected void Update()
	{
		if (!playing)
		{
			return;
		}
		tk2dSpriteAnimationClip clip = currentClip;
		int count = clip.frames.Length;
		clipTime += Time.deltaTime;
		float framesElapsed = clip.fps > 0f ? clipTime * clip.fps : count;
		bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
		int last = once ? (int)Mathf.Min(framesElapsed, count - 1) : (int)framesElapsed;
		int play = playCount;
		for (; nextFrame <= last && count > 0; nextFrame++)
		{
			ShowFrame(clip, nextFrame % count);
			if (play != playCount || !playing)
			{
				return;	// a handler stopped or restarted the animator
			}
		}
		if (once && framesElapsed >= count)
		{
			playing = false;
			if (AnimationCompleted != null)
			{
				AnimationCompleted(this, clip);
			}
		}
	}

	void ShowFrame(tk2dSpriteAnimationClip clip, int index)
	{
		tk2dSpriteAnimationFrame frame = clip.frames[index];
		if (frame.spriteCollection != null)
		{
			tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
			if (sprite != null)
			{
				sprite.SetSprite(frame.spriteCollection, frame.spriteId);
			}
		}
		if (frame.triggerEvent && AnimationEventTriggered != null)
		{
			AnimationEventTriggered(this, clip, index);
		}
	}
}
