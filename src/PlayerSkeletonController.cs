/*
 * Builds a character from separate sprites. Skin and gender pick body-part sprites through a
 * numbered naming scheme, and evolution data supplies cloth sprites, their offsets and hair
 * visibility. Facial expressions swap the eye and mouth sprites using the ids remembered when the
 * body was set. Clothes need clothesCollectionData loaded first, because SetClothPart draws from
 * it; the Unload methods release it again. SetAnimation plays clips of the legacy Animation
 * component by enum name and sets a matching mouth. The tint, material, shader and copy helpers
 * loop over the 20 body-part and 16 cloth-part values.
 */
using System;
using UnityEngine;

public class PlayerSkeletonController : MonoBehaviour
{
    public tk2dBaseSprite SpriteMouth;
    public tk2dBaseSprite SpriteHead;
    public tk2dBaseSprite SpriteHair;
    public tk2dBaseSprite SpriteEyebrows;
    public tk2dBaseSprite SpriteEyes;
    public tk2dBaseSprite SpriteEars;
    public tk2dBaseSprite SpriteNeck;
    public tk2dBaseSprite SpriteChest;
    public tk2dBaseSprite SpriteLeftArm0;
    public tk2dBaseSprite SpriteLeftArm1;
    public tk2dBaseSprite SpriteLeftArm2;
    public tk2dBaseSprite SpriteRightArm0;
    public tk2dBaseSprite SpriteRightArm1;
    public tk2dBaseSprite SpriteRightArm2;
    public tk2dBaseSprite SpriteLeftLeg0;
    public tk2dBaseSprite SpriteLeftLeg1;
    public tk2dBaseSprite SpriteLeftLeg2;
    public tk2dBaseSprite SpriteRightLeg0;
    public tk2dBaseSprite SpriteRightLeg1;
    public tk2dBaseSprite SpriteRightLeg2;
    public tk2dBaseSprite SpriteHeadCloth;
    public tk2dBaseSprite SpriteNeckCloth;
    public tk2dBaseSprite SpriteChestCloth;
    public tk2dBaseSprite SpriteHipsCloth;
    public tk2dBaseSprite SpriteLeftArmCloth0;
    public tk2dBaseSprite SpriteLeftArmCloth1;
    public tk2dBaseSprite SpriteLeftArmCloth2;
    public tk2dBaseSprite SpriteRightArmCloth0;
    public tk2dBaseSprite SpriteRightArmCloth1;
    public tk2dBaseSprite SpriteRightArmCloth2;
    public tk2dBaseSprite SpriteLeftLegCloth0;
    public tk2dBaseSprite SpriteLeftLegCloth1;
    public tk2dBaseSprite SpriteLeftLegCloth2;
    public tk2dBaseSprite SpriteRightLegCloth0;
    public tk2dBaseSprite SpriteRightLegCloth1;
    public tk2dBaseSprite SpriteRightLegCloth2;
    public tk2dSpriteAnimator MinorInjuryStars;

    public PlayerAnimations CurrentAnimation;
    public PlayerEntity Entity;
    public bool IsAnimated = true;
    /// <summary>
    /// Numeric ids from the last SetBodyPart call for the eyes and the mouth, reused by the face
    /// methods to build sprite names.
    /// </summary>
    private int _eyesID;
    private int _mouthID;
    public tk2dSpriteCollectionData clothesCollectionData;

    /// <summary>
    /// Base local position of each cloth sprite, indexed by ClothPart and recorded once per part,
    /// so that cloth offsets are applied to the base pose instead of piling up.
    /// </summary>
    private Vector3[] ORIGINAL_POS = new Vector3[16];
    private bool[] ORIGINAL_POS_CACHED = new bool[16];

    /// <summary>
    /// ShootLegNearBall and ShootFinished invoke their hook and then clear it, while
    /// runShootEventWhileShooting leaves its hook in place.
    /// </summary>
    public System.Action CallbackShootLegNearBall;
    public System.Action CallbackShootFinished;
    public System.Action RunShootEventWhileShooting;

