/*
 * Tracks the player's stock of five power-ups, saves each count and runs what happens when one is
 * pressed during a match. PowerupsManager is a scene singleton whose Initialize loads every
 * PowerUp from SaveLoadManager; it must run before GetPowerUp or UsePowerup, since the array holds
 * nulls until then. UsePowerup checks tutorial, level, stock and readiness, calls PowerUp.Use,
 * then plays the animation and applies the effect for that type in its callback. PowerUp.Use and
 * Buy log counts into PowerupsActions at index CurrentTurn - 1, and OnIsControllAvailableChange
 * re-evaluates HUD buttons whenever OrbsManager reports a controls change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One power-up's saved quantity plus its per-match counters; SetAllPowerupsAsAvailable resets the
/// counters, while quantity is saved on every change.
/// </summary>
public class PowerUp
{
    public PowerUpType type;
    public int quantity;
    public bool onePerMatch;
    public int price;
    public string description;
    public string name;
    public int unlockLevel;

    /// <summary>
    /// Use clears this only when onePerMatch is set, and Initialize creates every instance with
    /// onePerMatch false.
    /// </summary>
    public bool isAvailableInCurrentMatch = true;
    public int usesCurrentMatch;
    public int buysCurrentMatch;
    /// <summary>
    /// Snapshot of quantity taken when SetAllPowerupsAsAvailable resets the match counters.
    /// </summary>
    public int amountAtStartOfCurrentMatch;
    public int boughtDuringCurrentMatch;

    public PowerUp(PowerUpType _type, int _quantity, int _unlockLevel, bool _onePerMatch)
    {
        type = _type;
        quantity = _quantity;
        onePerMatch = _onePerMatch;
        unlockLevel = _unlockLevel;

        usesCurrentMatch = 0;
        buysCurrentMatch = 0;
    }

    /// <summary>
    /// Consumes one unit, doing nothing when stock is zero or below or when CurrentTurn is 0 or
    /// below, so nothing is spent before the first turn.
    /// </summary>
    public void Use()
    {
        if (quantity <= 0 || GameManager.Instance.CurrentTurn <= 0)
        {
            return;
        }

        AchievementsManager.Instance.HandleAchievementsAfterPowerUpUse(type);

        quantity--;
        if (onePerMatch)
        {
            isAvailableInCurrentMatch = false;
        }

        // Saves the decremented count before the tutorial and turn bookkeeping run.
        Save();

        // Each type has its own tutorial use step, from Shuffle as UseBoost1 to RedCard as
        // UseBoost5.
        if (type == PowerUpType.Shuffle)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseBoost1);
        }
        else if (type == PowerUpType.ExtraTime)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseBoost2);
        }
        else if (type == PowerUpType.MagicSkill)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseBoost3);
        }
        else if (type == PowerUpType.Whistle)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseBoost4);
        }
        else if (type == PowerUpType.RedCard)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseBoost5);
        }

        if (GameManager.Instance != null)
        {
            // Turns are 1-based and the list is 0-based, so turn 3 writes entry 2; PowerupsActions
            // must already hold an entry for the current turn, and uses are counted per type by
            // the enum's integer value.
            PowerupsManager.Instance.PowerupsActions[GameManager.Instance.CurrentTurn - 1].SpecificPowerupUses[(int)type]++;
            PowerupsManager.Instance.PowerupsActions[GameManager.Instance.CurrentTurn - 1].PowerupsUsed = true;
            usesCurrentMatch++;
        }
    }

    /// <summary>
    /// Writes quantity under powerUpQuantity_ plus the type's integer, e.g. powerUpQuantity_2, the
    /// same key Initialize reads back.
    /// </summary>
    void Save()
    {
        // save current value to save and load manager
        string key = "powerUpQuantity_" + ((int) type).ToString();
        SaveLoadManager.Instance.SetInt(key, quantity);
    }

    /// <summary>
    /// Adds purchased stock (one by default), saves it and refreshes the HUD buttons; unlike Add it
    /// also fires the tutorial buy steps for Shuffle and MagicSkill and records the purchase
    /// against the current turn.
    /// </summary>
    public void Buy(int _quantity = 1)
    {
        quantity += _quantity;
        Save();

        PowerupsManager.Instance.RefreshPowerupButtons();
        if (type == PowerUpType.Shuffle)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.BuyBoost1);
        }
        else if (type == PowerUpType.MagicSkill)
        {
            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.BuyBoost2);
        }

        if (GameManager.Instance != null)
        {
            PowerupsManager.Instance.PowerupsActions[GameManager.Instance.CurrentTurn - 1].SpecificPowerupBuys[(int)type]++;
            // Adds the configured SettingsData price for this type to the turn's
            // SpecificPowerupHCSpent tally.
            PowerupsManager.Instance.PowerupsActions[GameManager.Instance.CurrentTurn - 1].SpecificPowerupHCSpent[(int)type] += SettingsData.PowerupsPrice[type];
            // A purchase sets PowerupsUsed too, the same flag Use sets.
            PowerupsManager.Instance.PowerupsActions[GameManager.Instance.CurrentTurn - 1].PowerupsUsed = true;
            buysCurrentMatch++;
        }

        if (PopupsManager.Instance != null)
        {
            PopupsManager.Instance.RefreshExpandTimeButton();
        }
    }

    /// <summary>
    /// Raises stock and saves it without the HUD refresh, tutorial steps or turn logging that Buy
    /// performs.
    /// </summary>
    public void Add(int _quantity = 1)
    {
        quantity += _quantity;
        Save();
    }
}

/// <summary>
/// Per-turn record of power-up activity; each of the three arrays holds one slot per power-up type,
/// indexed by the enum's integer value 0 to 4.
/// </summary>
public class PowerupsActionDuringTurn
{
    public bool PowerupsUsed = false;

    public int[] SpecificPowerupUses = new int[5];
    public int[] SpecificPowerupBuys = new int[5];
    public int[] SpecificPowerupHCSpent = new int[5];

    public int Turn = 0;
    public int Movesleft = 0;
    public string Position = string.Empty;
    public string Matchscore = string.Empty;
}

public class PowerupsManager : MonoBehaviour
{
    private static PowerupsManager _instance = null;
    public static PowerupsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public List<PowerupsActionDuringTurn> PowerupsActions;

    /// <summary>
    /// Six slots but only five are filled in Initialize; the sixth stays null, and
    /// SetAllPowerupsAsAvailable skips it.
    /// </summary>
    private PowerUp[] powerUpsArray = new PowerUp[6];

    private int extraTimeMoves = 3;
    public int ExtraTimeMoves
    {
        get
        {
            return extraTimeMoves;
        }

        private set
        {
            extraTimeMoves = value;
        }
    }

    /// <summary>
    /// Stores the new move count, rebuilds the ExtraTime description so it shows that number, and
    /// updates the shop text if a shop exists.
    /// </summary>
    public void UpdateExtraTimeMoves(int extraTimeMoves)
    {
        this.ExtraTimeMoves = extraTimeMoves;
        SetPowerUpDetails(PowerUpType.ExtraTime);
        if (ShopPowerupsManager.Instance != null)
        {
            ShopPowerupsManager.Instance.UpdateDescription(PowerUpType.ExtraTime);
        }
    }

    public float DecreaseOpponentStaminaValue = 1.0f;

    public float FansSupportMultiplier = 1f;

    private void Awake()
    {
        // The first instance to wake keeps the singleton; a later one returns here and leaves
        // Instance pointing at the first.
        if (_instance != null)
        {
            // already exist, not allowed to create second one!
            return;
        }

        _instance = this;
    }

    private void Start()
    {
        // Re-checks button states whenever OrbsManager reports a change in control availability.
        OrbsManager.OnChangeIsControlsAvailableEvent += OnIsControllAvailableChange;
    }

    // Use for initialization.
    public void Initialize()
    {
        // Rebuilt on every call, so earlier PowerUp objects and their per-match counters are
        // discarded.
        powerUpsArray = new PowerUp[6];

        // READ values from save file
        for (int i = 0; i < 5; i++)
        {
            // Treats loop indexes 0 to 4 as the PowerUpType values; each reads its saved count, 0
            // when none is stored, and takes its unlock level and price from SettingsData.
            PowerUpType type = (PowerUpType) i;

            string key = "powerUpQuantity_" + i.ToString();
            int value = SaveLoadManager.Instance.GetInt(key, 0);
            int unlockLvl = SettingsData.PowerupsUnlockLevel[type];
            int cost = SettingsData.PowerupsPrice[type];
            PowerUp p = new PowerUp(type, value, unlockLvl, false);
            p.price = cost;
            powerUpsArray[i] = p;
            SetPowerUpDetails(p.type);
        }

        // Clears the turn log; entries must be added before Use or Buy index into it.
        PowerupsActions = new List<PowerupsActionDuringTurn>();
    }

    /// <summary>
    /// Sets a power-up's localized description and name; a type outside the five cases keeps an
    /// empty description.
    /// </summary>
    void SetPowerUpDetails(PowerUpType type)
    {
        string description = string.Empty;
        string name = string.Empty;

        switch (type)
        {
            case PowerUpType.RedCard:
                description = Localization.instance.Get("ID_POWERUP_DESCRIPTION_INJURY");
                break;

            case PowerUpType.ExtraTime:
                description = Localization.instance.Get("ID_POWERUP_DESCRIPTION_EXTRA");
                // Replaces every 3 character in the localized text with the move count: with
                // ExtraTimeMoves at 5 a 3 in the text shows as 5, and at the default of 3 nothing
                // changes.
                description = description.Replace("3", Instance.ExtraTimeMoves.ToString());
                break;

            case PowerUpType.Whistle:
                description = Localization.instance.Get("ID_POWERUP_DESCRIPTION_FREEKICK");
                break;

            case PowerUpType.Shuffle:
                description = Localization.instance.Get("ID_POWERUP_DESCRIPTION_SHUFFLE");
                break;

            case PowerUpType.MagicSkill:
                description = Localization.instance.Get("ID_POWERUP_DESCRIPTION_MAGIC");
                break;
        }

        name = GameGlobals.PowerupName(type);

        GetPowerUp(type).description = description;
        GetPowerUp(type).name = name;
    }

    /// <summary>
    /// Indexes the array by the enum's integer; index 5 returns null, and values beyond the array
    /// throw IndexOutOfRangeException.
    /// </summary>
    public PowerUp GetPowerUp(PowerUpType type)
    {
        return powerUpsArray[(int) type];
    }

    private void UsePowerUp(PowerUpType type)
    {
        PowerUp p = GetPowerUp(type);
        p.Use();
    }

    /// <summary>
    /// Resets per-match state for each loaded power-up and records its current quantity as the
    /// starting amount.
    /// </summary>
    public void SetAllPowerupsAsAvailable()
    {
        for (int i = 0; i < powerUpsArray.Length; i++)
        {
            if (powerUpsArray[i] == null)
            {
                continue;
            }

            powerUpsArray[i].isAvailableInCurrentMatch = true;
            powerUpsArray[i].usesCurrentMatch = 0;
            powerUpsArray[i].buysCurrentMatch = 0;
            powerUpsArray[i].amountAtStartOfCurrentMatch = powerUpsArray[i].quantity;
            powerUpsArray[i].boughtDuringCurrentMatch = 0;
        }
    }

    public void RefreshPowerupButtons()
    {
        if (PowerupHUDController.Instance != null)
        {
            PowerupHUDController.Instance.UpdatePowerups();
        }
    }

    /// <summary>
    /// The order of checks decides the feedback: locked with no stock shows the locked popup, no
    /// stock opens the shop, and later checks return silently. A level-locked power-up that still
    /// has stock passes the level check and can be used.
    /// </summary>
    public void UsePowerup(PowerUpType powerupType)
    {
        if (OrbsManager.Instance.IsControlsAvailable == false)
        {
            return;
        }

        if (TutorialManager.Instance.BlockExtraTimePowerupButton && powerupType == PowerUpType.ExtraTime)
        {
            // Only plays an error sound; execution continues to the tutorial lock check below.
            AudioManager.Instance.PlaySFX(SoundEffects.ErrorGeneric);
        }

        if (TutorialManager.Instance.BoostIsLockedInTutorial(powerupType))
        {
            return;
        }

        if (GetPowerUp(powerupType).unlockLevel > XpLevelManager.Instance.Level)
        {
            if (GetPowerUp(powerupType).quantity <= 0)
            {
                PopupsManager.Instance.ShowPowerUpLockedPopup(Instance.GetPowerUp(powerupType).unlockLevel);
                return;
            }
        }

        if (GetPowerUp(powerupType).quantity <= 0)
        {
            // Registers the shop's hide action with the HUD before showing the shop, and
            // deactivates the weather object if one exists.
            HUDManager.Instance.RegisterPopup(ShopManager.Instance.HideShopPopup);
            ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.PowerupsShop, null, null);
            HUDManager.Instance.ShowHUDTopContainer(true);
            if (WeatherManager.Instance != null)
            {
                WeatherManager.Instance.gameObject.SetActive(false);
            }
            return;
        }

        if (GetPowerUp(powerupType).isAvailableInCurrentMatch == false)
        {
            return;
        }

        //Not coloured as white and green which means they're still counting down and not ready to use.
        if (PowerupHUDController.Instance.powerUpButtons[(int)powerupType].powerupReadyToUse == false)
        {
            return;
        }

        if (powerupType == PowerUpType.Whistle)
        {
            GameManager.Instance.PitchAnimationController.IsFreeKickAvailable = true;
        }

        // Controls and the HUD stay disabled through the animation and are re-enabled only in its
        // completion callback.
        OrbsManager.Instance.IsControlsAvailable = false;

        GameManager.Instance.PowerupHUD.Disable();

        // Stock is consumed here, before the animation plays.
        GetPowerUp(powerupType).Use();

        GameManager.Instance.PowerupsAnimationController.DoPowerupAnimation(powerupType, () =>
        {
            OrbsManager.Instance.IsControlsAvailable = true;

            GameManager.Instance.PowerupHUD.Enable();

            switch (powerupType)
            {
                case PowerUpType.ExtraTime:
                    // Re-evaluates button states before the match timer applies the extra time.
                    OnIsControllAvailableChange();
                    GameManager.Instance.MatchTimer.UseExtraTimePowerup();
                    break;

                case PowerUpType.Whistle:
                    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.Boost4_AnimationFinished);
                    // Shared ending for both branches: keeps IsFreeKickAvailable on and refreshes
                    // the buttons, which leaves Whistle disabled while that flag is set.
                    Action freekickAction = () =>
                    {
                        GameManager.Instance.PitchAnimationController.IsFreeKickAvailable = true;
                        OnIsControllAvailableChange();
                    };

                    GameManager.Instance.PitchAnimationController.IsFreeKickAvailable = true;
                    OnIsControllAvailableChange();

                    // Without possession the duel is recorded as a win and the ball moves first;
                    // orb controls stay off until the move's callback turns them back on and runs
                    // the shared ending.
                    if (!GameManager.Instance.IsPlayerInPossessionOfBall)
                    {
                        OrbsManager.Instance.TurnOffAvailability(true, true);
                        GameManager.Instance.CurrentDuelResult = DuelResult.Win;

                        // Saves and restores the ball's world position around setProperDirection
                        // so the move starts from the ball's current spot.
                        Vector3 currentBallPosition = GameManager.Instance.BallController.Ball.transform.position;
                        GameManager.Instance.BallController.setProperDirection();
                        GameManager.Instance.BallController.Ball.transform.position = currentBallPosition;
                        GameManager.Instance.BallController.MoveBallToPosition(new Vector3(GameManager.Instance.BallController.newBallPosition(),
                            GameManager.Instance.BallController.Ball.transform.localPosition.y,
                            GameManager.Instance.BallController.Ball.transform.localPosition.z),
                            () =>
                            {
                                OrbsManager.Instance.TurnOnAvailability(false);

                                freekickAction();
                            });
                    }
                    else
                    {
                        freekickAction();
                    }

                    break;

                case PowerUpType.Shuffle:
                    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.Boost1_AnimationFinished);
                    break;

                case PowerUpType.RedCard:
                    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.Boost5_AnimationFinished);
                    GameManager.Instance.PlayersController.UseRedCard(false);
                    break;

                case PowerUpType.MagicSkill:
                    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.Boost3_AnimationFinished);
                    OnIsControllAvailableChange();
                    break;
            }

            // Runs after every type's branch; for Whistle without possession it runs before the
            // ball move finishes.
            RefreshPowerupButtons();

        });
    }

    /// <summary>
    /// ExtraTime is enabled unless the tutorial blocks it; Whistle needs CurrentPitchPosition other
    /// than 0 and IsFreeKickAvailable false; RedCard needs CurrentPitchPosition other than 5.
    /// </summary>
    public void OnIsControllAvailableChange()
    {
        bool isExtraTimeAvailable = true;

        if (TutorialManager.Instance.BlockExtraTimePowerupButton)
        {
            isExtraTimeAvailable = false;
        }

        PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.ExtraTime].SetButonState(isExtraTimeAvailable);
        PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.Whistle].SetButonState(GameManager.Instance.CurrentPitchPosition != 0 && !GameManager.Instance.PitchAnimationController.IsFreeKickAvailable);
        PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.RedCard].SetButonState(GameManager.Instance.CurrentPitchPosition != 5);

        // MagicSkill is re-evaluated only while controls are available, and otherwise keeps its
        // previous state.
        if (OrbsManager.Instance.IsControlsAvailable == true)
        {
            TutorialManager.Instance.NotifyOnControllAvailable();

            OrbColor color = OrbsManager.Instance.LargestGroupOfLowScoringOrbs();
            OrbColor teamColor = GameManager.Instance.PlayersController.PlayerOrbColor;

            // Enabled only when the largest low-scoring orb group has at least one orb, and the
            // icon is set from that colour and the team colour unless the button is locked.
            if (OrbsManager.Instance.NumberOfOrbs(color) > 0)
            {
                PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.MagicSkill].SetButonState(true);
                if (!PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.MagicSkill].isLocked)
                    PowerupHUDController.Instance.SetupMagicSkillIcon(color, teamColor);
            }
            else
            {
                PowerupHUDController.Instance.powerUpButtons[(int)PowerUpType.MagicSkill].SetButonState(false);
            }
        }
    }
}
