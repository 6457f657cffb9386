/*
 * Shows one reward line on the match result screen and animates it flying into the matching top
 * bar counter. SetReward chooses the icon sprites, the top bar glow that clones fly toward, the
 * counter's starting value and the callback that writes new counter values for the reward type.
 * StartAnimation then spawns the flying clones one time step apart while the counter rises over
 * the same span. Experience is added in chunks through its callback, while currencies are tweened
 * from the old total to the new one. SetReward must run before StartAnimation, because
 * StartAnimation reads the state SetReward stores.
 */
using UnityEngine;
using System.Collections;

public class MatchResultRewardController : MonoBehaviour {

	public tk2dTextMesh rewardAmountTextmesh;
	public tk2dBaseSprite iconSprite;

	public RewardAnimationController objectToAnimate;

	public EnumRewards rewardType;

	private Vector3 animationEndPosition;

	private tk2dBaseSprite topBarIcon;
	
	public int rewardAmount;
	public int animationSteps;
	private int valueBeforeChange;

	private System.Action<int> UpdateValueAction;

	private PlayerEntity NewPlayer;

	private void Start () {

	}

	public void Reset(){
		rewardAmountTextmesh.gameObject.SetActive(false);
		iconSprite.gameObject.SetActive(false);
		objectToAnimate.gameObject.SetActive(false);
	}

	public void SetNewPlayerReward(PlayerEntity _newPlayer){
		NewPlayer = _newPlayer;
		SetReward(1,EnumRewards.Player);
	}
	
	public void SetReward(int amount, EnumRewards _rewardType){

		// The clone count is the amount capped at 20. For example, 35 coins give 20 clones and 7
		// coins give 7. The whole animation lasts this count times RewardAnimationTimeStep.
		animationSteps = amount;

		if(animationSteps > 20){
			animationSteps = 20;
		}

		rewardAmount = amount;
		
		iconSprite.gameObject.SetActive(true);
		objectToAnimate.gameObject.SetActive(true);

		rewardType = _rewardType;

		// Experience rewards show no number label; every other type shows the raw amount.
		if(_rewardType != EnumRewards.Experience){
			rewardAmountTextmesh.gameObject.SetActive(true);
			rewardAmountTextmesh.text = amount.ToString();
		}

		switch(_rewardType){
			case EnumRewards.Diamonds:
				iconSprite.SetSprite("diamond_icon");
				objectToAnimate.sprite.SetSprite("match_result_diamond_icon");
				topBarIcon = HUDManager.Instance.HardCurrencyGlow;
				// The stored balance is treated as already including the reward, so the counter
				// starts below it. For example, 150 held with a reward of 50 makes the counter run
				// from 100 to 150.
				valueBeforeChange = ParametersManager.Instance.HardCurrency - rewardAmount;
				UpdateValueAction = HUDManager.Instance.SetHardCurrency;
				break;
			case EnumRewards.Coins:
				iconSprite.SetSprite("MatchResult_Icon_gold");
				objectToAnimate.sprite.SetSprite("match_result_coin_icon");
				topBarIcon = HUDManager.Instance.SoftCurrencyGlow;
				valueBeforeChange = ParametersManager.Instance.SoftCurrency - rewardAmount;
				UpdateValueAction = HUDManager.Instance.SetSoftCurrency;
				break;
			// PvpTicket sets a glow target but no UpdateValueAction, so TopBarValueUpdate plays
			// its sound and writes nothing.
			case EnumRewards.PvpTicket:
				iconSprite.SetSprite("MatchResult_Icon_VS");
				objectToAnimate.sprite.SetSprite("match_result_vs_icon");
				topBarIcon = HUDManager.Instance.VsGlow;
				break;
			case EnumRewards.Experience:
				iconSprite.SetSprite("level_star");
				objectToAnimate.sprite.SetSprite("match_result_star_icon");
				topBarIcon = HUDManager.Instance.XPBarGlow;
				UpdateValueAction = XpLevelManager.Instance.AddXpWithSave;
				break;

			// Boost and Player rewards set no topBarIcon, so CloneObjectDoAnimation returns at
			// once and no clones fly.
			case EnumRewards.Boost1:
				iconSprite.SetSprite("bundle_icon_reshuffle");
			 break;

			case EnumRewards.Boost2:
				iconSprite.SetSprite("bundle_icon_extra_time");
			 break;

			case EnumRewards.Boost3:
				iconSprite.SetSprite("bundle_icon_magic_color");
			 break;

			case EnumRewards.Boost4:
				iconSprite.SetSprite("bundle_icon_free_kick");
			 break;

			case EnumRewards.Boost5:
				iconSprite.SetSprite("bundle_icon_minor_injury");
			 break;

			case EnumRewards.Player:
				iconSprite.SetSprite("bundle_icon_extra_slot");
			 break;
		}

		// The template is hidden again once its sprite has been set; only its clones appear during
		// the animation.
		objectToAnimate.gameObject.SetActive(false);
	}