    /// <summary>
    /// None means no idle state has been chosen yet; PlayIdle asks GameManager once and keeps the
    /// answer.
    /// </summary>
    public PlayerAnimations defaultIdleAniamtion = PlayerAnimations.None;

    void Start() {
        // Reset at start, so the first PlayIdle call fetches the idle state from GameManager.
        defaultIdleAniamtion = PlayerAnimations.None;
    }

    void Update() {
        if (!IsAnimated) {
            return;
        }
    }

    void IdleAnimationFinishedCycle() {
    }

    void playIdleFromAnim() {
        PlayIdle();
    }

    public void PlayIdle(bool crossFade = true) {
        if (defaultIdleAniamtion == PlayerAnimations.None) {
            defaultIdleAniamtion = GameManager.Instance.GetIdleStateForPlayer();
        }

        SetAnimation(defaultIdleAniamtion, crossFade);
    }

    void ShootLegNearBall() {
        if (CallbackShootLegNearBall != null) {
            CallbackShootLegNearBall();
        }
        // Cleared after the call, so it fires once per assignment. A callback that assigns a new
        // one from inside itself loses it here.
        CallbackShootLegNearBall = null;
    }

    void ShootFinished() {
        if (CallbackShootFinished != null) {
            CallbackShootFinished();
        }
        // Same one-shot rule as CallbackShootLegNearBall.
        CallbackShootFinished = null;
    }

    void IdleOtherAnimationFinishedCycle() {
    }

    /// <summary>
    /// These cycle-end handlers return the character to its idle animation with the default
    /// crossfade.
    /// </summary>
    void GoalkeeperDizyFinishedCycle() {
        PlayIdle();
    }

    void HesitateDizyFinishedCycle() {
        PlayIdle();
    }

    void LaughFinishedCycle() {
        PlayIdle();
    }

    public void SetupFromEntity(PlayerEntity entity, bool shouldLoadClothesCollectionData = true) {
        // A null entity leaves the skeleton untouched. Otherwise the skin is applied first, and
        // the clothes only when requested, since they need the collection data loaded.
        if (entity == null) return;

        Entity = entity;
        
        SetupSkinColor(entity.Skin, entity.Gender);

        if(shouldLoadClothesCollectionData) {            
            LoadClothesCollectionData(entity);   
            // Variant is passed minus one, the same variant index used by
            // LoadClothesCollectionData and by SetBodyPart's hair check.
            SetupClothes((int)entity.PlayerType, entity.Variant -1, entity.EvolutionLevel);
        }
    }

    /// <summary>
    /// Loads the cloth sprite collection for the entity's class, variant and evolution level;
    /// SetClothPart draws every cloth sprite from it.
    /// </summary>
    public void LoadClothesCollectionData(PlayerEntity entity){      
        clothesCollectionData = EvolutionManager.Instance.GetCollectionData((int)entity.PlayerType, entity.Variant -1, entity.EvolutionLevel); 
    }

    /// <summary>
    /// Loads the collection and applies the clothes in one call, the same step SetupFromEntity
    /// takes when asked.
    /// </summary>
    public void ReloadClothesCollectionData(PlayerEntity entity){
        LoadClothesCollectionData(entity);   
        SetupClothes((int)entity.PlayerType, entity.Variant -1, entity.EvolutionLevel);
    }

    /// <summary>
    /// Releases the textures and platform data of the cloth collection, destroys its GameObject at
    /// once and clears the field. A second call therefore does nothing, and SetClothPart needs a
    /// reload before it is used again.
    /// </summary>
    public void UnloadClothesCollectionData(){
        if(clothesCollectionData != null){
            clothesCollectionData.UnloadTextures();
            clothesCollectionData.ResetPlatformData();
            DestroyImmediate(clothesCollectionData.gameObject);
            clothesCollectionData = null;
        }
    }

     public void UnloadClothesCollectionDataNonImmediate(){
        if(clothesCollectionData != null){
            clothesCollectionData.UnloadTextures();
            clothesCollectionData.ResetPlatformData();
            // Destroy removes the object at the end of the frame rather than immediately.
            Destroy(clothesCollectionData.gameObject);
            clothesCollectionData = null;
        }
    }

