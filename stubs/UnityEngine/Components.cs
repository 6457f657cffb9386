// Part of the Unity engine stand-in: animation, audio, particles, colliders (state only; a 2D box answers a point test).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
	}

	// Legacy Animation: remembers what is playing; clips named in Play are blank placeholders of length 1 s.
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public List<AnimationClip> clips = new List<AnimationClip>();
		public string playing;

		public AnimationClip GetClip(string name)
		{
			var c = clips.FirstOrDefault(x => x != null && x.name == name);
			if (c == null) { c = new AnimationClip { name = name }; clips.Add(c); }
			return c;
		}
		public AnimationState this[string name] => new AnimationState { name = name, clip = GetClip(name) };
		public bool Play() { playing = clip != null ? clip.name : ""; return true; }
		public bool Play(string animation) { playing = animation; GetClip(animation); return true; }
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { if (playing == null) Play(animation); return this[animation]; }
		public AnimationState PlayQueued(string animation) => CrossFadeQueued(animation, 0f);
		public void Stop() => playing = null;
		public void Rewind() { }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool mute, isPlaying;
		public AudioClip lastOneShot;
		public void Play() => isPlaying = clip != null;
		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
		public void Stop() => isPlaying = false;
		public void Pause() => isPlaying = false;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	// Colliders take part in no physics: triggers are delivered by the host or tests calling the method Unity would.
	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}
	public class SphereCollider : Collider
	{
	}
	public class Collider2D : Behaviour
	{
	}
	// A box centred on its object, which a point test (a mouse click) finds.
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}
	public static class Physics2D
	{
		// The first enabled box on an active object holding the world point.
		public static Collider2D OverlapPoint(Vector2 point) => Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c => c.enabled
			&& Mathf.Abs(point.x - c.transform.position.x) <= c.size.x / 2f && Mathf.Abs(point.y - c.transform.position.y) <= c.size.y / 2f);
	}
}
