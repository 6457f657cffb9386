// The events of the legacy animation clips (art the tree lacks): Unity calls a method of the object's scripts by
// name when a playing clip passes an event. The host puts this beside each Animation whose scripts wait for such
// a call and sends, when a clip that has events reaches its end, the methods the code expects from it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed class ClipEvents : MonoBehaviour
	{
		/// <summary>Script type -> clip name ("*": any clip) -> the methods its events call, in order.</summary>
		public static readonly Dictionary<string, Dictionary<string, string[]>> Table = new Dictionary<string, Dictionary<string, string[]>>
		{
			{ "DamageController", new Dictionary<string, string[]> { { "*", new[] { "animFinished" } } } },
			{ "RefereeAnimationController", new Dictionary<string, string[]> { { "*", new[] { "OnFinished" } } } },
			{ "PlayersAnimationsController", new Dictionary<string, string[]> { { "*", new[] { "animationFinished" } } } },
			{ "GoalAnimationPart1Controller", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{ "GoalAnimationPart2Controller", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{ "GoalAnimationPart3Controller", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{ "GoalAnimationPart4Controller", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{ "GoalAnimationPart4_savedController", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{ "GoalAnimationPart5Controller", new Dictionary<string, string[]> { { "*", new[] { "Finished" } } } },
			{
				"PowerupAnimationsController", new Dictionary<string, string[]>
				{
					{ "MagicSkillEnter", new[] { "PowerupContainerEnterAnimationFinished" } },
					{ "MagicSkillExit", new[] { "PowerupContainerExitAnimationFinished" } },
				}
			},
			{ "PlayerSkeletonController", new Dictionary<string, string[]> { { "Shoot", new[] { "ShootLegNearBall", "ShootFinished" } } } },
		};

		Animation anim;
		Dictionary<string, string[]> events;
		string clip;
		float elapsed;

		void Update()
		{
			if (anim == null)
			{
				anim = GetComponent<Animation>();
				events = GetComponents<MonoBehaviour>().Select(b => b.GetType().Name).Where(Table.ContainsKey).Select(n => Table[n]).FirstOrDefault();
			}
			if (anim == null || events == null || !anim.enabled || anim.playing == null)
			{
				clip = null;
				return;
			}
			if (anim.playing != clip)
			{
				clip = anim.playing;
				elapsed = 0f;
			}
			string[] methods;
			if (!events.TryGetValue(clip, out methods) && !events.TryGetValue("*", out methods))
			{
				return;
			}
			elapsed += Time.deltaTime;
			if (elapsed >= anim[clip].clip.length)
			{
				// The clip has ended (played once): it stops, then its events reach the scripts.
				anim.playing = null;
				clip = null;
				foreach (string method in methods)
				{
					SendMessage(method, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