    public void SetupSkinColor(SkinColor skin, GenderType gender) {
        // Casts 0 to 19 to BodyPart, so all twenty parts get the skin's sprite; SetBodyPart
        // handles gender.
        for(int i=0; i<20; ++i) {
            SetBodyPart((BodyPart)i, (int)skin, gender);
        }
        // Recomputed from the raw skin value after the loop. This overrides the position
        // SetBodyPart gave the hair from its possibly gender-shifted id.
        SpriteHair.gameObject.transform.localPosition = GameGlobals.DefaultHairPosition((int)skin, SpriteHair.gameObject.transform.localPosition.z);
    }

    public void SetupClothes(int classIndex, int variantIndex,int levelIndex)
    {
        for (int i = 0; i < 16; ++i)
        {
            // Each of the 16 cloth slots gets its sprite name from EvolutionManager; the name
            // "none" hides that slot.
            string clothSpriteName = EvolutionManager.Instance.GetClothSpriteName(classIndex, variantIndex, levelIndex, i);

            SetClothPart((ClothPart)i, clothSpriteName, classIndex, variantIndex, levelIndex);
        }

        // Hair visibility is looked up per class, variant and level after the clothes are set.
        SetHairVisible(EvolutionManager.Instance.GetIsHairVisible(classIndex, variantIndex, levelIndex));
    }

    public void SetAnimation(PlayerAnimations newAnimation, bool crossFade = true, float crossFadeLength = 0.25f, bool queued = false)
    {
        // The cheer clips switch to the happy mouth and record their clip length on the
        // AnimationController. The listed sad clips switch to the sad mouth. Every other value,
        // None included, restores the default mouth.
        if (newAnimation == PlayerAnimations.chear ||
           newAnimation == PlayerAnimations.chear_1 ||
           newAnimation == PlayerAnimations.chear_2 ||
           newAnimation == PlayerAnimations.chear_3 ||
           newAnimation == PlayerAnimations.chear_4 ||
           newAnimation == PlayerAnimations.chear_5 ||
           newAnimation == PlayerAnimations.chear_6 ||
           newAnimation == PlayerAnimations.chear_7 ||
           newAnimation == PlayerAnimations.chear_8 ||
           newAnimation == PlayerAnimations.chear_9)
        {
            MouthHappy();
            // GetClip looks the clip up by the enum's name, so each cheer value needs a clip of
            // the same name on this object.
            AnimationClip victoryAnim = animation.GetClip(newAnimation.ToString());
            GameManager.Instance.AnimationController.LastVictoryAnimationLength = victoryAnim.length;

        }
        else if(newAnimation == PlayerAnimations.Sad_man ||
                 newAnimation == PlayerAnimations.Sad_man_2 ||
                 newAnimation == PlayerAnimations.Sad_man_3 ||
                 newAnimation == PlayerAnimations.Sad_man_7)
        {
            MouthSad();
        } else {
            MouthDefault();
        }


        CurrentAnimation = newAnimation;

        // Without crossfade, every playing clip is stopped first. For None, this stop is the only
        // playback change, since the method returns below.
        if (!crossFade) {
            animation.Stop();
        }

        animation.enabled= false;
        animation.enabled= true;

        // CurrentAnimation and the mouth have already been updated even for None.
        if (newAnimation == PlayerAnimations.None) {
            return;
        }

        // Four modes are possible: crossfade now, crossfade after the queue, play now, or play
        // after the queue. All of them use the enum name as the clip name.
        if (crossFade) {
            if (queued) {
                animation.CrossFadeQueued(newAnimation.ToString(), crossFadeLength);
            } else {
                animation.CrossFade(newAnimation.ToString(), crossFadeLength);
            }
        } else {
            if (queued) {
                animation.PlayQueued(newAnimation.ToString());
            } else {
                animation.Play(newAnimation.ToString());
            }
        }
    }