	public void StartAnimation(){
		CloneObjectDoAnimation(animationSteps,Constants.RewardAnimationTimeStep);

		// The counter's duration equals step time times clone count, so the count finishes about
		// when the last clone is spawned.
		if(rewardType == EnumRewards.Experience){
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.XPStarsAnimStarting_onResultScreen, true);
			StartTopBarXPValueUpdate(rewardAmount, Constants.RewardAnimationTimeStep * animationSteps);
		}else{
			DoTopBarValueUpdate(valueBeforeChange, valueBeforeChange + rewardAmount, Constants.RewardAnimationTimeStep * animationSteps);
		}
	}

	/// <summary>
	/// Spawns one clone, then schedules itself through Utils.WaitForSecondsUtils with one fewer
	/// step. With 3 steps, clones appear at 0, t and 2t. When the steps run out on an experience
	/// reward, the tutorial is told the stars have filled the gauge.
	/// </summary>
	private void CloneObjectDoAnimation(int stepsLeft, float timeStep){
		if(!ResultsPopupController.Instance.AnimationsEnabled || topBarIcon == null){
			return;
		}

		GameObject objectToAnimateClone = Instantiate(objectToAnimate.gameObject, iconSprite.transform.position, iconSprite.transform.rotation) as GameObject;
		objectToAnimateClone.transform.localScale = Vector3.one;

		objectToAnimateClone.SetActive(true);
		objectToAnimateClone.GetComponent<RewardAnimationController>().DoAnimation(topBarIcon.transform.position);

		stepsLeft--;

		if(stepsLeft > 0){
			Utils.WaitForSecondsUtils(this,timeStep,()=>{ 
				CloneObjectDoAnimation(stepsLeft, timeStep); 
			});
		}else{
			if(rewardType == EnumRewards.Experience){
				TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.StarsFilledXpGauge_onResultScreen, true);
			}
		}
	}

	private void StartTopBarXPValueUpdate(int experience, float animationTime){

		float animationTimeStep = 0;
		int addExperiencePerStep = 0;

		// Above 20 XP, the time is cut into 20 ticks of experience/20 (integer division). For
		// example, 45 XP over 2s gives 2 XP every 0.1s; the recursion keeps ticking until all 45
		// is added, which takes 23 ticks. At 20 or less, each tick adds 1 XP.
		if(experience > 20){
			animationTimeStep = animationTime / 20;
			addExperiencePerStep = experience / 20;
		}else{
			animationTimeStep = animationTime / experience;
			addExperiencePerStep = 1;
		}

		DoTopBarXPValueUpdate(experience, addExperiencePerStep, animationTimeStep);

		rewardAmount = experience;
	}

	/// <summary>
	/// Plays a sound, waits timeStep, adds the smaller of the step and the remainder through
	/// UpdateValueAction, then recurses. It stops once nothing is left, and rewardAmount follows
	/// the remainder.
	/// </summary>
	private void DoTopBarXPValueUpdate(int experienceLeft, int experienceByStep, float timeStep){

		if(experienceLeft > 0){
			AudioManager.Instance.PlaySFX(SoundEffects.IndicatorGrow[Random.Range(0, SoundEffects.IndicatorGrow.Length)]);

			Utils.WaitForSecondsUtils(this, timeStep,()=>{
				int addXPValue = experienceByStep;

				if(experienceLeft - experienceByStep < 0){
					addXPValue = experienceLeft;
				}

				UpdateValueAction(addXPValue);

				experienceLeft -= addXPValue;

				DoTopBarXPValueUpdate(experienceLeft, experienceByStep, timeStep);

				rewardAmount = experienceLeft;
			});
		}
	}

	private void DoTopBarValueUpdate(int valueFrom, int valueTo, float time){
		// iTween calls TopBarValueUpdate on this object with a linearly interpolated value from
		// the old total to the new one over the given time.
		Hashtable iTweenProperties = iTween.Hash("from", valueFrom, "to", valueTo, "time", time, "easetype", iTween.EaseType.linear, "onupdatetarget", this.gameObject, "onupdate", "TopBarValueUpdate");
		iTween.ValueTo(this.gameObject, iTweenProperties);
	}

	private void TopBarValueUpdate(int value){
		AudioManager.Instance.PlaySFX(SoundEffects.IndicatorGrow[Random.Range(0, SoundEffects.IndicatorGrow.Length)]);

		// The null check covers PvpTicket and boost rewards, which set no update callback.
		if(UpdateValueAction != null){
			UpdateValueAction(value);
		}
	}

	private void Update () {

	}
}
