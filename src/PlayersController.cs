/*
 * Runs one side-versus-side duel on the pitch: it spawns the human players and the AI opponents
 * for a pitch position, reads their orb-colour power stats for the HUDs, and tracks each side's
 * stamina. The two stamina-percent arrays are the only stamina state kept between spawns.
 * SpawnPlayers turns the stored percent into absolute stamina, while DecreaseStamina and
 * IncreaseStamina change that stamina and write the percent back. SetPlayerCalculatedPower records
 * the player's power, projects the opponent's stamina after the hit, and then rolls the opponent's
 * reply through randomizeOpponentPower, which reads that projection. The remaining methods drive
 * animations, such as manipulation reactions, hit flashes and exits, on whichever players the
 * lists hold at the time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayersController : MonoBehaviour
{
    /// <summary>
    /// Parent transform for every spawned player, and the object that SetProperPosition centres on
    /// the background.
    /// </summary>
    public GameObject LayerPlayers;

    /// <summary>
    /// Filled and emptied by SpawnPlayers and Clear. Many members index slot 0 without a check, so
    /// they need at least one entry.
    /// </summary>
    public List<PlayerController> CurrentPlayers;
    public List<PlayerController> CurrentOpponents;
    public Formation InGamePlayerFormation;
    public Formation InGameOpponentFormation;

    /// <summary>
    /// Six slots, one per pitch position from 0 to 5, each holding stamina as a fraction of max.
    /// The player array is indexed directly by position and the opponent array in mirror order (5 -
    /// position). ResetStaminaPercents must run before any read, because nothing else allocates
    /// them.
    /// </summary>
    public float[] PlayersStaminaPercent;
    public float[] OpponentsStaminaPercent;

    /// <summary>
    /// Loaded in Start through LoadPlayerPrefab. SpawnPlayers and
    /// SpawnSpecificPlayerForAnimationOnly clone it, so spawning before Start has run would
    /// instantiate a null prefab.
    /// </summary>
    private PlayerController _playerPrefab;
    
    public PlayerHUDController CurrentPlayerHUDController;
    public PlayerHUDController CurrentOpponentHUDController;
    public float DecraseOpponentStaminaValue = 1f;
    
    public GameObject ComparedUI;
    public tk2dBaseSprite ComparedSprite;
    public tk2dTextMesh ComparedPower;
    
    Vector3 ComparedUIInitialPosition = Vector3.zero;
    /// <summary>
    /// Projected opponent stamina after the player's pending hit, written by
    /// SetPlayerCalculatedPower and clamped at 0. randomizeOpponentPower reads it while the player
    /// holds the ball.
    /// </summary>
    private int _opponentStaminaAfterHit = 0;
    private bool _isForPlayer;

    /// <summary>
    /// Sets all six pitch positions back to full stamina for both sides.
    /// </summary>
    public void ResetStaminaPercents()
    {
        PlayersStaminaPercent = new[] {1f, 1f, 1f, 1f, 1f, 1f};
        OpponentsStaminaPercent = new[] {1f, 1f, 1f, 1f, 1f, 1f};
    }

    /// <summary>
    /// Opponent slots are mirrored, so at NewPitchPosition 1 the opponent reads slot 4 and the
    /// player reads slot 1. NewPitchPosition must lie from 0 to 5, or the array index throws.
    /// </summary>
    public float GetCurrentPlayerStaminaPercent(bool isAI)
    {
        if (isAI)
        {
            return OpponentsStaminaPercent[5 - GameManager.Instance.NewPitchPosition];
        }

        return PlayersStaminaPercent[GameManager.Instance.NewPitchPosition];
    }
    
    /// <summary>
    /// Writes the same slot that GetCurrentPlayerStaminaPercent reads, with the same mirroring for
    /// the AI side.
    /// </summary>
    public void SetCurrentPlayerStaminaPercent(bool isAI, float value)
    {
        if (isAI)
        {
            OpponentsStaminaPercent[5 - GameManager.Instance.NewPitchPosition] = value;
        }
        else
        {
            PlayersStaminaPercent[GameManager.Instance.NewPitchPosition] = value;
        }
    }

    /// <summary>
    /// This property and the ones after it recompute from the current lists on every access through
    /// GameGlobals, with no caching, so they follow the most recent spawn.
    /// </summary>
    public OrbColor PlayerOrbColor
    {
        get
        {
            return GameGlobals.PlayersMajorStat(CurrentPlayers).Orb;
        }
    }

    public OrbColor PlayerSecondaryOrbColor
    {
        get
        {
            return GameGlobals.PlayersMinorStat(CurrentPlayers).Orb;
        }
    }

    public OrbColor PlayerThirdOrbColor
    {
        get
        {
            return GameGlobals.PlayerThirdStat(CurrentPlayers).Orb;
        }
    }

    public int PlayerPowerValue
    {
        get
        {
            return GameGlobals.PlayersMajorStat(CurrentPlayers).Value;
        }
    }

    public int PlayerSecondaryPowerValue
    {
        get
        {
            return GameGlobals.PlayersMinorStat(CurrentPlayers).Value;
        }
    }

    public int PlayerThirdPowerValue
    {
        get
        {
            return GameGlobals.PlayerThirdStat(CurrentPlayers).Value;
        }
    }

    public int OpponentPowerValue
    {
        get
        {
            return GameGlobals.PlayersMajorStat(CurrentOpponents).Value;
        }
    }

    public int OpponentSecondaryPowerValue
    {
        get
        {
            return GameGlobals.PlayersMinorStat(CurrentOpponents).Value;
        }
    }

    public int OpponentThirdPowerValue
    {
        get
        {
            return GameGlobals.PlayerThirdStat(CurrentOpponents).Value;
        }
    }

    public OrbColorStat OpponentMajorStat
    {
        get
        {
            return GameGlobals.PlayersMajorStat(CurrentOpponents);
        }
    }

    public OrbColorStat OpponentMinorStat
    {
        get
        {
            return GameGlobals.PlayersMinorStat(CurrentOpponents);
        }
    }
    public OrbColorStat OpponentThirdStat
    {
        get
        {
            return GameGlobals.PlayerThirdStat(CurrentOpponents);
        }
    }

    public int PlayerMaxStamina
    {
        get
        {
            return GameGlobals.BestStat(CurrentPlayers, PlayerStats.Stamina);
        }
    }

    /// <summary>
    /// Applies the powerup multiplier to the best stamina stat and then truncates. For example, a
    /// best stamina of 1000 with a multiplier of 0.85 gives 850.
    /// </summary>
    public int OpponentMaxStamina
    {
        get
        {
            return (int)(GameGlobals.BestStat(CurrentOpponents, PlayerStats.Stamina) * PowerupsManager.Instance.DecreaseOpponentStaminaValue);
        }
    }

    public int PlayerCurrentStamina { get; set; }

    public int OpponentCurrentStamina { get; set; }

    public int OpponentStaminaAfterHit
    {
        get
        {
            return _opponentStaminaAfterHit;
        }
        set
        {
            _opponentStaminaAfterHit = value;
        }
    }

    /// <summary>
    /// Takes the type of the first entry, so it throws when the list is empty.
    /// </summary>
    public PitchPosition PlayerType
    {
        get
        {
            return CurrentPlayers[0].Type;
        }
    }

    public PitchPosition OpponentType
    {
        get
        {
            return CurrentOpponents[0].Type;
        }
    }

    /// <summary>
    /// The projection must be set before SetRandomOpponentPower, because the opponent's roll
    /// compares OpponentStaminaAfterHit against its max when the player has the ball. With 300
    /// opponent stamina and power 450, the projection is clamped from -150 to 0. The HUD is updated
    /// last, from the stored CurrentPower.
    /// </summary>
    public void SetPlayerCalculatedPower(int value, OrbColor color, bool setBar = false)
    {
        GameManager.Instance.CurrentPower = value;
        
        OpponentStaminaAfterHit = OpponentCurrentStamina - value;
        if (OpponentStaminaAfterHit < 0)
        {
            OpponentStaminaAfterHit =  0;
        }
        
        // opponent randomizes his power value when player press power button
        GameManager.Instance.PlayersController.SetRandomOpponentPower(false);
        
        CurrentPlayerHUDController.SetCalculatedPower(GameManager.Instance.CurrentPower, color, true, setBar);
    }

    void Start()
    {
        LoadPlayerPrefab();
    }

    /// <summary>
    /// The prefab path is built by formatting the fixed name "Player" into the Players folder.
    /// </summary>
    public void LoadPlayerPrefab()
    {
        _playerPrefab = Resources.Load<PlayerController>(string.Format("Prefabs/Players/{0}", "Player"));
        
        preloadSkeletons();
    }
    
    /// <summary>
    /// Loads both skeleton prefabs, instantiates one of each and destroys it immediately, so
    /// neither skeleton is left in the scene.
    /// </summary>
    void preloadSkeletons()
    {
        //male
        PlayerSkeletonController skeletonRes = Resources.Load<PlayerSkeletonController>(string.Format("Prefabs/Players/PlayerSkeleton"));
        PlayerSkeletonController skeletonObj = Instantiate(skeletonRes) as PlayerSkeletonController;
        Destroy(skeletonObj.gameObject);
        //female
        PlayerSkeletonController woman_skeletonRes = Resources.Load<PlayerSkeletonController>(string.Format("Prefabs/Players/PlayerSkeletonWoman"));
        PlayerSkeletonController woman_skeletonObj = Instantiate(woman_skeletonRes) as PlayerSkeletonController;
        Destroy(woman_skeletonObj.gameObject);
    }

    /// <summary>
    /// Pressing M logs both stamina-percent arrays to the console every time it is pressed.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            ConsoleLogCurrentStaminaPercentes();
        }
    }

    /// <summary>
    /// Only deactivates the skeleton holders. The PlayerController objects stay alive and stay in
    /// both lists.
    /// </summary>
    public void HidePlayers()
    {
        if (CurrentPlayers != null)
        {
            for (int i = 0; i < CurrentPlayers.Count; i++)
            {
                if (CurrentPlayers[i] != null)
                {
                    CurrentPlayers[i].SkeletonHolder.gameObject.SetActive(false);
                }
            }
        }
        
        if (CurrentOpponents != null)
        {
            for (int i = 0; i < CurrentOpponents.Count; i++)
            {
                if (CurrentOpponents[i] != null)
                {
                    CurrentOpponents[i].SkeletonHolder.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// With instantly set, each player is removed at once and the callback runs synchronously. The
    /// lists keep their now-removed entries until the next SpawnPlayers or Clear.
    /// </summary>
    public void RemovePlayers(Action callback, bool instantly = false)
    {
        if (instantly)
        {
            if (CurrentPlayers != null)
            {
                for (int i = 0; i < CurrentPlayers.Count; i++)
                {
                    if (CurrentPlayers[i] != null)
                    {
                        CurrentPlayers[i].Remove();
                    }
                }
            }
        
            if (CurrentOpponents != null)
            {
                for (int i = 0; i < CurrentOpponents.Count; i++)
                {
                    if (CurrentOpponents[i] != null)
                    {
                        CurrentOpponents[i].Remove();
                    }
                }
            }
            
            if (callback != null)
            {
                callback();    
            }
        }
        else
        {
            // Each player removes itself at the end of its exit animation; the lists are left to the
            // next spawn, which may already have refilled them while the old players animate off.
            RemovePlayersFromPitch(() =>
            {              
                if (callback != null)
                {
                    callback();    
                }
            });
        }
    }

    /// <summary>
    /// Unlike RemovePlayers, this also empties both lists, so the side-dependent properties cannot
    /// be read again until the next spawn.
    /// </summary>
    public void Clear()
    {
        if (CurrentPlayers != null)
        {
            for (int i = 0; CurrentPlayers != null && i < CurrentPlayers.Count; i++)
            {
                if (CurrentPlayers[i] != null)
                {
                    CurrentPlayers[i].Remove();
                }
            }

            if (CurrentPlayers != null) {
                CurrentPlayers.Clear();
            }
        }

        if (CurrentOpponents != null)
        {
            for (int i = 0; CurrentOpponents != null && i < CurrentOpponents.Count; i++)
            {
                if (CurrentOpponents[i] != null)
                {
                    CurrentOpponents[i].Remove();
                }
            }

            if (CurrentOpponents != null) {
                CurrentOpponents.Clear();
            }
        }
    }

    /// <summary>
    /// Centres the layer horizontally at half the background width. The y and z values come from
    /// this component's own transform, not from the layer's.
    /// </summary>
    public void SetProperPosition()
    {
        LayerPlayers.transform.localPosition = new Vector3(GameManager.Instance.Background.GetWidth() * 0.5f, transform.localPosition.y, transform.localPosition.z);
    }

    //[smart_pitch] setting players positions
    public PitchPosition PitchPositionToPlayer(int pitchPosition)
    {
        // Positions 4 and 5 both give Offense, and any value outside 0 to 5 falls back to
        // Goalkeeping.
        switch (pitchPosition)
        {
            case 0:
                return PitchPosition.Goalkeeping;
            case 1:
                return PitchPosition.Defending;
            case 2:
                return PitchPosition.MidFieldDefending;
            case 3:
                return PitchPosition.MidFieldOffense;
            case 4:
                return PitchPosition.Offense;
            case 5:
                return PitchPosition.Offense;
            default:
                return PitchPosition.Goalkeeping;    
        }
    }

    /// <summary>
    /// Mirrors PitchPositionToPlayer, so each opponent role faces the opposite player role.
    /// Position 0 gives Offense against the player's Goalkeeping, and position 5 gives Goalkeeping
    /// against the player's Offense.
    /// </summary>
    public PitchPosition PitchPositionToOpponent(int pitchPosition)
    {
        switch (pitchPosition)
        {
            case 0:
                return PitchPosition.Offense;
            case 1:
                return PitchPosition.Offense;
            case 2:
                return PitchPosition.MidFieldOffense;
            case 3:
                return PitchPosition.MidFieldDefending;
            case 4:
                return PitchPosition.Defending;
            case 5:
                return PitchPosition.Goalkeeping;
            default:
                return PitchPosition.Goalkeeping;    
        }
    }

    /// <summary>
    /// The opponent is spawned without a callback, so only the player side's first enter animation
    /// signals completion. With useAnimation false, both sides skip their enter animation.
    /// </summary>
    public void SpawnStartPlayers(Action callback, bool useAnimation = true)
    {
        SpawnCurrentPlayers(callback, PitchPositionToPlayer(GameManager.Instance.CurrentPitchPosition), true, !useAnimation);
        SpawnCurrentOpponent(null, PitchPositionToOpponent(GameManager.Instance.CurrentPitchPosition), !useAnimation);
    }

    /// <summary>
    /// On the initial spawn the orb symbols change before spawning. Otherwise they change inside
    /// the first player's enter callback, after the caller's callback has run.
    /// </summary>
    public void SpawnCurrentPlayers(Action callback, PitchPosition type, bool isInitial = false, bool forceNoEnterAnimation = false)
    {
        if (isInitial)
        {
            OrbsManager.Instance.TransformOrbsSymbols();
            SpawnPlayers(false, callback, type, forceNoEnterAnimation);
        }
        else
        {
            SpawnPlayers(false, () =>
            {
                if (callback != null)
                {
                    callback();
                }
                OrbsManager.Instance.TransformOrbsSymbols();
            }, type, forceNoEnterAnimation);
        }      
    }

    public void SpawnCurrentOpponent(Action callback, PitchPosition type, bool forceNoEnterAnimation = false)
    {
        SpawnPlayers(true, callback, type, forceNoEnterAnimation);
    }

    /// <summary>
    /// Rebuilds one side in a fixed order: empty its list, clone one prefab per formation slot for
    /// this type, fill the HUD, turn the stored percent into current stamina, and then start the
    /// enter animations. The formation must have an entry for type, or the dictionary lookup
    /// throws.
    /// </summary>
    public void SpawnPlayers(bool isAI, Action callback, PitchPosition type, bool forceNoEnterAnimation = false)
    {
        if (isAI)
        {
            if (CurrentOpponents == null)
            {
                CurrentOpponents = new List<PlayerController>();
            }
            CurrentOpponents.Clear();
        }
        else
        {
            if (CurrentPlayers == null)
            {
                CurrentPlayers = new List<PlayerController>();
            }
            CurrentPlayers.Clear();
        }
        
        // Reads the slot count from the formation of the side being spawned. The loop below
        // creates exactly that many players, and each one gets its own slot index.
        int playersCount = isAI ? InGameOpponentFormation.Players[type].Count : InGamePlayerFormation.Players[type].Count;
        for (int i = 0; i < playersCount; i++)
        {
            PlayerController player = Instantiate(_playerPrefab) as PlayerController;
            player.SetPlayer(isAI, type, i, isAI ? InGameOpponentFormation.Players[type][i] : InGamePlayerFormation.Players[type][i], false);
            player.transform.parent = LayerPlayers.transform;
            player.SetPlayerOnInitialPosition();
            
            //if type == goalkeeper
            if (player.Type == PitchPosition.Goalkeeping)
            {
                // Goalkeepers get their own idle animation as the default, in place of the one
                // SetPlayer left.
                player.Skeleton.defaultIdleAniamtion = PlayerAnimations.goalkeeper_idle;
            }
            
            if (isAI)
            {
                CurrentOpponents.Add(player);
            }
            else
            {
                CurrentPlayers.Add(player);
            }
        }

        // UpdateHUD reads the power properties from the list that was just filled, so it has to
        // come after the spawn loop.
        UpdateHUD(isAI, true);

        if (isAI)
        {
            // For example, a max of 800 at a stored 0.75 gives 600. The int cast truncates, so
            // 0.999 of 800 gives 799.
            OpponentCurrentStamina  = (int) (OpponentMaxStamina * GetCurrentPlayerStaminaPercent(true));
            CurrentOpponentHUDController.StaminaBar.SetStamina(OpponentCurrentStamina, OpponentMaxStamina);
        }
        else
        {
            PlayerCurrentStamina = (int) (PlayerMaxStamina * GetCurrentPlayerStaminaPercent(false));
            CurrentPlayerHUDController.StaminaBar.SetStamina(PlayerCurrentStamina, PlayerMaxStamina);
        }
        
        for (int i = 0; i < (isAI ? CurrentOpponents.Count : CurrentPlayers.Count); i++)
        {
            PlayerController player = isAI ? CurrentOpponents[i] : CurrentPlayers[i];
            
            // Each player enters 0.5 s after the previous one, at 0 s, 0.5 s, 1.0 s and so on.
            // Only the first player receives the callback, so it fires when that player's entrance
            // finishes.
            player.PlayerEnterAnimation(i == 0 ? callback : null, forceNoEnterAnimation, i * 0.5f);
        }

        ShowHUD(isAI);
    }

    /// <summary>
    /// Creates one player at a formation slot without placing it at its initial position and
    /// without touching HUD or stamina. The list slot is overwritten when it exists. Otherwise the
    /// player is appended, so with Count 1 and index 3 it ends up at list position 1.
    /// </summary>
    public void SpawnSpecificPlayerForAnimationOnly(bool isAI, PitchPosition type, int index)
    {
        PlayerController player = Instantiate(_playerPrefab) as PlayerController;
        player.SetPlayer(isAI, type, index, isAI ? InGameOpponentFormation.Players[type][index] : InGamePlayerFormation.Players[type][index], false);
        player.transform.parent = LayerPlayers.transform;
        if (isAI)
        {
            if (CurrentOpponents.Count - 1 < index)
            {
                CurrentOpponents.Add(player);
            }
            else
            {
                CurrentOpponents[index] = player;
            }
        }
        else
        {
            if (CurrentPlayers.Count - 1 < index)
            {
                CurrentPlayers.Add(player);
            }
            else
            {
                CurrentPlayers[index] = player;
            }
        }
        
        player.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the main power label and orb sprite on every call. The updateStamina flag only
    /// controls whether the main skill-bar sprite is changed. Sprite names come from the
    /// lower-cased orb enum name, as in "&lt;colour&gt;_orb" and "skill_bar_&lt;colour&gt;".
    /// </summary>
    public void UpdateHUD(bool forAI, bool updateStamina = true)
    {
        PlayerHUDController playerHUD = forAI ? CurrentOpponentHUDController : CurrentPlayerHUDController;
        playerHUD.gameObject.SetActive(true);

        var power = (forAI ? OpponentPowerValue : PlayerPowerValue);
        var sPower = (forAI ? OpponentSecondaryPowerValue : PlayerSecondaryPowerValue);
        var thPower = (forAI ? OpponentThirdPowerValue : PlayerThirdPowerValue);

        playerHUD.PowerLabel.text = (forAI ? OpponentPowerValue : PlayerPowerValue).ToString();
        var strOrb = (forAI ? OpponentMajorStat.Orb : PlayerOrbColor).ToString().ToLower();
        playerHUD.PowerSprite.SetSprite(string.Format("{0}_orb", strOrb));

        if (updateStamina)
        {
            playerHUD.SkillBarSprite.SetSprite(string.Format("skill_bar_{0}", (forAI ? OpponentMajorStat.Orb : PlayerOrbColor).ToString().ToLower()));
        }
        
        // A secondary power of zero or less hides the secondary container completely, and any
        // positive value shows it with its own orb, bar and label.
        if (sPower <= 0)
        {
            playerHUD.SecondaryAttackContainer.SetActive(false);
        }
        else
        {
            playerHUD.SecondaryAttackContainer.SetActive(true);
            playerHUD.SecondaryPowerSprite.SetSprite(string.Format("{0}_orb", (forAI ? OpponentMinorStat.Orb : PlayerSecondaryOrbColor).ToString().ToLower()));
            playerHUD.SecondarySkillBarSprite.SetSprite(string.Format("skill_bar_{0}", (forAI ? OpponentMinorStat.Orb : PlayerSecondaryOrbColor).ToString().ToLower()));
            playerHUD.SecondaryPowerLabel.text = (forAI ? OpponentSecondaryPowerValue : PlayerSecondaryPowerValue).ToString();
        }

        // The third container is also hidden when that side has exactly one player, even if its
        // third stat is positive.
        if (thPower <= 0 || (!forAI && CurrentPlayers.Count == 1) || (forAI && CurrentOpponents.Count == 1))
        {
            playerHUD.ThirdAttackContainer.SetActive(false);
        }
        else
        {
            playerHUD.ThirdAttackContainer.SetActive(true);
            playerHUD.ThirdPowerSprite.SetSprite(string.Format("{0}_orb", (forAI ? OpponentThirdStat.Orb : PlayerThirdOrbColor).ToString().ToLower()));
            playerHUD.ThirdSkillBarSprite.SetSprite(string.Format("skill_bar_{0}", (forAI ? OpponentThirdStat.Orb : PlayerThirdOrbColor).ToString().ToLower()));
            playerHUD.ThirdPowerLabel.text = (forAI ? OpponentThirdPowerValue : PlayerThirdPowerValue).ToString();
        }
        
        // Only the human side gets the passive-skill popup, built from the first player's entity.
        if (!forAI)
        {
            playerHUD.SetupPassiveSkillDetailsPopup(CurrentPlayers[0].Entity);
        }
    }

    /// <summary>
    /// Rolls the opponent's power and whether it is a heal, writing both into GameManager. An
    /// active The Defender skill then scales the power down once and is switched off. With a reduce
    /// of 0.3, a power of 200 becomes 140.
    /// </summary>
    public void SetRandomOpponentPower(bool forceDamage = false)
    {
        GameManager.Instance.CurrentOpponentPower = randomizeOpponentPower(out GameManager.Instance.IsCurrentStaminaRegeneration, forceDamage);
        
        if (PlayerSkillManager.Instance != null && PlayerSkillManager.Instance.IsTheDefender)
        {
            Debug.Log("The Defender decreases opponent attack!");
            GameManager.Instance.CurrentOpponentPower = (int) (GameManager.Instance.CurrentOpponentPower * (1f - PlayerSkillManager.Instance.GetPlayerSkill(PlayerSkillType.TheDefender).OpponentAttackReduce));
            PlayerSkillManager.Instance.IsTheDefender = false;
        }
        
        if (GameGlobals.IsDebugBuild)
        {
            Debug.Log("power = " + GameManager.Instance.CurrentOpponentPower + " isHeal = " + GameManager.Instance.IsCurrentStaminaRegeneration);
        }
    }

    /// <summary>
    /// Picks an action by one uniform roll, then multiplies the result by a weighted pick from the
    /// map's move pattern. The map can force damage, which removes the heal branch.
    /// </summary>
    private int randomizeOpponentPower(out bool isRegen, bool forceDamage = false)
    {
        if (GameGlobals.IsAIForcedToAttack(SharedManager.Instance.CurrentMapData.ID))
        {
            forceDamage = true;
        }
        
        float rand = UnityEngine.Random.Range(0f, 1f);

        int generatedPower = 0;
        bool isHeal = false;

        // While the player has the ball, the projected stamina after the player's hit is judged.
        // Otherwise the stamina the opponent has right now is used.
        float currentStamina = OpponentStaminaAfterHit;
        if (!GameManager.Instance.IsPlayerInPossessionOfBall)
        {
            currentStamina = OpponentCurrentStamina;
        }

        // At 40% of max or above, or when damage is forced, the opponent never heals. With 300 of
        // 1000 stamina the ratio is 0.3, so the heal branches below become possible.
        if (currentStamina / (float) OpponentMaxStamina >= 0.4f || forceDamage)
        {
            // With no secondary or third power, the split is 60% major stat and 40% non-skill
            // damage. Otherwise it is major up to 0.45, minor up to about 0.8, and non-skill
            // damage for the rest, which is roughly 45/35/20.
            if (OpponentSecondaryPowerValue == 0 && OpponentThirdPowerValue == 0)
            {
                if (rand <= 0.6f)
                {
                    generatedPower = OpponentMajorStat.Value;
                }
                else
                {
                    generatedPower = GameGlobals.CalculateNonSkillDamage(1, CurrentOpponents[0].Entity);
                }
            }
            else
            {
                if (rand <= 0.45f)
                {
                    generatedPower = OpponentMajorStat.Value;
                }
                else if (rand <= 0.79999995f)
                {
                    generatedPower = OpponentMinorStat.Value;
                }
                else
                {
                    generatedPower = GameGlobals.CalculateNonSkillDamage(1, CurrentOpponents[0].Entity);
                }
            }
        }
        else
        {
            // At low stamina with only a major stat, the split is 48% major, 15% heal and 37%
            // non-skill damage. With extra stats it is 32% major, 23% minor, about 15% heal and
            // 30% non-skill damage.
            if (OpponentSecondaryPowerValue == 0 && OpponentThirdPowerValue == 0)
            {
                if (rand <= 0.48f)
                {
                    generatedPower = OpponentMajorStat.Value;
                }
                else if (rand <= 0.63f)
                {
                    isHeal = true;
                    // A heal restores 9% of max, truncated, so a max of 1000 gives 90 before the
                    // multipliers below.
                    generatedPower = (int) (0.09f * OpponentMaxStamina);
                }
                else
                {
                    generatedPower = GameGlobals.CalculateNonSkillDamage(1, CurrentOpponents[0].Entity);
                }
            }
            else
            {
                if (rand <= 0.32f)
                {
                    generatedPower = OpponentMajorStat.Value;
                }
                else if (rand <= 0.55f)
                {
                    generatedPower = OpponentMinorStat.Value;
                }
                else if (rand <= 0.70000005f)
                {
                    isHeal = true;
                    generatedPower = (int) (0.09f * OpponentMaxStamina);
                }
                else
                {
                    generatedPower = GameGlobals.CalculateNonSkillDamage(1, CurrentOpponents[0].Entity);
                }
            }
        }

        List<IntAndFloat> ppMovesPattern = Constants.GetOpponentOrbGenerationMatrix(SharedManager.Instance.CurrentMapData.PPMovesPattern_AIRival);

        // Cumulative weighted pick. With weights 0.5, 0.3 and 0.2 and d = 0.7, the first check
        // fails (0.7 > 0.5), current becomes 0.5, and the second check passes (0.7 ≤ 0.8), so
        // index 1 is chosen. If the weights sum to less than d, the index stays 0. An empty
        // pattern list throws at the multiply.
        float current = 0;
        float d = UnityEngine.Random.Range(0f, 1f);

        int movesPatternRand = 0;
        for (int i = 0; i < ppMovesPattern.Count; i++)
        {
            if (d <= ppMovesPattern[i].FloatValue + current)
            {
                movesPatternRand = i;
                break;
            }

            current += ppMovesPattern[i].FloatValue;
        }

        // The integer from the pattern scales the power, so a 0 turns the action into no effect
        // and a 2 doubles it.
        generatedPower *= ppMovesPattern[movesPatternRand].IntValue;

        // Heals are halved after the pattern multiplier. For example, 90 × 2 = 180 becomes 90.
        if (isHeal)
        {
            if (generatedPower > 0)
            {
                generatedPower = (int) (generatedPower * 0.5f);
            }
        }
        
        isRegen = isHeal;
        return generatedPower;
    }

    /// <summary>
    /// Recomputes the player's power preview from the currently selected orbs and colour, without
    /// storing it in GameManager.
    /// </summary>
    public void UpdatePlayerCalculatedPower()
    {
        CurrentPlayerHUDController.SetCalculatedPower(OrbsManager.Instance.CalculatePower(OrbsManager.Instance.SelectedOrbs), OrbsManager.Instance.SelectedColor, true, true);
    }

    /// <summary>
    /// Makes the HUD active and then plays its fade, so the fade runs on a visible object.
    /// </summary>
    private void ShowHUD(bool forAI)
    {
        PlayerHUDController playerHUD = forAI ? CurrentOpponentHUDController : CurrentPlayerHUDController;
        playerHUD.gameObject.SetActive(true);
            
        playerHUD.GetComponent<FadeInOut>().Play();
    }

    private void HideHUDs()
    {
    }

    /// <summary>
    /// Starts the exit animations. Only the first player slot carries the callback, and opponents
    /// never carry one. When the player list is null or empty, no animation can report, so the
    /// callback runs immediately.
    /// </summary>
    public void RemovePlayersFromPitch(Action callback)
    {
        HideHUDs();
        
        if (CurrentPlayers != null)
        {
            for (int i = 0; i < CurrentPlayers.Count; i++)
            {
                if (CurrentPlayers[i] != null)
                {
                    CurrentPlayers[i].PlayerExitAnimation(i == 0 ? callback : null, false, true);
                }
            }
        }
        
        if (CurrentOpponents != null)
        {
            for (int i = 0; i < CurrentOpponents.Count; i++)
            {
                if (CurrentOpponents[i] != null)
                {
                    CurrentOpponents[i].PlayerExitAnimation(null, false, true);
                }
            }
        }
        
        if (CurrentPlayers == null || CurrentPlayers.Count == 0)
        {
            if (callback != null)
            {
                callback();    
            }
        }
    }
    
    /// <summary>
    /// Applies damage to one side. The HUD damage popup, the gray bar preview and the duel
    /// statistics all use the raw value, while stamina is clamped at 0. Reaching 0 counts one duel
    /// won for the other side.
    /// </summary>
    public void DecreaseStamina(int value, bool fromPlayer = false, Action callback = null)
    {
        if (fromPlayer)
        {
            // Previews the remaining fraction before the subtraction below. Stamina 500, damage
            // 200 and max 1000 give 0.3. This value is not clamped, so overkill gives a negative
            // fraction.
            float staminaPercent = ((float) GameManager.Instance.PlayersController.PlayerCurrentStamina - value) / GameManager.Instance.PlayersController.PlayerMaxStamina;
            
            CurrentPlayerHUDController.SetGrayStaminaPercent(staminaPercent); 
            
            // The closure reads PlayerCurrentStamina when it runs, not when it is created, so it
            // sees the value after the subtraction below and stores that fraction as this
            // position's percent.
            CurrentPlayerHUDController.DamageControllerObject.Show(value, () =>
            {
                CurrentPlayerHUDController.StaminaBar.SetStaminaWithAnimation(PlayerCurrentStamina, PlayerMaxStamina, 0.25f, callback);
                
                SetCurrentPlayerStaminaPercent(false, PlayerCurrentStamina / (float) PlayerMaxStamina);
            });   
            
            PlayerCurrentStamina -= value;     
            if (PlayerCurrentStamina <= 0)
            {
                PlayerCurrentStamina = 0;     
                
                SharedManager.Instance.DuelsWonByOpponent++;
            }
            
            BlinkRed(true);
            
            SharedManager.Instance.DamageDealtByOpponent += value;
        }
        else
        {
            CurrentOpponentHUDController.DamageControllerObject.Show(value, () =>
            {
                CurrentOpponentHUDController.StaminaBar.SetStaminaWithAnimation(OpponentCurrentStamina, OpponentMaxStamina, 0.25f, callback);
                
                SetCurrentPlayerStaminaPercent(true, OpponentCurrentStamina / (float) OpponentMaxStamina);
                
            });   
            
            OpponentCurrentStamina -= value;     
            if (OpponentCurrentStamina <= 0)
            {
                OpponentCurrentStamina = 0;     
                
                SharedManager.Instance.DuelsWonByMe++;
            }
            
            BlinkRed(false);
            
            // A single hit of 900 or more from the player unlocks SuperStrike, based on the raw
            // value before any clamping.
            if (value >= 900)
            {
                AchievementsManager.Instance.UnlockAchievement(AchievementType.SuperStrike);
            }
            
            SharedManager.Instance.DamageDealtByMe += value;
        }   
    }

    /// <summary>
    /// Each hit player gets a punch-scale and a tint flash. The skeleton is copied into a
    /// per-iteration local so that each closure changes its own player. The tint alternates red and
    /// white every 0.1 s for 5 repeats and ends on white.
    /// </summary>
    public void BlinkRed(bool forPlayers)
    {
        if (forPlayers)
        {
            for (int i = 0; i < CurrentPlayers.Count; i++)
            {
                iTween.PunchScale(CurrentPlayers[i].gameObject, iTween.Hash("isLocal", true, "amount", Vector3.one * 0.2f, "time", 0.75f));
                PlayerSkeletonController skeleton = CurrentPlayers[i].Skeleton;
                Utils.RepeateQueuedActions(this, () =>
                {
                   skeleton.SetTintColor(new Color(1, 0.4f, 0.4f));
                }, () =>
                {
                    skeleton.SetTintColor(Color.white);
                }, 0.1f, 5, () =>
                {
                    skeleton.SetTintColor(Color.white);
                });
            }   
        }
        else
        {
            for (int i = 0; i < CurrentOpponents.Count; i++)
            {
                if (CurrentOpponents[i] != null)
                {
                    iTween.PunchScale(CurrentOpponents[i].gameObject, iTween.Hash("isLocal", true, "amount", Vector3.one * 0.2f, "time", 0.75f));
                    PlayerSkeletonController skeleton = CurrentOpponents[i].Skeleton;
                    Utils.RepeateQueuedActions(this, () =>
                    {
                        skeleton.SetTintColor(new Color(1, 0.4f, 0.4f));
                    }, () =>
                    {
                        skeleton.SetTintColor(Color.white);
                    }, 0.1f, 5, () =>
                    {
                        skeleton.SetTintColor(Color.white);
                    });
                }   
            }   
        }
    }

    /// <summary>
    /// Adds stamina capped at max. Unlike DecreaseStamina, the stored percent is written
    /// immediately rather than in the popup callback, and it uses the capped value.
    /// </summary>
    public void IncreaseStamina(int value, bool forPlayer = true, Action callback = null)
    {
        _isForPlayer = forPlayer;
        if (forPlayer)
        {
            PlayerCurrentStamina += value;

            if (PlayerCurrentStamina > PlayerMaxStamina)
            {
                PlayerCurrentStamina = PlayerMaxStamina;
            }

            CurrentPlayerHUDController.DamageControllerObject.ShowHeal(value, () =>
            {
                CurrentPlayerHUDController.StaminaBar.SetStaminaWithAnimationHeal(PlayerCurrentStamina, PlayerMaxStamina, 0.25f, callback);
            });

            SetCurrentPlayerStaminaPercent(false, PlayerCurrentStamina / (float)PlayerMaxStamina);
        }
        else
        {
            OpponentCurrentStamina += value;

            if (OpponentCurrentStamina > OpponentMaxStamina)
            {
                OpponentCurrentStamina = OpponentMaxStamina;
            }

            CurrentOpponentHUDController.DamageControllerObject.ShowHeal(value, () =>
            {
                CurrentOpponentHUDController.StaminaBar.SetStaminaWithAnimationHeal(OpponentCurrentStamina, OpponentMaxStamina, 0.25f, callback);
            });

            SetCurrentPlayerStaminaPercent(true, OpponentCurrentStamina / (float)OpponentMaxStamina);
        }
    }

    /// <summary>
    /// Recovers 10% at every position for both sides, capped at 1, and then raises the current
    /// position to at least 50% for each side. For example, 0.35 becomes 0.45 and is then raised to
    /// 0.5. Both arrays need six slots.
    /// </summary>
    public void UpdateStaminaOnDuelFinish()
    {
        for (int i = 0; i < 6; i++)
        {
            PlayersStaminaPercent[i] = PlayersStaminaPercent[i] + 0.1f > 1f ? 1f : PlayersStaminaPercent[i] + 0.1f;
            OpponentsStaminaPercent[i] = OpponentsStaminaPercent[i] + 0.1f > 1f ? 1f : OpponentsStaminaPercent[i] + 0.1f;
        }

        if (GetCurrentPlayerStaminaPercent(true) < 0.5f)
        {
            SetCurrentPlayerStaminaPercent(true, 0.5f);
        }

        if (GetCurrentPlayerStaminaPercent(false) < 0.5f)
        {
            SetCurrentPlayerStaminaPercent(false, 0.5f);
        }
    }
    
    private void ConsoleLogCurrentStaminaPercentes()
    {
        Debug.LogError(String.Format("players = |{0}|{1}|{2}|{3}|{4}|{5}|", PlayersStaminaPercent[0], PlayersStaminaPercent[1], PlayersStaminaPercent[2], PlayersStaminaPercent[3], PlayersStaminaPercent[4], PlayersStaminaPercent[5]));
        Debug.LogError(String.Format("opponents = |{0}|{1}|{2}|{3}|{4}|{5}|", OpponentsStaminaPercent[0], OpponentsStaminaPercent[1], OpponentsStaminaPercent[2], OpponentsStaminaPercent[3], OpponentsStaminaPercent[4], OpponentsStaminaPercent[5]));
    }

    /// <summary>
    /// When at most one opponent is left, or the first two are both injured, orbs are disabled and
    /// the pitch red-card animation starts after 2 s. Otherwise a zero heal on the opponent
    /// re-clamps its stamina and refreshes its bar, and the opponent HUD is rebuilt.
    /// </summary>
    public void UseRedCard(bool isFromOpponent = false)
    {
        if ((CurrentOpponents.Count > 1 && CurrentOpponents[0].IsInjured && CurrentOpponents[1].IsInjured) || CurrentOpponents.Count <= 1)
        {
            OrbsManager.Instance.TurnOffAvailability(true, true);
            
            Utils.WaitForSecondsUtils(this, 2f, () =>
            {
                GameManager.Instance.PitchAnimationController.UseRedCard();
            });
        }
        else
        {
            GameManager.Instance.PlayersController.IncreaseStamina(0, false);
            
            UpdateHUD(true, true);
        }
    }
    
    /// <summary>
    /// The side with the ball has its first player do a small kick-up while every player on the
    /// other side hesitates.
    /// </summary>
    public void StartManipulation()
    {
        if (GameManager.Instance.IsPlayerInPossessionOfBall)
        {
            GameManager.Instance.PlayersController.CurrentPlayers[0].PlayKickUpSmall();

            for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
            {
                if (GameManager.Instance.PlayersController.CurrentOpponents[i] != null)
                {
                    GameManager.Instance.PlayersController.CurrentOpponents[i].PlayHesitate();
                }
            }
        }
        else
        {
            GameManager.Instance.PlayersController.CurrentOpponents[0].PlayKickUpSmall();

            for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
            {
                GameManager.Instance.PlayersController.CurrentPlayers[i].PlayHesitate();
            }
        }
    }

    public void EndManipulationWithoutCombo()
    {
        for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
        {
            if (GameManager.Instance.PlayersController.CurrentPlayers[i] != null)
            {
                GameManager.Instance.PlayersController.CurrentPlayers[i].PlayIddle();
            }
        }

        for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
        {
            if (GameManager.Instance.PlayersController.CurrentOpponents[i] != null)
            {
                GameManager.Instance.PlayersController.CurrentOpponents[i].PlayIddle();
            }
        }

        GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball, true);
    }

    /// <summary>
    /// Spare and Lose results only reset the ball. Otherwise the side whose power won laughs, and
    /// the loser either fails the kick-up (when the ball carrier lost) or goes dizzy. The ball is
    /// reset to idle in the dizzy branches.
    /// </summary>
    public void EndManipulationWithCombo()
    {
        if (GameManager.Instance.CurrentDuelResult != DuelResult.Spare && GameManager.Instance.CurrentDuelResult != DuelResult.Lose)
        {
            if (GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                if (!GameManager.Instance.IsPlayerPowerHigher)
                {
                    GameManager.Instance.PlayersController.CurrentPlayers[0].PlayKickUpSmallFail();

                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentOpponents[i].PlayLaugh();
                    }
                }
                else
                {
                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentPlayers[i].PlayLaugh();
                    }

                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentOpponents[i].PlayDizzy();
                    }

                    GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball, true);
                }
            }
            else
            {
                if (GameManager.Instance.IsPlayerPowerHigher)
                {
                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentPlayers[i].PlayLaugh();
                    }

                    GameManager.Instance.PlayersController.CurrentOpponents[0].PlayKickUpSmallFail();
                }
                else
                {
                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentPlayers[i].PlayDizzy();
                    }

                    for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
                    {
                        GameManager.Instance.PlayersController.CurrentOpponents[i].PlayLaugh();
                    }

                    GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball, true);
                }
            }
        }
        else
        {
            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball, true);
        }
    }

    /// <summary>
    /// Every player on the human side gets the tutorial glow, and opponents are never included.
    /// </summary>
    public void ShowTutorialGlowOnPlayer()
    {
        for (int i = 0; i < CurrentPlayers.Count; i++)
        {
            CurrentPlayers[i].ShowTutorialGlow();
        }
    }

    public void HideTutorialGlow()
    {
        for (int i = 0; i < CurrentPlayers.Count; i++)
        {
            CurrentPlayers[i].HideTutroialGlow();
        }
    }
}