    public void SetClothPart(ClothPart cloth, string imgName, int classIndex, int variantIndex, int levelIndex) {
        tk2dBaseSprite clothSprite = ClothPartToSprite(cloth);
        if (clothSprite == null) return;

        // The comparison ignores case, so "None" or "NONE" also hide the part.
        if (imgName.ToLower() == "none") {
            clothSprite.gameObject.SetActive(false);
        } else {
            clothSprite.gameObject.SetActive(true);
            clothSprite.SetSprite(clothesCollectionData, imgName);

            // The base position is cached the first time the part is shown.
            if (!ORIGINAL_POS_CACHED[(int)cloth])
            {
                ORIGINAL_POS_CACHED[(int)cloth] = true;
                ORIGINAL_POS[(int)cloth] = clothSprite.gameObject.transform.localPosition;
            }

            // Offset x is added and y is subtracted, so base (1, 2, 0) with offset (0.5, 0.3)
            // gives (1.5, 1.7, 0); z keeps the base value.
            Vector3 offset = EvolutionManager.Instance.GetClothOffset(classIndex, variantIndex, levelIndex, (int)cloth);
            Vector3 newPos = new Vector3(ORIGINAL_POS[(int)cloth].x + offset.x, ORIGINAL_POS[(int)cloth].y - offset.y, ORIGINAL_POS[(int)cloth].z);
            clothSprite.gameObject.transform.localPosition = newPos;
        }        
    }

    public void SetHairVisible(bool visible) {
        SpriteHair.gameObject.SetActive(visible);
    }


    public bool IsHairVisible() {
        return SpriteHair.gameObject.activeSelf;
    }

    public void SetBodyPart(BodyPart bodyPart, int id, GenderType gender, bool _isOpenEyes = true) {
        // Female ids below 100 are moved into the 100 range, so skin 5 becomes 105; ids already at
        // 100 or more stay as they are.
        if (gender == GenderType.Female && id < 100) {
            id += 100;
        }
        
        // Picks the name suffix for each part. Eyes also store the id and choose open or closed,
        // and Mouth stores its id.
        string attachment = string.Empty;
        switch(bodyPart) {
            case BodyPart.Chest:
                attachment = "ch";
                break;
            case BodyPart.Eyebrows:
                attachment = "eb";
                break;
            case BodyPart.Eyes:
                _eyesID = id;
                attachment = (_isOpenEyes) ? "eo" : "ec";
                    break;
            case BodyPart.Ears:
                attachment = "ea";
                break;
            case BodyPart.Head:
                attachment = "he";
                break;
            case BodyPart.Hair:
                attachment = "ha";
                break;
            case BodyPart.LeftArm0:
                attachment = "la0";
                break;
            case BodyPart.LeftArm1:
                attachment = "la1";
                break;
            case BodyPart.LeftArm2:
                attachment = "la2";
                break;
            case BodyPart.LeftLeg0:
                attachment = "ll0";
                break;
            case BodyPart.LeftLeg1:
                attachment = "ll1";
                break;
            case BodyPart.LeftLeg2:
                attachment = "ll2";
                break;
            case BodyPart.Neck:
                attachment = "ne";
                break;
            case BodyPart.RightArm0:
                attachment = "ra0";
                break;
            case BodyPart.RightArm1:
                attachment = "ra1";
                break;
            case BodyPart.RightArm2:
                attachment = "ra2";
                break;
            case BodyPart.RightLeg0:
                attachment = "rl0";
                break;
            case BodyPart.RightLeg1:
                attachment = "rl1";
                break;
            case BodyPart.RightLeg2:
                attachment = "rl2";
                break;
            case BodyPart.Mouth:
                _mouthID = id;
                attachment = "m";
                break;
        }
        // Names are built as chara_, the id padded to three digits, an underscore and the suffix;
        // for example, the female chest for skin 5 is chara_105_ch. Parts with no mapped sprite
        // skip this step.
        tk2dBaseSprite bodyPartSprite = BodyPartToSprite(bodyPart);
        if (bodyPartSprite != null) {
            bodyPartSprite.SetSprite(string.Format("chara_{0}_{1}", id.ToString("D3"), attachment));
        }

        // Hair position follows the id. Visibility follows the entity's evolution data, or stays
        // on when no entity is set yet.
        if (bodyPart == BodyPart.Hair) {
            bodyPartSprite.transform.localPosition = GameGlobals.DefaultHairPosition(id, bodyPartSprite.transform.localPosition.z);

            if (Entity != null) {
                SetHairVisible(EvolutionManager.Instance.GetIsHairVisible((int)Entity.PlayerType, (Entity.Variant-1), Entity.EvolutionLevel));
            } else {
                SetHairVisible(true);
            }
        }
    }

