using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level-up popup: shows the manager's new level and the rewards that level gives. Collect
/// closes it and then runs the callback given to ShowLevelUpPopup (which grants the rewards), once.
/// </summary>
public class LevelUpPopupController : MonoBehaviour
{
	public PopupController Popup;
	public tk2dTextMesh LevelLabel;
	public tk2dTextMesh[] RewardLabels;
	public tk2dBaseSprite[] RewardIcons;
	public tk2dUIItem CollectButton;

	private Action _collectCallback;
	private bool _isCollecting = false;
	private bool _collectButtonSet = false;

	public void ShowLevelUpPopup(Action collectCallback)
	{
		if (!_collectButtonSet)
		{
			CollectButton.OnClick += CollectButtonAction;
			_collectButtonSet = true;
		}

		_collectCallback = collectCallback;
		_isCollecting = false;
		PopupsManager.Instance.IsLevelUpPopupActive = true;

		int level = XpLevelManager.Instance.Level;
		LevelLabel.text = level.ToString();

		// One row per reward of the level, in the order the data lists them; unused rows hide.
		int row = 0;
		XPLevelRewardDataEntity levelInfo = XPLevelsRewardsData.GetLevelInfo(level);
		if (levelInfo.Rewards != null)
		{
			foreach (KeyValuePair<EnumRewards, int> reward in levelInfo.Rewards)
			{
				if (row >= RewardLabels.Length)
				{
					break;
				}
				RewardLabels[row].gameObject.SetActive(true);
				RewardLabels[row].text = "x" + reward.Value.ToString();
				if (row < RewardIcons.Length)
				{
					RewardIcons[row].gameObject.SetActive(true);
					RewardIcons[row].SetSprite(RewardIconName(reward.Key));
				}
				row++;
			}
		}
		for (; row < RewardLabels.Length; row++)
		{
			RewardLabels[row].gameObject.SetActive(false);
			if (row < RewardIcons.Length)
			{
				RewardIcons[row].gameObject.SetActive(false);
			}
		}

		AudioManager.Instance.PlaySFX(SoundEffects.LevelUp);
		Popup.Show();
	}

	/// <summary>
	/// Later taps while the popup closes are ignored, so the rewards are granted once.
	/// </summary>
	public void CollectButtonAction()
	{
		if (_isCollecting)
		{
			return;
		}
		_isCollecting = true;

		Action callback = _collectCallback;
		_collectCallback = null;
		Popup.Hide(() =>
		{
			PopupsManager.Instance.IsLevelUpPopupActive = false;
			if (callback != null)
			{
				callback();
			}
		});
	}

	private string RewardIconName(EnumRewards type)
	{
		switch (type)
		{
		case EnumRewards.Coins:
			return "money_color";
		case EnumRewards.Diamonds:
			return "diamond_color";
		case EnumRewards.ScoutingBronze:
			return "sc_br_color";
		case EnumRewards.ScoutingSilver:
			return "sc_silver_color";
		case EnumRewards.ScoutingGold:
			return "sc_gold_color";
		}
		return string.Empty;
	}
}
