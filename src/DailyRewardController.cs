/*
 * Shows one reward of diamonds, coins, PvP tickets, energy or experience, animating copies of its
 * icon flying to the matching top-bar icon while the HUD counter climbs. SetReward chooses the
 * sprites, target icon, starting value and HUD setter. StartAnimation then spawns up to 20 flying
 * clones, one per time step. Over the same span it either tweens a currency from its old total to
 * old plus amount, or feeds experience in up to 20 chunks. SetReward must run before
 * StartAnimation, which reads the fields it fills.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class DailyRewardController : MonoBehaviour
{
	private void Start()
	{
	}

	public void Reset()
	{
		this.rewardAmountTextmesh.gameObject.SetActive(false);
		this.iconSprite.gameObject.SetActive(false);
		this.objectToAnimate.gameObject.SetActive(false);
	}

	public void SetNewPlayerReward(PlayerEntity _newPlayer)
	{
		this.NewPlayer = _newPlayer;
		this.SetReward(1, EnumRewards.Player);
	}

	public void SetReward(int amount, EnumRewards _rewardType)
	{
		// Caps the flying clones at 20: 5 coins gives 5 clones, while 500 gives 20 and the counter
		// still rises by the full 500.
		this.animationSteps = amount;
		if (this.animationSteps > 20)
		{
			this.animationSteps = 20;
		}
		this.rewardAmount = amount;
		this.iconSprite.gameObject.SetActive(true);
		this.objectToAnimate.gameObject.SetActive(true);
		this.rewardType = _rewardType;
		if (_rewardType != EnumRewards.Experience)
		{
			this.rewardAmountTextmesh.gameObject.SetActive(true);
			this.rewardAmountTextmesh.text = amount.ToString();
		}
		switch (_rewardType)
		{
		case EnumRewards.Diamonds:
			this.iconSprite.SetSprite("diamond_color");
			this.objectToAnimate.sprite.SetSprite("diamond_color");
			this.topBarIcon = HUDManager.Instance.HardCurrencyGlow;
			this.valueBeforeChange = ParametersManager.Instance.HardCurrency;
			this.UpdateValueAction = new Action<int>(HUDManager.Instance.SetHardCurrency);
			break;
		case EnumRewards.Coins:
			this.iconSprite.SetSprite("money_color");
			this.objectToAnimate.sprite.SetSprite("money_color");
			this.topBarIcon = HUDManager.Instance.SoftCurrencyGlow;
			this.valueBeforeChange = ParametersManager.Instance.SoftCurrency;
			this.UpdateValueAction = new Action<int>(HUDManager.Instance.SetSoftCurrency);
			break;
		case EnumRewards.PvpTicket:
			this.iconSprite.SetSprite("ticket_color");
			this.objectToAnimate.sprite.SetSprite("ticket_color");
			this.topBarIcon = HUDManager.Instance.VsGlow;
			this.valueBeforeChange = PvpEnergyManager.Instance.PVPEnergy;
			this.UpdateValueAction = new Action<int>(HUDManager.Instance.SetPVPEnergy);
			break;
		case EnumRewards.Energy:
			this.iconSprite.SetSprite("light_color");
			this.objectToAnimate.sprite.SetSprite("light_color");
			this.topBarIcon = HUDManager.Instance.EnergyGlow;
			this.valueBeforeChange = EnergyManager.Instance.Energy;
			this.UpdateValueAction = new Action<int>(HUDManager.Instance.SetEnergy);
			break;
		case EnumRewards.Experience:
			// The XP itself is granted by the claim; the bar shows it then.
			this.topBarIcon = HUDManager.Instance.XPBarGlow;
			this.UpdateValueAction = null;
			break;
		}
		// objectToAnimate serves as a hidden template: it is active only while its sprite is set,
		// and each clone is activated on its own.
		this.objectToAnimate.gameObject.SetActive(false);
	}

	public void StartAnimation()
	{
		// Clones and counter both span RewardAnimationTimeStep × animationSteps, so they finish at
		// about the same time.
		this.CloneObjectDoAnimation(this.animationSteps, Constants.RewardAnimationTimeStep);
		if (this.rewardType == EnumRewards.Experience)
		{
			this.StartTopBarXPValueUpdate(this.rewardAmount, Constants.RewardAnimationTimeStep * (float)this.animationSteps);
		}
		else
		{
			this.DoTopBarValueUpdate(this.valueBeforeChange, this.valueBeforeChange + this.rewardAmount, Constants.RewardAnimationTimeStep * (float)this.animationSteps);
		}
	}

	/// <summary>
	/// Spawns one clone at the icon and sends it to the top-bar icon at z -15, then reschedules
	/// itself after timeStep while steps remain. A call with 0 or 1 still spawns one clone.
	/// </summary>
	private void CloneObjectDoAnimation(int stepsLeft, float timeStep)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(this.objectToAnimate.gameObject, this.iconSprite.transform.position, this.iconSprite.transform.rotation) as GameObject;
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		Vector3 endPosition = new Vector3(this.topBarIcon.transform.position.x, this.topBarIcon.transform.position.y, -15f);
		gameObject.GetComponent<RewardAnimationController>().DoAnimation(endPosition);
		stepsLeft--;
		if (stepsLeft > 0)
		{
			Utils.WaitForSecondsUtils(this, timeStep, delegate
			{
				this.CloneObjectDoAnimation(stepsLeft, timeStep);
			});
		}
	}

	private void StartTopBarXPValueUpdate(int experience, float animationTime)
	{
		float timeStep = 0f;
		int experienceByStep = 0;
		// Amounts above 20 are split into integer chunks of experience / 20, one per animationTime
		// / 20. For example, 45 XP moves 2 per step over 22 steps, then 1 in a final step. Amounts
		// of 20 or less move one point per step.
		if (experience > 20)
		{
			timeStep = animationTime / 20f;
			experienceByStep = experience / 20;
		}
		else
		{
			timeStep = animationTime / (float)experience;
			experienceByStep = 1;
		}
		this.DoTopBarXPValueUpdate(experience, experienceByStep, timeStep);
		this.rewardAmount = experience;
	}

	/// <summary>
	/// Each step plays a sound, waits timeStep, applies at most what is left and schedules the
	/// next, with rewardAmount tracking the remainder down to 0. For Experience, SetReward leaves
	/// UpdateValueAction null, so the steps apply nothing to the HUD.
	/// </summary>
	private void DoTopBarXPValueUpdate(int experienceLeft, int experienceByStep, float timeStep)
	{
		if (experienceLeft > 0)
		{
			AudioManager.Instance.PlaySFX(SoundEffects.IndicatorGrow[UnityEngine.Random.Range(0, SoundEffects.IndicatorGrow.Length)]);
			Utils.WaitForSecondsUtils(this, timeStep, delegate
			{
				int value = experienceByStep;
				if (experienceLeft - experienceByStep < 0)
				{
					value = experienceLeft;
				}
				if (this.UpdateValueAction != null)
				{
					this.UpdateValueAction(value);
				}
				experienceLeft -= value;
				this.DoTopBarXPValueUpdate(experienceLeft, experienceByStep, timeStep);
				this.rewardAmount = experienceLeft;
			});
		}
	}

	private void DoTopBarValueUpdate(int valueFrom, int valueTo, float time)
	{
		// Each tweened value goes to TopBarValueUpdate, which pushes it to the HUD setter chosen
		// in SetReward and plays a sound per update.
		Hashtable args = iTween.Hash(new object[]
		{
			"from",
			valueFrom,
			"to",
			valueTo,
			"time",
			time,
			"easetype",
			iTween.EaseType.linear,
			"onupdatetarget",
			base.gameObject,
			"onupdate",
			"TopBarValueUpdate"
		});
		iTween.ValueTo(base.gameObject, args);
	}

	private void TopBarValueUpdate(int value)
	{
		AudioManager.Instance.PlaySFX(SoundEffects.IndicatorGrow[UnityEngine.Random.Range(0, SoundEffects.IndicatorGrow.Length)]);
		if (this.UpdateValueAction != null)
		{
			this.UpdateValueAction(value);
		}
	}

	private void Update()
	{
	}

	public tk2dTextMesh rewardAmountTextmesh;

	public tk2dBaseSprite iconSprite;

	public RewardAnimationController objectToAnimate;

	public EnumRewards rewardType;

	private Vector3 animationEndPosition;

	private tk2dBaseSprite topBarIcon;

	public int rewardAmount;

	public int animationSteps;

	private int valueBeforeChange;

	private Action<int> UpdateValueAction;

	private PlayerEntity NewPlayer;
}
