/*
 * Plays a reveal sequence for a newly obtained player and then hands control back to the caller.
 * StartSequence fills the labels, sprites and skeleton from the entity, resets the visuals and
 * starts a one-second scale tween on the binocular overlay. When that tween completes it calls
 * BinocularEffectFinished, which hides the overlay and unfolds the star row; the row's tween then
 * calls ShowStars. ShowStars lights the stars and invokes the stored finish callback one second
 * later. The entity and callback saved by StartSequence are read in those later steps, so
 * StartSequence must run first.
 */
using System;
using UnityEngine;

public class NewPlayersPlayerController : MonoBehaviour
{
    public PlayerSkeletonController PlayerSkeleton;
    public PlayerSkeletonController PlayerSkeletonWoman;
    public GameObject PlayerParent;
    public GameObject BinocularEffect;
    public tk2dTextMesh NameText;
    public MatchResultPlayerPortrait PlayerPortrait;
    public tk2dBaseSprite Flag;

    public tk2dBaseSprite MajorStatSprite;
    public tk2dBaseSprite MinorStatSprite;
    public tk2dTextMesh MajorStatText;
    public tk2dTextMesh MinorStatText;

    public tk2dTextMesh StaminaStatText;
    public tk2dSprite SpecializationSprite;
    public tk2dTextMesh SpecializationText;
    public tk2dTextMesh SkillTitleText;

    public GameObject SkillContainer;
    public GameObject SkillBtn;
    public GameObject MajorStatContainer;
    public GameObject MinorStatContainer;
    public GameObject StaminaStatContainer;

    public tk2dTextMesh SkillOrbsRequiredText;
    public tk2dBaseSprite SkillOrbRequired;
    public tk2dTextMesh SkillDescriptionText;
    
    public tk2dSlicedSprite StarsBackground;
    public Transform StarsContainer;

    /// <summary>
    /// A fixed pool of star widgets. ShowStars never touches more than Stars.Length of them, even
    /// when the entity's level is higher.
    /// </summary>
    public StarAnimationController[] Stars = new StarAnimationController[6];

    public Transform StarsParent;
    
    private Action FinishCallback;

    private PlayerEntity playerEntity;

    private void Start()
    {
    }
    
    public void StartSequence(PlayerEntity entity, Action _finishCallback)
    {
        playerEntity = entity;

        FinishCallback = _finishCallback;

        SetPlayerDetails(entity);
        ResetObjects();
        StartBinocularEffect();
    }

