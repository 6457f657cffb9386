/*
 * Drives the animated duel between the player's footballers and the opponent's after each orb move
 * or new round, and turns its outcome into pitch movement. An orbs-finished or new-round event
 * picks the attacker and the defender. It then compares stamina after the hit with the current
 * power to decide whether the side being hit survives, and chains attack, counter-tackle and
 * stamina animations through timed callbacks. iTween completion messages reach this component by
 * method name, so the counter-tackle keeps its sides and callback in fields between calls. A
 * decided duel ends in removePlayersAndDoAnimation, which shifts NewPitchPosition, plays the
 * result animation and then either goes to DoGoal or respawns both sides and starts a new round.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class IngameAnimationController : MonoBehaviour
{
    /// <summary>
    /// Set to true while the ball moves to the new pitch position after a duel, and back to false
    /// when that move completes.
    /// </summary>
    public bool IsWhileAnimation;
    /// <summary>
    /// When set, the player's next surviving attack hides the referee and starts a new round
    /// directly instead of letting the opponent counter-tackle; the flag is cleared at that point.
    /// </summary>
    public bool IsFreeKickAvailable;

    /// <summary>
    /// Stagger step in seconds between defenders' run and idle animations; three valid defenders
    /// start at 0, 0.5 and 1.0 s.
    /// </summary>
    private float delayTime = .5f;
    private float delayTimeBetweenAttackers = .3f;
    /// <summary>
    /// Stagger step for defenders running back to their stored positions.
    /// </summary>
    private float delayTimeBetweenDefenders = .3f;
    private Vector3 ballPositionBefore = Vector3.zero;
    private float distanceToPassWhenAttacking = 8.0f;
    /// <summary>
    /// Local x distance a counter-tackling defender steps toward the attacker: positive for the
    /// player's side, negative for the opponent's.
    /// </summary>
    private float distanceToPassWhenDefending = 2.5f;
    /// <summary>
    /// Duration in seconds of both the step-in tween and the step-back tween.
    /// </summary>
    private float defenderRevangeMoveTime = .15f;

    /// <summary>
    /// Must run once before play, since both subscriptions drive every duel. Possession is read
    /// when each event fires, not at subscription, so the handlers follow later changes.
    /// </summary>
    public void BaseInit()
    {
        OrbsManager.Instance.SubscribeToOrbsMovementFinishedWithAnimationsEvent(() => HandleOrbsMovementFinished(!GameManager.Instance.IsPlayerInPossessionOfBall));
        OrbsManager.Instance.SubscribeToNewRoundAction(() =>
        {
            // At a new round, the side holding the ball decides what happens: the player gets the
            // orbs back, or the opponent attacks at once without waiting for input.
            if (GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                OrbsManager.Instance.TurnOnAvailability(false);
            }
            else
            {
                HandleOpponentAttack();
            }
        });
    }
    void Start()
    {

    }

    void Update()
    {
    }

    /// <summary>
    /// Returns the time scale to 1 once a duel animation has ended.
    /// </summary>
    private void slowDown()
    {
        SharedManager.Instance.ChangeTimeScale(1f, 0.25f);
    }

    /// <summary>
    /// Raises the time scale to 1.25 while duel animations play.
    /// </summary>
    private void speedUp()
    {
        SharedManager.Instance.ChangeTimeScale(1.25f, 0.25f);
    }

    /// <summary>
    /// Runs the opponent's attack at the start of a round in which it holds the ball; the orbs are
    /// turned off before any animation starts.
    /// </summary>
    private void HandleOpponentAttack()
    {
        OrbsManager.Instance.TurnOffAvailability(true, true);
        speedUp();

        GameManager.Instance.PlayersController.SetRandomOpponentPower(false);
        // The player survives only if stamina stays above zero after the hit. Stamina 10 against
        // power 4 leaves 6 and the attack plays out, while 4 against 4 leaves 0 and the player
        // loses the duel.
        if (GameManager.Instance.PlayersController.PlayerCurrentStamina - GameManager.Instance.CurrentOpponentPower > 0)
        {
            attackerAttack(false, () =>
            {
                // Picks the same opponent as attackerAttack: index 0 unless it is null or injured,
                // then index 1.
                int opponentID = 0;
                if (GameManager.Instance.PlayersController.CurrentOpponents[opponentID] == null || GameManager.Instance.PlayersController.CurrentOpponents[opponentID].IsInjured)
                {
                    opponentID = 1;
                }
                GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayIddle();
                GameManager.Instance.PlayersController.CurrentPlayers[0].PlayIddle();
                OrbsManager.Instance.TurnOnAvailability(false);

                slowDown();
            });
        }
        else
        {
            // Every player turns dizzy and stamina is drained. Half a second after that callback,
            // the duel ends as a loss with possession false.
            for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; ++i)
            {
                GameManager.Instance.PlayersController.CurrentPlayers[i].PlayDizzy();
            }

            GameManager.Instance.PlayersController.DecreaseStamina(GameManager.Instance.CurrentOpponentPower, true, () =>
            {
                slowDown();
                Utils.WaitForSecondsUtils(this, .5f, () =>
                {
                    removePlayersAndDoAnimation(false, DuelResult.Lose);
                });
            });

        }
    }

    /// <summary>
    /// Plays one attack by the side given by isPlayer against the other side and invokes callback
    /// when it ends. While the match is in its special finishing case, it returns without invoking
    /// callback, so the chain stops there.
    /// </summary>
    private void attackerAttack(bool isPlayer, Action callback)
    {
        if(GameManager.Instance.IsWhileSpecialCaseFinishMatch)
        {
            return;
        }

        int opponentID = 0;
        if (GameManager.Instance.PlayersController.CurrentOpponents[opponentID] == null || GameManager.Instance.PlayersController.CurrentOpponents[opponentID].IsInjured)
        {
            opponentID = 1;
        }

        // While the attacker is regenerating, it gains stamina instead of attacking. Callback goes
        // to IncreaseStamina and the method returns before the end timer, so callback is not
        // scheduled twice.
        if(!isPlayer && GameManager.Instance.IsCurrentStaminaRegeneration)
        {
            GameManager.Instance.PlayersController.IncreaseStamina(GameManager.Instance.CurrentOpponentPower, false, callback);
            GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayIddle();
            if (!GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball);
            }
            return;
        }

        if(isPlayer && GameManager.Instance.IsCurrentStaminaRegenerationPlayer)
        {
            GameManager.Instance.PlayersController.IncreaseStamina(GameManager.Instance.PlayerStaminaRegenerationPower, true, callback);
            GameManager.Instance.PlayersController.CurrentPlayers[0].PlayIddle();
            if (GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball);
            }
            return;
        }

        // Chooses the animation by the defender's role: against a goalkeeper the attack becomes a
        // shot and a save, otherwise a dribble and a tackle.
        bool isGoalkeeperOpponent = isPlayer ? GameManager.Instance.PlayersController.CurrentOpponents[opponentID].Type == PitchPosition.Goalkeeping : GameManager.Instance.PlayersController.CurrentPlayers[0].Type == PitchPosition.Goalkeeping;
        if (!isGoalkeeperOpponent)
        {
            if (isPlayer)
            {
                GameManager.Instance.PlayersController.CurrentPlayers[0].PlayerRunSlowPassing2Animation();
                GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayerStandingTackle2();
            }else
            {
                GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayerRunSlowPassing2Animation();
                GameManager.Instance.PlayersController.CurrentPlayers[0].PlayerStandingTackle2();
            }

            // The hit lands 2 s in, in the middle of the animation. The second argument is true
            // when the player's side takes the damage, so the attacker's power always hits the
            // other side.
            Utils.WaitForSecondsUtils(this, 2.0f, () =>
            {
                GameManager.Instance.PlayersController.DecreaseStamina(isPlayer ? GameManager.Instance.CurrentPower : GameManager.Instance.CurrentOpponentPower, !isPlayer, null);
            });
        }
        else
        {
            // Random.Range with int bounds excludes the upper bound, so kickType is 0 or 1, and
            // the shooter and the keeper use the same value.
            int kickType = UnityEngine.Random.Range(0, 2);
            if (isPlayer)
            {
                GameManager.Instance.PlayersController.CurrentPlayers[0].PlayerShoot(kickType);
                GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayerGoalKnockOut(kickType);
            }
            else
            {
                GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayerShoot(kickType);
                GameManager.Instance.PlayersController.CurrentPlayers[0].PlayerGoalKnockOut(kickType);
            }

            Utils.WaitForSecondsUtils(this, 1.5f, () =>
            {
                // decrease the stamina in the middle
                GameManager.Instance.PlayersController.DecreaseStamina(isPlayer ? GameManager.Instance.CurrentPower : GameManager.Instance.CurrentOpponentPower, !isPlayer, null);
            });
        }


        // Callback waits until the animation has finished, always after the stamina hit: 3 s after
        // a tackle and 3.5 s after a shot.
        Utils.WaitForSecondsUtils(this, !isGoalkeeperOpponent?3.0f:3.5f, () =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Plays the defender's counter-tackle for the side given by isPlayer. iTween reports
    /// completion by method name with no arguments, so the callback, the sides and the start
    /// positions go into fields. defenderRevengeEnterFinished and defenderBackFinished read those
    /// fields, and a second call before they finish overwrites them.
    /// </summary>
    private void defenderRevenge(bool isPlayer, Action callback)
    {
        if (GameManager.Instance.IsWhileSpecialCaseFinishMatch)
        {
            return;
        }

        int opponentID = 0;
        if (GameManager.Instance.PlayersController.CurrentOpponents[opponentID] == null || GameManager.Instance.PlayersController.CurrentOpponents[opponentID].IsInjured)
        {
            opponentID = 1;
        }

        // Same regeneration short-cut as in attackerAttack: the side regains stamina, and callback
        // is handed to IncreaseStamina.
        if (!isPlayer && GameManager.Instance.IsCurrentStaminaRegeneration)
        {
            GameManager.Instance.PlayersController.IncreaseStamina(GameManager.Instance.CurrentOpponentPower, false, callback);
            GameManager.Instance.PlayersController.CurrentOpponents[opponentID].PlayIddle();
            if (!GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball);
            }
            return;
        }

        if (isPlayer && GameManager.Instance.IsCurrentStaminaRegenerationPlayer)
        {
            GameManager.Instance.PlayersController.IncreaseStamina(GameManager.Instance.PlayerStaminaRegenerationPower, true, callback);
            GameManager.Instance.PlayersController.CurrentPlayers[0].PlayIddle();
            if (GameManager.Instance.IsPlayerInPossessionOfBall)
            {
                GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball);
            }
            return;
        }

        defenderRevengeCallback = callback;

        defenderPlayer = null;
        isDefenderPlayer = isPlayer;

        if (isPlayer)
        {
            attackerPlayer = GameManager.Instance.PlayersController.CurrentOpponents;
            defenderPlayer = GameManager.Instance.PlayersController.CurrentPlayers;
        }
        else
        {
            attackerPlayer = GameManager.Instance.PlayersController.CurrentPlayers;
            defenderPlayer = GameManager.Instance.PlayersController.CurrentOpponents;
        }

        // Holds one start position per visited slot, with Vector3.zero for null slots, so its
        // indices line up with defenderPlayer. The loop stops after the first valid defender, so
        // this list can be shorter than defenderPlayer.
        defenderPositionBefore = new List<Vector3>();
        int idxForValidPlayer = 0;
        int idxForDelay = 0;

        // Only the first valid defender is animated. It gets the "last one" callback name, and
        // that name is what continues the sequence.
        for (int i = 0; i < defenderPlayer.Count && idxForValidPlayer == 0; ++i)
        {
            if (defenderPlayer[i] != null)
            {
                defenderPlayer[i].PlayerRunSlowAnimation(idxForDelay * delayTime);
                defenderPositionBefore.Add(defenderPlayer[i].transform.localPosition);
                // The first valid defender has idxForDelay 0, so it moves without delay, and its
                // completion calls defenderRevengeEnterFinished.
                iTween.MoveBy(defenderPlayer[i].gameObject, iTween.Hash("isLocal", true, "x", isPlayer ? distanceToPassWhenDefending : -distanceToPassWhenDefending, "time", defenderRevangeMoveTime, "easetype", iTween.EaseType.linear,
                    "oncompletetarget", this.gameObject, "oncomplete", idxForValidPlayer == 0 ? "defenderRevengeEnterFinished" : "defenderRevengeEnterFinishedNotLastOne", "delay", idxForDelay * delayTime));
                idxForValidPlayer++;
                idxForDelay++;
            }
            else
            {
                defenderPositionBefore.Add(Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Completion target named for defenders other than the first; it does nothing.
    /// </summary>
    private void defenderRevengeEnterFinishedNotLastOne()
    {
    }

    /// <summary>
    /// Runs when the defender reaches the attacker. It lands the tackle, damages the attacking side
    /// and, 2 s later, sends the stepped-in defenders back.
    /// </summary>
    private void defenderRevengeEnterFinished()
    {
        int idxForDelay = 0;
        for (int i = 0; i < defenderPlayer.Count; ++i)
        {
            if (defenderPlayer[i] != null)
            {
                // Valid defenders go idle staggered by delayTime: 0, 0.5, 1.0 s.
                defenderPlayer[i].PlayIddle(idxForDelay * delayTime);
                idxForDelay++;
            }
        }

        int idx = 0;
        idxForDelay = 0;
        for (int i = 0; i < defenderPlayer.Count; ++i)
        {
            // Only the first valid defender tackles; idxForDelay serves as a done flag here.
            if (defenderPlayer[i] != null && idxForDelay == 0)
            {
                defenderPlayer[i].PlayerTackleStanding(null);
                idxForDelay++;
            }
        }

        // The defender's power hits the attacking side. With the player defending, CurrentPower
        // drains the opponent, and the second argument is false.
        GameManager.Instance.PlayersController.DecreaseStamina(isDefenderPlayer ? GameManager.Instance.CurrentPower : GameManager.Instance.CurrentOpponentPower, !isDefenderPlayer, null);

        // Only the first valid attacker plays the failed kick.
        for (int i = 0; i < attackerPlayer.Count; ++i)
        {
            if (attackerPlayer[i] != null)
            {
                attackerPlayer[i].PlayKickUpSmallFail();
                break;
            }
        }

        Utils.WaitForSecondsUtils(this, 2.0f, () =>
        {
            idxForDelay = 0;
            // Walks only the slots stored in defenderPositionBefore, so only defenders that
            // stepped in are sent back. Each returns to its recorded local position, staggered by
            // 0.3 s.
            for (int i = 0; i < defenderPositionBefore.Count; ++i)
            {
                if (defenderPlayer[i] != null)
                {
                    defenderPlayer[i].PlayerBackwardRun(idxForDelay * delayTimeBetweenDefenders);
                    // Only the first returning defender (idx 0) triggers defenderBackFinished, so
                    // the stored callback runs once.
                    iTween.MoveTo(defenderPlayer[i].gameObject, iTween.Hash("isLocal", true, "position", defenderPositionBefore[i], "time", defenderRevangeMoveTime, "easetype", iTween.EaseType.linear,
                        "oncompletetarget", this.gameObject, "oncomplete", idx == 0 ? "defenderBackFinished" : "defenderBackFinishedNotLastOne", "delay", idxForDelay * delayTimeBetweenDefenders));
                    idx++;
                    idxForDelay++;
                }
            }
        });
    }

    private void defenderBackFinishedNotLastOne()
    {
    }

    /// <summary>
    /// Ends the counter-tackle: defenders go idle, and the callback stored by defenderRevenge
    /// continues the round.
    /// </summary>
    private void defenderBackFinished()
    {
        int idxForDelay = 0;
        for (int i = 0; i < defenderPlayer.Count; ++i)
        {
            if (defenderPlayer[i] != null)
            {
                defenderPlayer[i].PlayIddle(idxForDelay * delayTime);
                idxForDelay++;
            }
        }

        if (defenderRevengeCallback != null)
        {
            defenderRevengeCallback();
        }
    }

    /// <summary>
    /// Resolves the player's orb move. With the opponent in possession the player defends;
    /// otherwise the player attacks and the opponent may counter. Each branch compares the hit
    /// side's stamina after the hit against a floor, then either continues with a new round or ends
    /// the duel through removePlayersAndDoAnimation.
    /// </summary>
    void HandleOrbsMovementFinished(bool isOpponentInPossession = false)
    {
        if (IsFreeKickAvailable)
        {
            GameManager.Instance.PowerupsAnimationController.refereeAnimationController.HideRefeere();
        }

        speedUp();
        if (isOpponentInPossession)
        {
            // The opponent survives the player's tackle only while its stamina stays above zero.
            // In that case the opponent counter-tackles, and a new round starts 1 s after that.
            if (GameManager.Instance.PlayersController.OpponentCurrentStamina - GameManager.Instance.CurrentPower > 0)
            {
                defenderRevenge(true, () =>
                {
                    Utils.WaitForSecondsUtils(this, 1.0f, () =>
                    {
                        slowDown();
                        OrbsManager.Instance.TurnOnAvailability(false);
                        OrbsManager.Instance.NewRound(true);
                    });
                });
            }
            else
            {
                // The opponent at index 0 fails and the rest go dizzy. Draining its stamina then
                // ends the duel as a win with possession false.
                if (GameManager.Instance.PlayersController.CurrentOpponents[0] != null)
                {
                    GameManager.Instance.PlayersController.CurrentOpponents[0].PlayKickUpSmallFail();
                }
                for (int i = 1; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; ++i)
                {
                    GameManager.Instance.PlayersController.CurrentOpponents[i].PlayDizzy();
                }

                GameManager.Instance.PlayersController.DecreaseStamina(GameManager.Instance.CurrentPower, false, () =>
                {
                    Utils.WaitForSecondsUtils(this, 0.5f, () =>
                    {
                        slowDown();
                        removePlayersAndDoAnimation(false, DuelResult.Win);
                    });
                });
            }
        }
        else
        {
            // Check if piercing damage
            int minStaminaRequired = 0;
            if (PlayerSkillManager.Instance != null && PlayerSkillManager.Instance.IsPiercingShoot)
            {
                PlayerSkillManager.Instance.IsPiercingShoot = false;
                // Piercing shoot is consumed here and raises the survival floor to a quarter of
                // the opponent's maximum stamina. With a maximum of 100 the floor is 25, so
                // stamina 40 hit by power 20 leaves 20, which is not above 25, and the player
                // wins.
                minStaminaRequired = (int)(GameManager.Instance.PlayersController.OpponentMaxStamina * 0.25f);
                Debug.LogError("endStaminaRequiredToWin = " + minStaminaRequired);
            }

            if (GameManager.Instance.PlayersController.OpponentCurrentStamina - GameManager.Instance.CurrentPower > minStaminaRequired)
            {
                attackerAttack(true, () =>
                {
                    // A free kick ends the exchange after the attack, and no counter-tackle
                    // follows.
                    if (IsFreeKickAvailable)
                    {
                        slowDown();
                        IsFreeKickAvailable = false;
                        OrbsManager.Instance.TurnOnAvailability(false);
                        OrbsManager.Instance.NewRound(true);
                    }
                    else if (GameManager.Instance.PlayersController.PlayerCurrentStamina - GameManager.Instance.CurrentOpponentPower > 0 )
                    {
                        // The tutorial block is applied before the counter and again after
                        // TurnOnAvailability and NewRound, so it is the last value written.
                        if (TutorialManager.Instance.BlockOrbsAfterValidMove)
                        {
                            OrbsManager.Instance.IsControlsAvailable = false;
                        }
                        defenderRevenge(false, () =>
                        {
                            slowDown();
                            Utils.WaitForSecondsUtils(this, 0.75f, () =>
                            {
                                OrbsManager.Instance.TurnOnAvailability(false);
                                OrbsManager.Instance.NewRound(true);
                                if (TutorialManager.Instance.BlockOrbsAfterValidMove)
                                {
                                    OrbsManager.Instance.IsControlsAvailable = false;
                                }
                            });
                        });
                    }
                    else
                    {
                        // The player cannot survive the counter: the first player fails, the rest
                        // go dizzy, and the duel ends as a loss with possession true.
                        GameManager.Instance.PlayersController.CurrentPlayers[0].PlayKickUpSmallFail();
                        for (int i = 1; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; ++i)
                        {
                            GameManager.Instance.PlayersController.CurrentPlayers[i].PlayDizzy();
                        }
                        GameManager.Instance.PlayersController.DecreaseStamina(GameManager.Instance.CurrentOpponentPower, true, () =>
                        {
                            slowDown();
                            Utils.WaitForSecondsUtils(this, 0.5f, () =>
                            {
                                removePlayersAndDoAnimation(true, DuelResult.Lose);
                            });
                        });
                    }

                });
            }
            else
            {
                // The player's attack takes the opponent to or below the floor, so the duel ends
                // as a win with possession true.
                GameManager.Instance.PlayersController.DecreaseStamina(GameManager.Instance.CurrentPower, false, () =>
                {
                    slowDown();
                    Utils.WaitForSecondsUtils(this, 0.5f, () =>
                    {
                        removePlayersAndDoAnimation(true, DuelResult.Win);
                    });
                });
            }
        }
    }

    /// <summary>
    /// Ends a duel: it records the result, moves the pitch position, plays the result animation and
    /// then hands over to handleDuelResultWinLose. possesionOfBall tells whether the player held
    /// the ball during the duel.
    /// </summary>
    private void removePlayersAndDoAnimation(bool possesionOfBall, DuelResult result, bool redCardUsed = false)
    {
        GameManager.Instance.CurrentDuelResult = result;
        // A -1 x scale mirrors the right player's parent horizontally for the result animation.
        GameManager.Instance.AnimationController.PlayersAnimationController.RightPlayer.transform.parent.localScale = new Vector3(-1f, 1f, 1f);
        GameManager.Instance.AnimationController.PlayersAnimationController.BallObject.SetActive(true);

        GameManager.Instance.PlayersController.CurrentPlayerHUDController.HidePassiveSkillDetails();

        // These two cases take the ball from its holder: a win while defending or a loss while
        // attacking. With no match time left, the flag set here makes the end of the animation
        // finish the match instead of continuing play.
        if((GameManager.Instance.CurrentDuelResult == DuelResult.Win && !possesionOfBall) || 
            GameManager.Instance.CurrentDuelResult == DuelResult.Lose && possesionOfBall)
        {
            if (!GameManager.Instance.MatchTimer.IsAnyTimeLeft())
            {
                Debug.LogError("GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation");
                GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = true;
            }
        }

        // Must run before CurrentPitchPosition is overwritten below, because it computes
        // NewPitchPosition from the current one; the skill's ball-distance use follows only after
        // the steps have read BallDistanceAddOnWin.
        preHandleDuelResultWinLose(null);
        // Use the ball distance add if possession in play
        if (PlayerSkillManager.Instance != null)
            PlayerSkillManager.Instance.UseBallDistanceAddOnWin();

        // Map progress is played only when no goal follows.
        if (!GameManager.Instance.CheckIfGoal(GameManager.Instance.NewPitchPosition))
        {
            if (GameManager.Instance.CurrentDuelResult == DuelResult.Win || GameManager.Instance.CurrentDuelResult == DuelResult.Lose)
            {
                GameManager.Instance.MapProgressController.Play(true);
            }
        }

        // The current position becomes the previous one, and the new position computed above
        // becomes current.
        GameManager.Instance.PreviousPitchPosition = GameManager.Instance.CurrentPitchPosition;
        GameManager.Instance.CurrentPitchPosition = GameManager.Instance.NewPitchPosition;

        GameManager.Instance.AnimationController.Play(GameManager.Instance.CurrentDuelResult, possesionOfBall, () =>
            {
            GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball);
            GameManager.Instance.BallController.ResetBallPositionAfterGoal();

            // Writes result again, so handleDuelResultWinLose reads this duel's result whatever
            // was stored during the animation.
            GameManager.Instance.CurrentDuelResult = result;

            if (GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation)
            {
                GameManager.Instance.MatchTimer.ForceFinishMatchWhileExtraTime();
            }
            else
            {
                handleDuelResultWinLose();
            }

        }, redCardUsed);
    }

    /// <summary>
    /// Ends the duel at once as a win, keeps the present possession and passes redCardUsed on to
    /// the result animation.
    /// </summary>
    public void UseRedCard()
    {
        removePlayersAndDoAnimation(GameManager.Instance.IsPlayerInPossessionOfBall, DuelResult.Win, true);
    }

    /// <summary>
    /// Sets NewPitchPosition from the duel result. It swipes the background by the same number of
    /// steps unless that position is a goal; in that case callback is invoked directly.
    /// </summary>
    private void preHandleDuelResultWinLose(Action callback)
    {
        bool iswon = GameManager.Instance.CurrentDuelResult == DuelResult.Win;
        int steps = PreHandleDuelResult(iswon);

        // A win moves forward by steps and a loss moves backward: a loss at position 5 gives 5 - 3
        // = 2.
        GameManager.Instance.NewPitchPosition = iswon ? GameManager.Instance.CurrentPitchPosition + steps : GameManager.Instance.CurrentPitchPosition - steps;
        bool isGoal = GameManager.Instance.CheckIfGoal(GameManager.Instance.NewPitchPosition);

        if (!isGoal)
        {
            GameManager.Instance.Background.DoSwipe(iswon, steps, callback, true);
        }
        else
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Counts pitch steps for a duel result: 1 normally, 3 for a win from position 0 or a loss from
    /// position 5. A win adds BallDistanceAddOnWin when the skill manager is active. A win from 0
    /// with a bonus of 1 gives 4.
    /// </summary>
    public int PreHandleDuelResult(bool _isWon)
    {
        int steps = 1;

        if ((_isWon && GameManager.Instance.CurrentPitchPosition == 0) || (!_isWon && GameManager.Instance.CurrentPitchPosition == 5))
        {
            steps = 3;
        }

        PlayerSkillManager psm = PlayerSkillManager.Instance;
        if(_isWon && psm && psm.ActiveInGame && psm.BallDistanceAddOnWin > 0)
        {
            steps += psm.BallDistanceAddOnWin;
        }

        return steps;
    }

    /// <summary>
    /// Runs between removing and respawning players. It notifies the tutorial, updates stamina, and
    /// resets extra time when the new position is 5.
    /// </summary>
    private void onDuelFinish()
    {
        TutorialManager.Instance.NotifyChangePosition();

        GameManager.Instance.PlayersController.UpdateStaminaOnDuelFinish();

        if (GameManager.Instance.NewPitchPosition == 5)
        {
            GameManager.Instance.MatchTimer.ResetExtraTime();
        }
    }

    /// <summary>
    /// Continues after the result animation. A goal position hands over to DoGoal; otherwise both
    /// sides are replaced for the new position, and a new round starts once the ball arrives.
    /// </summary>
    public void handleDuelResultWinLose()
    {
        bool _isWon = GameManager.Instance.CurrentDuelResult == DuelResult.Win;
        bool isGoal = GameManager.Instance.CheckIfGoal(GameManager.Instance.NewPitchPosition);
        AchievementsManager.Instance.HandleAchievementsAfterDuel(_isWon);

        if (isGoal)
        {
            TutorialManager.Instance.NotifyChangePosition();
            GameManager.Instance.DoGoal(() =>{
            }, !_isWon);
        }
        else
        {
            // The types for the new position are read before NoGoal and RemovePlayers run.
            PitchPosition _newPlayerType = GameManager.Instance.PlayersController.PitchPositionToPlayer(GameManager.Instance.NewPitchPosition);
            PitchPosition _newOpponentType = GameManager.Instance.PlayersController.PitchPositionToOpponent(GameManager.Instance.NewPitchPosition);
            GameManager.Instance.NoGoal();

            GameManager.Instance.PlayersController.RemovePlayers(null);

            onDuelFinish();
            // The winner's side spawns first; the loser's side spawns only after the ball reaches
            // its new position.
            if (_isWon)
            {
                GameManager.Instance.PlayersController.SpawnCurrentPlayers(null, _newPlayerType);
            }
            else
            {
                GameManager.Instance.PlayersController.SpawnCurrentOpponent(null, _newOpponentType);
            }

            IsWhileAnimation = true;
            GameManager.Instance.BallController.MoveBallToNewPitchPosition(() =>
            {
                IsWhileAnimation = false;

                if (_isWon)
                {
                    GameManager.Instance.PlayersController.SpawnCurrentOpponent(() =>
                    {
                        GameManager.Instance.MapProgressController.Hide();
                        HintManager.Instance.StartCalculation(false, 2.0f);

                        OrbsManager.Instance.TurnOnAvailability(false);

                        // The new round starts only after both sides exist again.
                        OrbsManager.Instance.NewRound(true);
                    }, _newOpponentType);
                }
                else
                {
                    GameManager.Instance.PlayersController.SpawnCurrentPlayers(() =>
                    {
                        GameManager.Instance.MapProgressController.Hide();
                        HintManager.Instance.StartCalculation(false, 2.0f);

                        OrbsManager.Instance.TurnOnAvailability(false);

                        OrbsManager.Instance.NewRound(true);
                    }, _newPlayerType);
                }
            }, true);
        }
    }

    private List<Vector3> attackerPositionBefore;
    private Action attackerAttackCallback;
    private List<PlayerController> attackerPlayer;
    private bool isAttackerPlayer;

    private Action defenderRevengeCallback;
    private List<Vector3> defenderPositionBefore;
    private List<PlayerController> defenderPlayer;
    private bool isDefenderPlayer;
}
