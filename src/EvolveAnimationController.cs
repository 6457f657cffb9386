/*
 * Plays the evolve cutscene for one player, then reveals the new stats. StartEvolveAnimation
 * stores the before and after entities in fields and resets every effect object. It then starts a
 * chain in which each iTween stage names the next method by string through oncomplete: run-in,
 * silver lightning and glow, glow circle, ray burst, blue lightning, swap to the evolved player,
 * ray fade-out, stars, then stat counters and buttons. The stats stay at the before values until
 * the last step counts them up. Renaming a method named in a tween string stops the chain at that
 * stage.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class EvolveAnimationController : MonoBehaviour
{
    public tk2dSpriteAnimator[] Lightning = new tk2dSpriteAnimator[3];
    public GameObject LightningParent;
    public tk2dBaseSprite playerGlow;
    public tk2dBaseSprite glowCircle;
    public tk2dBaseSprite circle;

    public tk2dBaseSprite rayBlue;
    public tk2dBaseSprite lightRay;
    public tk2dBaseSprite lightRayBG;

    public tk2dBaseSprite whiteBlink;

    public Animation ObstaclesAnimation;
    public Transform[] Obstacles = new Transform[3];

    public PlayerSkeletonController PlayerSkeleton;
    public PlayerSkeletonController PlayerSkeletonWoman;
    public GameObject PlayerParent;
    /// <summary>
    /// Target of the run-in. Only x differs from playerStartPosition, so the player moves 21 units
    /// along x in a straight line.
    /// </summary>
    private Vector3 playerPos = new Vector3(0, 10.8f, -0.5f);
    private Vector3 playerStartPosition = new Vector3(21, 10.8f, -.5f);

	public tk2dTextMesh NameText;
	public MatchResultPlayerPortrait PlayerPortrait;
	public tk2dBaseSprite Flag;
	
	public tk2dBaseSprite MajorStatSprite;
	public tk2dBaseSprite MinorStatSprite;
	
	public EvolveStatController MinorStatController;
	public EvolveStatController MajorStatController;
	public EvolveStatController StaminaStatController;

	public tk2dSprite SpecializationSprite;
	public tk2dTextMesh SpecializationText;
	public tk2dTextMesh SkillTitleText;
	
	public GameObject SkillBtn;
	public GameObject SkillContainer;

	public GameObject MajorStatContainer;
	public GameObject MinorStatContainer;
	public GameObject StaminaStatContainer;
	
	public tk2dTextMesh SkillOrbsRequiredText;
	public tk2dBaseSprite SkillOrbRequired;
	public tk2dTextMesh SkillDescriptionText;
	
	public EvolveStarsController evolveStarsController;
	public tk2dTextMesh PlayerEvolvedText;

	/// <summary>
	/// Set by StartEvolveAnimation and read by every later stage, so no stage may run before that
	/// call.
	/// </summary>
	private PlayerEntity playerBefore;
	private PlayerEntity playerAfter;
	public GameObject ShareOnFacebookButton;
	public GameObject EditSquatButton;
	public GameObject ToTrainingButton;
	
	public BallSkeletonController Ball;
	
	public GameObject buttonSkillMask;
	public TutorialShineAnimationController TutorialGlowOnSkillButton;

	// Use this for initialization
	void Start ()
	{
		
	}

	/// <summary>
	/// playerBefore drives the first pose and the starting stats. playerAfter is shown only from
	/// SwapPlayers on and supplies the target values for the counters.
	/// </summary>
	public void StartEvolveAnimation(PlayerEntity _playerBefore, PlayerEntity _playerAfter)
	{
		playerBefore = _playerBefore;
		playerAfter = _playerAfter;

        // Must come before PlayerMoveIn, which picks the skeleton to animate with the same gender
        // check.
        SetPlayerBeforeEvolve();
        
        
		Debug.LogWarning(string.Format("playerBefore stars{0}, starParts {1}", playerBefore.CurrentStars, playerBefore.CurrentStarParts));
		Debug.LogWarning(string.Format("playerAfter stars{0}, starParts {1}", playerAfter.CurrentStars, playerAfter.CurrentStarParts));
		ResetAllObjects();
		PlayerMoveIn();

	}

	/// <summary>
	/// Only one skeleton is active at a time: gender decides which one gets the entity's look, and
	/// the other is hidden. Passing true writes the before stats into the stat controllers as the
	/// counters' starting values.
	/// </summary>
	private void SetPlayerBeforeEvolve()
	{
		if(playerBefore.Gender == GenderType.Male)
		{
			PlayerSkeleton.SetupFromEntity(playerBefore);
            PlayerSkeleton.gameObject.SetActive(true);
            PlayerSkeletonWoman.gameObject.SetActive(false);
		} else {
			PlayerSkeletonWoman.SetupFromEntity(playerBefore);
		    PlayerSkeletonWoman.gameObject.SetActive(true);
		    PlayerSkeleton.gameObject.SetActive(false);
        }

	    SetPlayerDetails(playerBefore, true);

	}

	/// <summary>
	/// Makes the same skeleton choice for playerAfter, so the skeleton switches if the two genders
	/// differ. Passing false keeps the stat texts at the before values, so PlaySkillChangeAnimation
	/// can count up from them.
	/// </summary>
	private void SetPlayerAfterEvolve()
	{
		if(playerAfter.Gender == GenderType.Male)
		{
            PlayerSkeleton.SetupFromEntity(playerAfter);
            PlayerSkeleton.gameObject.SetActive(true);
		    PlayerSkeletonWoman.gameObject.SetActive(false);
		} else {
			PlayerSkeletonWoman.SetupFromEntity(playerAfter);
			PlayerSkeletonWoman.gameObject.SetActive(true);
	        PlayerSkeleton.gameObject.SetActive(false);
	    }


	    SetPlayerDetails(playerAfter, false);
	}




	/// <summary>
	/// Runs the active skeleton while PlayerParent moves from playerStartPosition to playerPos in
	/// 0.7 s at constant speed. On completion iTween calls PlayerMoveFinished on this object.
	/// </summary>
	private void PlayerMoveIn()
	{
		//skeleton animations
		if (playerBefore.Gender ==  GenderType.Male)
		{
			PlayerSkeleton.SetAnimation(PlayerAnimations.Run_new_1);	
		} else {
			PlayerSkeletonWoman.SetAnimation(PlayerAnimations.Run_new_1);	
		}
		
		
		
		
		var tweenParams = iTween.Hash("islocal", true,
			"position", playerPos,
			"easetype", iTween.EaseType.linear,
			"time", 0.7f,
			"oncompletetarget", gameObject,
			"oncomplete", "PlayerMoveFinished"
		);
		iTween.MoveTo(PlayerParent, tweenParams);
	}

	/// <summary>
	/// Starts the kick on the skeleton and the matching ball clip together, then the lightning
	/// stage.
	/// </summary>
	private void PlayerMoveFinished()
	{

		if ( playerBefore.Gender ==  GenderType.Male) {
			PlayerSkeleton.SetAnimation(PlayerAnimations.kick_small_up_2);
		} else {
			PlayerSkeletonWoman.SetAnimation(PlayerAnimations.kick_small_up_2);
		}

		Ball.SetAnimation(BallAnimations.kick_small_up_2_ball);
		StartAnimation();
	}



	/// <summary>
	/// Puts obstacles back at fixed positions with zero rotation. Restores the ray alpha to 0.8 and
	/// the circle alpha to 1, because later stages fade both to 0. Moves the player back to the
	/// start and hides all effects, the label and the three buttons.
	/// </summary>
	private void ResetAllObjects()
	{
		evolveStarsController.HideAll();
		ObstaclesAnimation.Stop();
		ObstaclesAnimation.Rewind();
		Obstacles[0].transform.localPosition = new Vector3(0f, 3.52f, 0f);
		Obstacles[1].transform.localPosition = new Vector3(8.89f, -.5f, -1.01f);
		Obstacles[2].transform.localPosition = new Vector3(-9.51f, -.43f, 0f);
		Obstacles[0].transform.localRotation = Quaternion.EulerAngles(Vector3.zero);
		Obstacles[1].transform.localRotation = Quaternion.EulerAngles(Vector3.zero);
		Obstacles[2].transform.localRotation = Quaternion.EulerAngles(Vector3.zero);


		BlueRayOnAlphaChange(0.8f);
		CircleOnAlphaChange(1f);
		PlayerParent.transform.localPosition = playerStartPosition;
		LightningParent.SetActive(false);
		playerGlow.gameObject.SetActive(false);
		glowCircle.gameObject.SetActive(false);
		circle.gameObject.SetActive(false);
		rayBlue.gameObject.SetActive(false);
		lightRay.gameObject.SetActive(false);
		lightRayBG.gameObject.SetActive(false);
		whiteBlink.gameObject.SetActive(false);
		HideSkillAnimationObjects();
		PlayerEvolvedText.gameObject.SetActive(false);
		
		ShareOnFacebookButton.SetActive(false);
		EditSquatButton.SetActive(false);
		ToTrainingButton.SetActive(false);

	}

	private void HideSkillAnimationObjects()
	{
	}



	/// <summary>
	/// Silver lightning plays while the glow fades from alpha 0 to 1 over 0.5 s after a 0.2 s
	/// delay. Alpha is set to 0 before the tween so the glow does not appear at an old alpha.
	/// Completion at 0.7 s calls PlayerGlowFinished.
	/// </summary>
	private void StartAnimation()
	{
		PlayLightningAnimation("silver");
		playerGlow.gameObject.SetActive(true);
		PlayerGlowAlphaChange(0);

		Hashtable param = iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", 0.5f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdatetarget", gameObject,
			"onupdate", "PlayerGlowAlphaChange",
			"oncompletetarget", gameObject,
			"oncomplete", "PlayerGlowFinished"
		);
		iTween.ValueTo(gameObject, param);

	}


	/// <summary>
	/// Plays clipName on the three bolts, staggered by waits of 0 s, 0.15 s and 0.2 s. Each bolt is
	/// deactivated first, so bolts 1 and 2 stay hidden until their turn. The blue clip uses scale
	/// 2.2 and any other clip uses 4.
	/// </summary>
	private void PlayLightningAnimation(string clipName)
	{
		LightningParent.SetActive(true);
		for (int i = 0; i < Lightning.Length; i++)
		{
			Lightning[i].gameObject.SetActive(false);
			
			if(clipName == "blue")
			{
				Lightning[i].gameObject.transform.GetComponent<tk2dBaseSprite>().scale = new Vector3(2.2f, 2.2f, 2.2f);
			} else {
				Lightning[i].gameObject.transform.GetComponent<tk2dBaseSprite>().scale = new Vector3(4f, 4f, 4f);
			}
		}
		Lightning[0].gameObject.SetActive(true);
		Lightning[0].Play(clipName);

		Utils.WaitForSecondsUtils(this, 0.15f, () => 
		{
			Lightning[1].gameObject.SetActive(true);
			Lightning[1].Play(clipName);
		});

		Utils.WaitForSecondsUtils(this, 0.2f, () => 
		{
			Lightning[2].gameObject.SetActive(true);
			Lightning[2].Play(clipName);
		});
	}

	/// <summary>
	/// onupdate target of the glow tween. Only alpha changes and the tint is kept; the other alpha
	/// methods follow the same pattern for their sprites.
	/// </summary>
	private void PlayerGlowAlphaChange(float value)
	{
		Color c = playerGlow.color;
		c.a = value;
		playerGlow.color = c;
	}

	private void PlayerGlowFinished()
	{
		playerGlow.gameObject.SetActive(false);
		LightningParent.SetActive(false);
		PlayEvolveRayAnimation();
		ShowPlayerEvolvedLabel();
	}

	private void PlayEvolveRayAnimation()
	{
		glowCircle.gameObject.SetActive(true);
		Hashtable param = iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdatetarget", gameObject,
			"onupdate", "GlowCircleOnAlphaUpdate",
			"oncompletetarget", gameObject,
			"oncomplete", "GlowCircleFinished"
		);
		iTween.ValueTo(gameObject, param);



	}

	/// <summary>
	/// Plays the electricity sound and unrolls the label by tweening its x scale from 0 to 1 over
	/// 0.5 s.
	/// </summary>
	private void ShowPlayerEvolvedLabel()
	{
		AudioManager.Instance.PlaySFX(SoundEffects.Electricity);
		PlayerEvolvedText.gameObject.SetActive(true);
		PlayerEvolvedText.transform.localScale = new Vector3(0, 1, 1);
		var tweenParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(1, 1, 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutSine.ToString()
		);
		
		iTween.ScaleTo(PlayerEvolvedText.gameObject, tweenParams);
	}

	/// <summary>
	/// Reverses the unroll, taking x scale back to 0; the object stays active.
	/// </summary>
	private void HidePlayerEvolvedLabel()
	{
		var tweenParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(0, 1, 1),
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutSine.ToString()
		);
		iTween.ScaleTo(PlayerEvolvedText.gameObject, tweenParams);
	}
	private void GlowCircleOnAlphaUpdate(float value)
	{
		Color c = glowCircle.color;
		c.a = value;
		glowCircle.color = c;
	}

	private void GlowCircleFinished()
	{
		glowCircle.gameObject.SetActive(false);
		RayAnimation();
	}

	/// <summary>
	/// The blue ray widens from x scale 0.05 to 1 while the circle grows from 1.5 to 4, both in 0.4
	/// s, and the obstacles and a white blink start. The second ray tween has a 0.4 s delay, so its
	/// narrowing to 0.8 begins as the widening ends. Its completion at 0.8 s calls
	/// ShowBlueLightning.
	/// </summary>
	private void RayAnimation()
	{
		rayBlue.gameObject.SetActive(true);
		rayBlue.transform.localScale = new Vector3(0.05f, 1, 1);
		lightRay.gameObject.SetActive(true);
		whiteBlink.gameObject.SetActive(true);
		lightRay.gameObject.SetActive(true);
		lightRayBG.gameObject.SetActive(true);
		WhiteBlinkOnAlphaChange(0);
		
		
		circle.gameObject.SetActive(true);
		circle.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
		GlowCircleOnAlphaUpdate(1f);
		
		Hashtable circleParam = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(4, 4, 1),
			"time", 0.4f
		);
		iTween.ScaleTo(circle.gameObject, circleParam);

		Hashtable rayParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(1, 1, 1),
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutSine.ToString()
		);
		iTween.ScaleTo(rayBlue.gameObject, rayParams);
		
		ObstaclesAnimation.Play();
		WhiteBlinkPlay();
		

		Hashtable rayOutParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(0.8f, 1, 1),
			"time", 0.4f,
			"delay", 0.4f,
			"easetype", iTween.EaseType.easeOutSine.ToString(),
			"oncompletetarget", gameObject,
			"oncomplete", "ShowBlueLightning"
		);
		
		iTween.ScaleTo(rayBlue.gameObject, rayOutParams);


	}

	/// <summary>
	/// Widens the ray back to 1 in 0.4 s, and that completion calls SwapPlayers. Also fires blue
	/// lightning and fades the circle from 0.8 to 0 over 0.8 s after a 0.2 s delay.
	/// </summary>
	private void ShowBlueLightning()
	{
		Hashtable rayOutParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(1, 1, 1),
			"time", 0.4f,
			"easetype", iTween.EaseType.easeInSine.ToString(),
			"oncompletetarget", gameObject,
			"oncomplete", "SwapPlayers"
		);
		
		iTween.ScaleTo(rayBlue.gameObject, rayOutParams);
		
		PlayLightningAnimation("blue");
		
		Hashtable circleParam = iTween.Hash(
			"from", 0.8f,
			"to", 0f,
			"time", 0.8f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.linear.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "CircleOnAlphaChange"
		);
		iTween.ValueTo(gameObject, circleParam);
	}

	/// <summary>
	/// The blink reaches full alpha at 0.4 s (0.2 s delay plus 0.2 s fade) and holds until 0.5 s,
	/// so the 0.4 s wait places the switch to playerAfter inside the flash. The ray then shrinks to
	/// x 0 and fades from 0.8 to 0 over the same 0.6 s to 1.4 s window. Completion calls
	/// BlueRayDisapear.
	/// </summary>
	private void SwapPlayers()
	{
		Utils.WaitForSecondsUtils(this, 0.4f, () => 
		{
			SetPlayerAfterEvolve();
		});
		
		WhiteBlinkPlay();
		
		Hashtable rayOutParams = iTween.Hash(
			"islocal", true,
			"scale", new Vector3(0f, 1, 1),
			"time", 0.8f,
			"delay", 0.6f,
			"oncompletetarget", gameObject,
			"oncomplete", "BlueRayDisapear"
		);
		
		iTween.ScaleTo(rayBlue.gameObject, rayOutParams);
		
		Hashtable param = iTween.Hash(
			"from", 0.8f,
			"to", 0f,
			"time", 0.8f,
			"delay", 0.6f,
			"easetype", iTween.EaseType.linear.ToString(),
			"onupdatetarget", gameObject,
			"onupdate", "BlueRayOnAlphaChange"
		);
		iTween.ValueTo(gameObject, param);
	}

	/// <summary>
	/// Hides the lightning and waits 0.2 s more before handing over to the stars.
	/// </summary>
	private void BlueRayDisapear()
	{
		LightningParent.SetActive(false);
		Utils.WaitForSecondsUtils(this, 0.2f, () => 
		{
			AnimationFinished();
		});
	}

	private void BlueRayOnAlphaChange(float value)
	{
		Color c = rayBlue.color;
		c.a = value;
		rayBlue.color = c;
	}

	/// <summary>
	/// The blink fades in from 0 to 1 in 0.2 s after a 0.2 s delay. WhiteBlinkFinished then fades
	/// it from 1 to 0 in 0.3 s after 0.1 s, about 0.8 s in all.
	/// </summary>
	private void WhiteBlinkPlay()
	{

		Hashtable param = iTween.Hash(
			"from", 0f,
			"to", 1f,
			"time", 0.2f,
			"delay", 0.2f,
			"easetype", iTween.EaseType.linear,
			"onupdatetarget", gameObject,
			"onupdate", "WhiteBlinkOnAlphaChange",
			"oncompletetarget", gameObject,
			"oncomplete", "WhiteBlinkFinished"
		);
		iTween.ValueTo(gameObject, param);
	}

	private void WhiteBlinkFinished()
	{
		Hashtable param = iTween.Hash(
			"from", 1f,
			"to", 0f,
			"time", 0.3f,
			"delay", 0.1f,
			"easetype", iTween.EaseType.linear,
			"onupdatetarget", gameObject,
			"onupdate", "WhiteBlinkOnAlphaChange"
		);
		iTween.ValueTo(gameObject, param);
	}

	private void WhiteBlinkOnAlphaChange(float value)
	{
		Color c = whiteBlink.color;
		c.a = value;
		whiteBlink.color = c;
	}
	
	private void CircleOnAlphaChange(float value)
	{
		Color c = circle.color;
		c.a = value;
		circle.color = c;
	}


	/// <summary>
	/// PlaySkillChangeAnimation is passed as the callback the star controller runs when its stage
	/// ends.
	/// </summary>
	private void AnimationFinished()
	{
		evolveStarsController.Init(playerBefore, playerAfter, PlaySkillChangeAnimation);
	}

	/// <summary>
	/// Counts stamina, major and minor stats from the before values up to playerAfter's. Minor is
	/// skipped when playerBefore has no minor stat, which matches its hidden container. Buttons
	/// appear at 2 s and the training ground is notified at 2.2 s, after the 1 s counters.
	/// </summary>
	public void PlaySkillChangeAnimation()
	{
		Debug.LogWarning("PlaySkillChangeAnimation");
		AudioManager.Instance.PlaySFX(SoundEffects.NumbersScrolling);
		
		StaminaStatController.PlayIncreaseAnimation(playerAfter.Stats[PlayerStats.Stamina]);
		MajorStatController.PlayIncreaseAnimation(playerAfter.MajorStat.Value);
		if (playerBefore.MinorStat.Value > 0)
		{
			MinorStatController.PlayIncreaseAnimation(playerAfter.MinorStat.Value);
		}
		
		Utils.WaitForSecondsUtils(this, 2f, () =>
		{
			ShowButtons();
		});

		Utils.WaitForSecondsUtils(this, 2.2f, () =>
		{
			SkillChangeAnimationFinished();
		});
	}

	private void SkillChangeAnimationFinished ()
	{
		Debug.LogWarning("SkillChangeAnimationFinished");
		TrainingGroundController.Instance.EvolveAnimationFinished();
	}

	private void ShowButtons()
	{
		HidePlayerEvolvedLabel();
		ShareOnFacebookButton.SetActive(true);
		EditSquatButton.SetActive(true);
		ToTrainingButton.SetActive(true);	
	}
	
	/// <summary>
	/// Sprite names are built from enum text. Nationality is lower-cased into flag_&lt;name&gt;,
	/// orb colour into &lt;colour&gt;_orb, and the player type's integer into
	/// SquadSetup_Label_&lt;n&gt;; for example, type 2 gives SquadSetup_Label_2. Stat values are
	/// written only when changeSkills is true.
	/// </summary>
	public void SetPlayerDetails(PlayerEntity entity, bool changeSkills = true)
	{
		NameText.text = entity.Name;					
		Flag.SetSprite(string.Format("flag_{0}", entity.Nationality.ToString().ToLower()));
		PlayerPortrait.InitializePortrait(entity);
		
		SpecializationText.text = GameGlobals.PlayerTypeToSpecialization((int)entity.PlayerType);
		SpecializationSprite.SetSprite("SquadSetup_Label_" + ((int)entity.PlayerType));
		
		if (changeSkills)
		{
			MajorStatController.SetValue(entity.MajorStat.Value);
			MinorStatController.SetValue(entity.MinorStat.Value);
			StaminaStatController.SetValue(entity.Stats[PlayerStats.Stamina]);
			// The container is hidden for players with no minor stat and shown again otherwise, so
			// a reused screen matches the current player.
			if (entity.MinorStat.Value <= 0)
			{
				MinorStatContainer.SetActive(false);
			}
			else
			{
				MinorStatContainer.SetActive(true);
			}
		}

		Debug.Log("Entity skill " + entity.Skill);
		OrbColorStat majorStat = entity.MajorStat;
		OrbColorStat minorStat = entity.MinorStat;
		
		MajorStatSprite.SetSprite(string.Format("{0}_orb", majorStat.Orb.ToString().ToLower()));
		MinorStatSprite.SetSprite(string.Format("{0}_orb", minorStat.Orb.ToString().ToLower()));
		
		// With a skill, the button shows the required orb count as x<n> with the major orb sprite,
		// and the minor container takes the major container's x. Without a skill, the button is
		// hidden and the minor container takes the stamina container's x. Only x changes in either
		// case.
		if (entity.Skill != PlayerSkillType.None)
		{
			SkillBtn.SetActive(true);
			SkillOrbsRequiredText.text = string.Format("x{0}", PlayerSkillManager.Instance.GetPlayerSkill(entity.Skill).RequiredMatchCalculated(entity).ToString());
			SkillOrbRequired.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));
			SkillDescriptionText.text = GameGlobals.TypeToSkillDescription(entity.Skill);
		
			MinorStatContainer.transform.localPosition = new Vector3(MajorStatContainer.transform.localPosition.x, MinorStatContainer.transform.localPosition.y, MinorStatContainer.transform.localPosition.z);
		}
		else
		{
			SkillBtn.SetActive(false);
			MinorStatContainer.transform.localPosition = new Vector3(StaminaStatContainer.transform.localPosition.x, MinorStatContainer.transform.localPosition.y, MinorStatContainer.transform.localPosition.z);
		}

	}
	
	private void Update()
	{
	}

	/// <summary>
	/// Opens the passive skill popup for playerAfter.
	/// </summary>
	private void ShowSkillDetails()
	{
		PopupsManager.Instance.ShowPassiveSkillDetailsPopup(playerAfter);
	}
	
	private void HideSkillDetails()
	{
		PopupsManager.Instance.HidePassiveSkillDetailsPopup();
	}
	
}