    /// <summary>
    /// Maps the 16 cloth values to their sprites. Any other value yields null, which SetClothPart
    /// treats as nothing to do.
    /// </summary>
    tk2dBaseSprite ClothPartToSprite(ClothPart clothPart) {
        switch(clothPart) {
            case ClothPart.HeadCloth:
                return SpriteHeadCloth;
            case ClothPart.NeckCloth:
                return SpriteNeckCloth;
            case ClothPart.ChestCloth:
                return SpriteChestCloth;
            case ClothPart.LeftArmCloth0:
                return SpriteLeftArmCloth0;
            case ClothPart.LeftArmCloth1:
                return SpriteLeftArmCloth1;
            case ClothPart.LeftArmCloth2:
                return SpriteLeftArmCloth2;
            case ClothPart.RightArmCloth0:
                return SpriteRightArmCloth0;
            case ClothPart.RightArmCloth1:
                return SpriteRightArmCloth1;
            case ClothPart.RightArmCloth2:
                return SpriteRightArmCloth2;
            case ClothPart.LeftLegCloth0:
                return SpriteLeftLegCloth0;
            case ClothPart.LeftLegCloth1:
                return SpriteLeftLegCloth1;
            case ClothPart.LeftLegCloth2:
                return SpriteLeftLegCloth2;
            case ClothPart.RightLegCloth0:
                return SpriteRightLegCloth0;
            case ClothPart.RightLegCloth1:
                return SpriteRightLegCloth1;
            case ClothPart.RightLegCloth2:
                return SpriteRightLegCloth2;
            case ClothPart.HipsCloth:
                return SpriteHipsCloth;
        }
        return null;
    }

    /// <summary>
    /// Eyebrows, LeftLeg2 and RightLeg2 map to null, so the loops over body parts skip them and
    /// SetBodyPart sets no sprite for them.
    /// </summary>
    tk2dBaseSprite BodyPartToSprite(BodyPart bodyPart) {
        switch(bodyPart) {
            case BodyPart.Chest:
                return SpriteChest;
            case BodyPart.Eyebrows:
                return null;
            case BodyPart.Eyes:
                return SpriteEyes;
            case BodyPart.Ears:
                return SpriteEars;
            case BodyPart.Head:
                return SpriteHead;
            case BodyPart.Hair:
                return SpriteHair;
            case BodyPart.LeftArm0:
                return SpriteLeftArm0;
            case BodyPart.LeftArm1:
                return SpriteLeftArm1;
            case BodyPart.LeftArm2:
                return SpriteLeftArm2;
            case BodyPart.LeftLeg0:
                return SpriteLeftLeg0;
            case BodyPart.LeftLeg1:
                return SpriteLeftLeg1;
            case BodyPart.LeftLeg2:
                return null;
            case BodyPart.Neck:
                return SpriteNeck;
            case BodyPart.RightArm0:
                return SpriteRightArm0;
            case BodyPart.RightArm1:
                return SpriteRightArm1;
            case BodyPart.RightArm2:
                return SpriteRightArm2;
            case BodyPart.RightLeg0:
                return SpriteRightLeg0;
            case BodyPart.RightLeg1:
                return SpriteRightLeg1;
            case BodyPart.RightLeg2:
                return null;
            case BodyPart.Mouth:
                return SpriteMouth;
        }
        return null;
    }

    public void PlayShootingLightSFX() {
        if (AudioManager.Instance != null) {
            // Random.Range with int bounds excludes the upper bound, so the index stays inside the
            // array. Nothing plays when there is no AudioManager; the other sound methods below
            // work the same way.
            AudioManager.Instance.PlaySFX(SoundEffects.ShootingLight[UnityEngine.Random.Range(0,SoundEffects.ShootingLight.Length)]);
        }


    }

