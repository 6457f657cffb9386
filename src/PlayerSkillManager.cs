/*
 * Indexes the serialized player skills by type when the component wakes, filling each skill's
 * match requirement and per-rarity cost decrease from GameGlobals, and exposes the first awakened
 * instance through Instance. It also holds one-shot skill effects: the free-turn flag is set by
 * one call and cleared by UseTurnDoNotCostTime. The ball distance bonus builds up until
 * UseBallDistanceAddOnWin resets it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSkillManager : MonoBehaviour {

    public bool ActiveInGame = false;

    private bool turnDoNotCostTime = false;
    private int ballDistanceAddOnWin = 0;

    [SerializeField]
    List<PlayerSkill> playerSkills = new List<PlayerSkill>();

    Dictionary<PlayerSkillType, PlayerSkill> playerSkillsMap = new Dictionary<PlayerSkillType, PlayerSkill>();

    private static PlayerSkillManager _instance = null;

    public static PlayerSkillManager Instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        // A later instance returns here without registering anything, so Instance keeps the first
        // one and the later instance's map stays empty.
        if(Instance != null) {
            return;
        }

        _instance = this;

        foreach (PlayerSkill playerSkill in playerSkills) {
            // Entries set to Count, and repeats of a type already mapped, are skipped with a
            // warning, so only the first skill of each type gets requirements.
            if (playerSkill.SkillType == PlayerSkillType.Count) {
                Debug.LogWarning("PlayerSkillType is set to " + playerSkill.SkillType.ToString() + "!", this);
            } else if (playerSkillsMap.ContainsKey(playerSkill.SkillType)) {
                Debug.LogWarning("You have more than one " + playerSkill.SkillType.ToString(), this);
            } else {
                //assign required match from GameGlobals
                playerSkill.RequiredMatch = GameGlobals.BaseSkillMatchRequirements(playerSkill.SkillType);
                playerSkill.DecreaseCostPerRarity = GameGlobals.DecreaseSkillMatchRequirementPerType(playerSkill.SkillType);

                playerSkillsMap.Add(playerSkill.SkillType, playerSkill);
            }
        }
    }

    public PlayerSkill GetPlayerSkill(PlayerSkillType pst) {
        // Gives null for any type not registered in Awake.
        if (playerSkillsMap.ContainsKey(pst))
            return playerSkillsMap[pst];
        else
            return null;
    }

    public bool TurnDoNotCostTime {
        get {
            return turnDoNotCostTime;
        }

        private set {
            turnDoNotCostTime = value;
        }
    }

    public void SetTurnDoNotCostTime() {
        this.TurnDoNotCostTime = true;
    }

    public void UseTurnDoNotCostTime() {
        this.TurnDoNotCostTime = false;
    }

    public int BallDistanceAddOnWin {
        get {
            return ballDistanceAddOnWin;
        }

        private set {
            ballDistanceAddOnWin = value;
        }
    }

    public void AddBallDistanceAddOnWin(int add) {
        // Bonuses stack: adding 2 and then 3 gives 5 until the bonus is used.
        this.BallDistanceAddOnWin = this.BallDistanceAddOnWin + add;
    }

    public void UseBallDistanceAddOnWin() {
        this.BallDistanceAddOnWin = 0;
    }

    /// <summary>
    /// Unlike the two values above, these flags are set from outside and nothing in this class
    /// clears them.
    /// </summary>
    public bool IsPiercingShoot { get; set; }

    public bool IsTheDefender { get; set; }
}
