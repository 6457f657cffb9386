/*
 * A toast shows queued achievement titles one after another. Queue adds a title and reward, and
 * starts the ShowQueued coroutine only if none is running. The coroutine shows each entry for
 * ShowTime seconds, hides it, and clears isShowing once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The "achievement unlocked" toast: queued titles are shown one after another.
/// </summary>
public class AchievementUnlocked : MonoBehaviour
{
	private static AchievementUnlocked _instance = null;
	public static AchievementUnlocked Instance { get { return _instance; } }

	public GameObject Container;
	public tk2dTextMesh TitleText;
	public tk2dSprite Medal;
	public float ShowTime = 2.5f;

	Queue<KeyValuePair<string, AchievementReward>> queue = new Queue<KeyValuePair<string, AchievementReward>>();
	bool isShowing;

	void Awake()
	{
		// Only the first instance becomes the static one; later ones return without hiding their
		// container.
		if (_instance != null)
		{
			return;
		}
		_instance = this;
		Container.SetActive(false);
	}

	public void Queue(string title, AchievementReward reward)
	{
		queue.Enqueue(new KeyValuePair<string, AchievementReward>(title, reward));
		// While a show runs, new titles only wait in the queue, so a second coroutine never starts
		// alongside it.
		if (!isShowing)
		{
			StartCoroutine(ShowQueued());
		}
	}

	IEnumerator ShowQueued()
	{
		isShowing = true;
		while (queue.Count > 0)
		{
			KeyValuePair<string, AchievementReward> next = queue.Dequeue();
			TitleText.text = next.Key;
			// The medal sprite name is the reward's name in lower case after "achievement_".
			Medal.SetSprite("achievement_" + next.Value.ToString().ToLower());
			Container.SetActive(true);
			yield return new WaitForSeconds(ShowTime);
			Container.SetActive(false);
		}
		isShowing = false;
	}
}