    public void PlayShootingMediumSFX() {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFX(SoundEffects.ShootingMedium[UnityEngine.Random.Range(0,SoundEffects.ShootingMedium.Length)]);
        }
    }

    public void PlayBlockingSFX() {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFX(SoundEffects.CharacterBlocking[UnityEngine.Random.Range(0,SoundEffects.CharacterBlocking.Length)]);
        }
    }

    public void PlayRunningFastFootstepSFX() {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFX(SoundEffects.CharacterRunningFast[UnityEngine.Random.Range(0,SoundEffects.CharacterRunningFast.Length)]);
        }
    }

    public void PlayRunningMediumFootstepSFX() {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFX(SoundEffects.CharacterRunningMedium[UnityEngine.Random.Range(0,SoundEffects.CharacterRunningMedium.Length)]);
        }
    }

    public void PlayRunningSlowFootstepSFX() {
        if (AudioManager.Instance != null) {
            AudioManager.Instance.PlaySFX(SoundEffects.CharacterRunningSlow[UnityEngine.Random.Range(0,SoundEffects.CharacterRunningSlow.Length)]);
        }
    }

    // Face update functions
    public void OpenEyes() {
        // Uses the eye id stored by the last SetBodyPart call.
        SpriteEyes.SetSprite(string.Format("chara_{0}_eo", _eyesID.ToString("D3")));
    }

    public void CloseEyes() {
        string spriteName = string.Format("chara_{0}_ec", _eyesID.ToString("D3"));
        // GetSpriteIdByName returns -1 for a name missing from the collection, and the current eye
        // sprite is then kept. The mouth and face methods below follow the same rule.
        if(SpriteEyes.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteEyes.SetSprite(spriteName);
    }

    void MouthDefault() {
        string spriteName = string.Format("chara_{0}_m", _mouthID.ToString("D3"));
        if(SpriteMouth.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteMouth.SetSprite(spriteName);
    }

    void MouthHappy() {
        string spriteName = string.Format("chara_{0}_mh", _mouthID.ToString("D3"));
        if(SpriteMouth.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteMouth.SetSprite(spriteName);
    }

    void MouthOpen() {
        string spriteName = string.Format("chara_{0}_mo", _mouthID.ToString("D3"));
        if(SpriteMouth.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteMouth.SetSprite(spriteName);
    }

    void MouthSad() {
        string spriteName = string.Format("chara_{0}_ms", _mouthID.ToString("D3"));
        if(SpriteMouth.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteMouth.SetSprite(spriteName);
    }

    /// <summary>
    /// Each Face method sets its mouth first, so a missing eye sprite returns after the mouth has
    /// already changed.
    /// </summary>
    public void FaceDefault() {
        MouthDefault();
        string spriteName = string.Format("chara_{0}_eo", _eyesID.ToString("D3"));
        if(SpriteEyes.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteEyes.SetSprite(spriteName);
    }

    public void FaceHappy() {
        MouthHappy();
        string spriteName = string.Format("chara_{0}_eh", _eyesID.ToString("D3"));
        if(SpriteEyes.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteEyes.SetSprite(spriteName);
    }

    public void FaceSuprised() {
        MouthOpen();
        string spriteName = string.Format("chara_{0}_es", _eyesID.ToString("D3"));
        if(SpriteEyes.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteEyes.SetSprite(spriteName);
    }

    public void FaceSad() {
        MouthSad();
        // Uses the same surprised-eye sprite as FaceSuprised, paired with the sad mouth.
        string spriteName = string.Format("chara_{0}_es", _eyesID.ToString("D3"));
        if(SpriteEyes.Collection.GetSpriteIdByName(spriteName) == -1) {
            return;
        }
        SpriteEyes.SetSprite(spriteName);
    }

    /// <summary>
    /// Assigns the shared material to every mapped body sprite and to every cloth sprite, then sets
    /// the sprite tint.
    /// </summary>
    public void SetMaterialWithColor(Color color, Material material) {
        for(int i=0; i<20; ++i) {
            tk2dBaseSprite bodyPartSprite = BodyPartToSprite((BodyPart)i);
            if (bodyPartSprite != null) {
                bodyPartSprite.renderer.material = material;
                bodyPartSprite.color = color;
            }
        }
        for(int i=0; i<16; ++i) {
            tk2dBaseSprite clothSprite = ClothPartToSprite((ClothPart)i);
            clothSprite.renderer.material = material;
            clothSprite.color = color;
        }
    }


    /// <summary>
    /// Changes only the shader; in Unity, reading renderer.material gives each renderer its own
    /// material instance.
    /// </summary>
    public void SetShaderWithColor(Color color, string shader) {
        Shader newShader = Shader.Find(shader);

        for(int i=0; i<20; ++i) {
            tk2dBaseSprite bodyPartSprite = BodyPartToSprite((BodyPart)i);
            if (bodyPartSprite != null) {
                bodyPartSprite.renderer.material.shader = newShader;
                bodyPartSprite.color = color;
            }
        }
        for(int i=0; i<16; ++i) {
            tk2dBaseSprite clothSprite = ClothPartToSprite((ClothPart)i);
            clothSprite.renderer.material.shader = newShader;
            clothSprite.color = color;
        }
    }

    void runShootEventWhileShooting() {
        // Unlike the other shoot hooks, this one is not cleared, so it fires on every call.
        if (RunShootEventWhileShooting != null) {
            RunShootEventWhileShooting();
        }
    }

    /// <summary>
    /// Only the tint colour changes; materials stay as they are.
    /// </summary>
    public void SetTintColor(Color color) {
        for(int i=0; i<20; ++i) {
            tk2dBaseSprite bodyPartSprite = BodyPartToSprite((BodyPart)i);
            if (bodyPartSprite != null) {
                bodyPartSprite.color = color;
            }
        }
        for(int i=0; i<16; ++i) {
            tk2dBaseSprite clothSprite = ClothPartToSprite((ClothPart)i);
            clothSprite.color = color;
        }
    }

    public void SetupBasingOnOtherSkeleton(PlayerSkeletonController other) {
        // The eye and mouth ids are copied so that later face changes use the other skeleton's
        // character.
        _eyesID = other._eyesID;
        _mouthID = other._mouthID;
        for(int i=0; i<20; ++i)
        {
            tk2dBaseSprite bodyPartSprite = BodyPartToSprite((BodyPart)i);
            tk2dBaseSprite otherBodyPartSprite = other.BodyPartToSprite((BodyPart)i);
            if (bodyPartSprite != null && otherBodyPartSprite != null) {
                // Body sprites are set by id alone, inside this sprite's current collection, so
                // both skeletons need matching ids in their body collections.
                bodyPartSprite.SetSprite(otherBodyPartSprite.spriteId);
            }
        }
        SpriteHair.transform.localPosition = other.SpriteHair.transform.localPosition;
        for(int i=0; i<16; ++i)
		{
            tk2dBaseSprite clothSprite = ClothPartToSprite((ClothPart)i);
            tk2dBaseSprite otherClothSprite = other.ClothPartToSprite((ClothPart)i);
            if (clothSprite != null && otherClothSprite != null) {
                // Cloth sprites take the other skeleton's collection as well as its id, and copy
                // its active state.
                clothSprite.SetSprite(otherClothSprite.Collection, otherClothSprite.spriteId);
                clothSprite.gameObject.SetActive(otherClothSprite.gameObject.activeSelf);
                
                // The base position is cached before it is overwritten with the other skeleton's
                // position, so a later SetClothPart offsets from this skeleton's own base pose.
                if(!ORIGINAL_POS_CACHED[i])
                {
                    ORIGINAL_POS_CACHED[i] = true;
                    ORIGINAL_POS[i] = clothSprite.gameObject.transform.localPosition;
                }

                clothSprite.gameObject.transform.localPosition = otherClothSprite.gameObject.transform.localPosition;
            }
        }
        // Hair visibility is copied last, after the sprites and hair position.
        SetHairVisible(other.IsHairVisible());
    }
}
