/*
 * Binds one achievement row to its menu. Setup subscribes the claim button and copies the
 * achievement's text into the meshes through Sync. Claim hands the reward to the achievement, then
 * asks the menu to refresh, which can call Sync again.
 */
using UnityEngine;

/// <summary>
/// One row of the achievements menu: title, description, progress and the claim button.
/// </summary>
public class AchievementListElement : MonoBehaviour
{
	public tk2dTextMesh TitleText;
	public tk2dTextMesh DescriptionText;
	public tk2dTextMesh ProgressText;
	public tk2dTextMesh RewardText;
	public tk2dUIItem ClaimButton;
	public GameObject ClaimedMark;

	AchievementImpl achievement;
	AchievementsMenu menu;

	public AchievementType Type { get { return achievement.AchievementType; } }

	public void Setup(AchievementImpl achievement, AchievementsMenu menu)
	{
		this.achievement = achievement;
		this.menu = menu;
		ClaimButton.OnClick += Claim;
		Sync();
	}

	public void Sync()
	{
		TitleText.text = achievement.Title;
		DescriptionText.text = achievement.Description;
		// Progress is capped at the step count, so a progress of 7 on 5 steps shows "5/5".
		ProgressText.text = Mathf.Min(achievement.Progress, achievement.Steps) + "/" + achievement.Steps;
		RewardText.text = achievement.GemReward.ToString();
		// The button shows only between completion and claiming; the mark shows once claimed.
		ClaimButton.gameObject.SetActive(Completed() && !Claimed());
		ClaimedMark.SetActive(Claimed());
	}

	public bool Claimed()
	{
		return achievement.RewardClaimed;
	}

	public bool Completed()
	{
		return achievement.Completed;
	}

	void Claim()
	{
		achievement.ClaimReward();
		menu.Refresh();
	}
}