    /// <summary>
    /// Restores the state the tweens start from: the overlay at unit scale and visible, the stars
    /// hidden. This lets a second StartSequence replay the sequence from the beginning.
    /// </summary>
    void ResetObjects()
    {
        BinocularEffect.transform.localScale = Vector3.one;
        BinocularEffect.SetActive(true);
        StarsParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stopping both tweens also drops their oncomplete handlers, so the chain halts and
    /// FinishCallback is not invoked.
    /// </summary>
    public void StopItween()
    {
        iTween.Stop(BinocularEffect.gameObject);
        iTween.Stop(StarsParent.gameObject);
    }

    void StartBinocularEffect()
    {
        // iTween finds the oncomplete method by its string name on this object. Renaming
        // BinocularEffectFinished, or ShowStars below, silently breaks the chain.
        var hash = iTween.Hash("islocal", true,
                               "scale", new Vector3(7.2f, 7.2f, 1.0f),
                               "time", 1.0f,
                               "easetype", iTween.EaseType.linear.ToString(),
                               "oncompletetarget", gameObject,
                               "oncomplete", "BinocularEffectFinished");
        iTween.ScaleTo(BinocularEffect.gameObject, hash);
    }

    void BinocularEffectFinished()
    {
        BinocularEffect.SetActive(false);
        ShowStarsSequence();
    }

    void ShowStarsSequence()
    {
        ResetAllStars();
        SetMaxStars(playerEntity.MaxEvolutionLevel);

        StarsParent.gameObject.SetActive(true);
        // Starting with an x scale of zero makes the row unfold sideways over the half-second
        // tween.
        StarsParent.localScale = new Vector3(0, 1, 1);

        var hash = iTween.Hash("islocal", true,
                               "scale", new Vector3(1, 1, 1),
                               "time", 0.5f,
                               "easetype", iTween.EaseType.linear.ToString(),
                               "oncompletetarget", gameObject,
                               "oncomplete", "ShowStars");
        iTween.ScaleTo(StarsParent.gameObject, hash);
    }


    /// <summary>
    /// Centres the star row for a count clamped to the range 2 to 6. ResetAllStars places stars 3
    /// units apart, so the last star sits at 3(n-1) and a shift of -1.5(n-1) puts the row's middle
    /// at x 0. For 4 stars the shift is -4.5, the stars span -4.5 to 4.5, and the background is 400
    /// wide.
    /// </summary>
    void SetMaxStars(int maxStars)
    {
        if (maxStars > 6)
        {
            maxStars = 6;
        }

        if (maxStars < 2)
        {
            maxStars = 2;
        }

        float shiftSize = (maxStars - 1) * -1.5f;

        StarsContainer.transform.localPosition = new Vector3(shiftSize, 19.5f, 0.0f);
        StarsBackground.dimensions = new Vector3(maxStars * 100.0f, 90.0f);
    }

    void ResetAllStars()
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].gameObject.SetActive(false);
            Stars[i].transform.localPosition = new Vector3(i * 3.0f, 0.0f, -0.05f);
            Stars[i].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        }
    }

    void ShowStars()
    {
        int currentStars = playerEntity.CurrentStars;
        int maxStars = playerEntity.MaxEvolutionLevel;

        int stagesForEvolution = maxStars - 1;

        // The loop runs to the unclamped MaxEvolutionLevel; the Length check skips indices past
        // the pool. Stars below CurrentStars get state 5 and a glow, the rest state 0. With 2 of
        // 4, two stars are lit and two are dim.
        for (int i = 0; i < maxStars; i++)
        {
            if (i < Stars.Length)
            {
                Stars[i].gameObject.SetActive(true);

                int starState = 5;

                if (i < currentStars)
                {
                    starState = 5;
                    Stars[i].Glow.gameObject.SetActive(true);
                }
                else
                {
                    starState = 0;
                    Stars[i].Glow.gameObject.SetActive(false);
                }

                Stars[i].Init(starState);
                Stars[i].SetStarAlpha(1);
                Stars[i].ShowNewPlayerStar();
            }
        }

        AudioManager.Instance.PlaySFX(SoundEffects.MenusNewPlayerStars);

        // The caller resumes one second after the stars and sound start.
        Utils.WaitForSecondsUtils(this, 1.0f, () =>
            {
                if (FinishCallback != null)
                {
                    FinishCallback();
                }
            });
    }

    void SetPlayerDetails(PlayerEntity entity)
    {

        // Only the skeleton for the entity's gender is set up and shown, and the other is hidden.
        // Any gender other than Male uses the woman skeleton.
        if (entity.Gender == GenderType.Male)
        {
            PlayerSkeleton.SetupFromEntity(entity, true);
            PlayerSkeleton.gameObject.SetActive(true);
            
            PlayerSkeleton.SetAnimation(PlayerAnimations.Idle_0, true);
            PlayerSkeletonWoman.gameObject.SetActive(false);
        }
        else
        {
            PlayerSkeletonWoman.SetupFromEntity(entity, true);
            PlayerSkeletonWoman.gameObject.SetActive(true);

            PlayerSkeletonWoman.SetAnimation(PlayerAnimations.Idle_0, true);
            PlayerSkeleton.gameObject.SetActive(false);
        }

        NameText.text = entity.Name;
        // The sprite name comes from the lowercased enum name: a value Abc gives flag_abc. A new
        // enum value therefore needs a sprite with the matching name.
        Flag.SetSprite(string.Format("flag_{0}", entity.Nationality.ToString().ToLower()));
        PlayerPortrait.InitializePortrait(entity, true);

        MajorStatSprite.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));
        MinorStatSprite.SetSprite(string.Format("{0}_orb", entity.MinorStat.Orb.ToString().ToLower()));
        MajorStatText.text = entity.MajorStat.Value.ToString();
        MinorStatText.text = entity.MinorStat.Value.ToString();
        StaminaStatText.text = entity.Stats[PlayerStats.Stamina].ToString();

        SpecializationText.text = GameGlobals.PlayerTypeToSpecialization((int)entity.PlayerType);
        SpecializationSprite.SetSprite("SquadSetup_Label_" + ((int)entity.PlayerType));

        if (entity.MinorStat.Value <= 0)
        {
            MinorStatContainer.SetActive(false);
        }
        else
        {
            MinorStatContainer.SetActive(true);
        }

        // With a skill, the skill button shows the entity's computed orb count and the major
        // stat's orb sprite, and the minor stat moves to the major stat's x. Without a skill, the
        // minor stat takes the stamina container's x. Only x changes in either case.
        if (entity.Skill != PlayerSkillType.None)
        {
            SkillBtn.SetActive(true);
            SkillOrbsRequiredText.text = string.Format("x{0}", PlayerSkillManager.Instance.GetPlayerSkill(entity.Skill).RequiredMatchCalculated(entity));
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

    void ShowSkillDetails()
    {
        PopupsManager.Instance.ShowPassiveSkillDetailsPopup(playerEntity);
    }

    void HideSkillDetails()
    {
        PopupsManager.Instance.HidePassiveSkillDetailsPopup();
    }
    
    void Update()
    {
    }
    
    /// <summary>
    /// Clothes data is unloaded only for a skeleton that has an entity, so a skeleton that was
    /// never set up is skipped.
    /// </summary>
    public void UnloadAllCollectionData()
    {
        if (PlayerSkeleton.Entity != null)
        {
            PlayerSkeleton.UnloadClothesCollectionData();
        }

        if (PlayerSkeletonWoman.Entity != null)
        {
            PlayerSkeletonWoman.UnloadClothesCollectionData();
        }
    }
}
