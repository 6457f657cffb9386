/*
 * Holds serializable skill settings that Unity edits through serialized fields; the properties
 * expose them, mostly as plain get/set wrappers. Two members compute something.
 * RequiredMatchCalculated lowers the match count by a per-star discount, and
 * CheckAdditionalRequirements tests live match state through GameManager for certain skill types.
 */
using UnityEngine;

[System.Serializable]
public class PlayerSkill
{
	[SerializeField]
	PlayerSkillType skillType = PlayerSkillType.Count;
	[SerializeField]
	int requiredMatch = 3;
	public string Description = "Lorem ipsum Lorem ipsum Lorem ipsum";
	[SerializeField]
	bool doubleAttack;
	[SerializeField]
	float decreaseStaminaPercent;
	[SerializeField]
	int ballDistanceAddOnWin;
	[SerializeField]
	bool doNotAdvanceTimer;
	[SerializeField]
	float regenerateStamina;
	[SerializeField]
	float increasePower;
	[SerializeField]
	bool doubleEnergyBottles;
	[SerializeField]
	bool pierceShoot;
	[SerializeField]
	float increasedStatsWhenLoosing;
	[SerializeField]
	float increaseVSTwoPower;
	[SerializeField]
	float increaseCoinReward;
	[SerializeField]
	float increaseXPReward;
	[SerializeField]
	float opponentAttackReduce;
	
	/// <summary>
	/// Indexed by CurrentStars − 1, so it needs an entry for every star count a player can have.
	/// With RequiredMatch 3 and entry 1 for a 3-star player, the result is 2.
	/// </summary>
	public int[] DecreaseCostPerRarity;
	
	public PlayerSkillType SkillType
	{
		get
		{
			return skillType;
		}
	}
	
	public int RequiredMatch
	{
		get
		{
			return requiredMatch;
		}
		set
		{
			requiredMatch = value;
		}
	}
	
	public int RequiredMatchCalculated(PlayerEntity entity)
	{
		return RequiredMatch - DecreaseCostPerRarity[entity.CurrentStars - 1];
	}
	
	public float RegenerateStaminaPercent
	{
		get
		{
			return regenerateStamina;
		}
		set
		{
			regenerateStamina = value;
		}
	}
	
	public bool DoubleAttack
	{
		get
		{
			return doubleAttack;
		}
		set
		{
			doubleAttack = value;
		}
	}
	
	public int BallDistanceAddOnWin
	{
		get
		{
			return ballDistanceAddOnWin;
		}
		set
		{
			ballDistanceAddOnWin = value;
		}
	}
	
	public float IncreasePowerPercent
	{
		get
		{
			return increasePower;
		}
		set
		{
			increasePower = value;
		}
	}
	
	public bool DoNotAdvanceTimer
	{
		get
		{
			return doNotAdvanceTimer;
		}
		set
		{
			doNotAdvanceTimer = value;
		}
	}
	
	public float DecreaseStaminaPercent
	{
		get
		{
			return decreaseStaminaPercent;
		}
		set
		{
			decreaseStaminaPercent = value;
		}
	}
		
	public bool DoubleEnergyBottles
	{
		get
		{
			return doubleEnergyBottles;
		}
		set
		{
			doubleEnergyBottles = value;
		}
	}
	
	public bool PierceShoot
	{
		get
		{
			return pierceShoot;
		}
		set
		{
			pierceShoot = value;
		}
	}
	
	public float IncreasedStatsWhenLoosing
	{
		get
		{
			return increasedStatsWhenLoosing;
		}
		set
		{
			increasedStatsWhenLoosing = value;
		}
	}
	
	public float IncreaseVSTwoPower
	{
		get
		{
			return increaseVSTwoPower;
		}
		set
		{
			increaseVSTwoPower = value;
		}
	}
	
	public float IncreaseCoinReward
	{
		get
		{
			return increaseCoinReward;
		}
		set
		{
			increaseCoinReward = value;
		}
	}
	
	public float IncreaseXPReward
	{
		get
		{
			return increaseXPReward;
		}
		set
		{
			increaseXPReward = value;
		}
	}
	
	public float OpponentAttackReduce
	{
		get
		{
			return opponentAttackReduce;
		}
		set
		{
			opponentAttackReduce = value;
		}
	}
	
	public bool CheckAdditionalRequirements()
	{
		switch(skillType)
		{			
		case PlayerSkillType.PiercingShoot:
			// PiercingShoot applies only from pitch position 5 onward.
			return GameManager.Instance.CurrentPitchPosition >= 5; 
		case PlayerSkillType.DefeatHater:
			// DefeatHater applies only while the opponent is ahead on score.
			return GameManager.Instance.CurrentOpponentScore > GameManager.Instance.CurrentPlayerScore;
		case PlayerSkillType.MultiTask:
			// Needs exactly one own player against two or more opponents.
			return GameManager.Instance.PlayersController.CurrentPlayers.Count == 1 && GameManager.Instance.PlayersController.CurrentOpponents.Count > 1;
		case PlayerSkillType.ManagersMove:
		// These two types never pass this check.
		case PlayerSkillType.BlingTing:
			return false;	
		// All other skill types have no extra condition.
		default:
			return true;
		}
	}
	
}
