/*
 * Picks and plays the animation that follows a duel: either a short players animation through
 * PlayersAnimationController, or a multi-part goal sequence where each part controller starts the
 * next one from its completion callback. Play turns the duel result and ball possession into a win
 * or lose background colour, a role flip and an animation value, and switches to a goal or
 * goal-save chain when the match is against the goalkeeper. The result is kept in duelResult and
 * the caller's callback in finishedCallback, so a chain can still read them after its last part
 * ends. Stop hides every part and this object and asks SharedManager to bring the time scale back
 * to 1.
 */
using UnityEngine;

//Play victory or lose animation
public class AnimationController : MonoBehaviour {
    public PlayersAnimationsController PlayersAnimationController;
    public tk2dSprite Overlay;
    public GoalAnimationPart1Controller GoalAnimationPart1;
    public GoalAnimationPart2Controller GoalAnimationPart2;
    public GoalAnimationPart3Controller GoalAnimationPart3;
    public GoalAnimationPart4Controller GoalAnimationPart4;
    public GoalAnimationPart4_savedController GoalAnimationPart4_saved;
    public GoalAnimationPart5Controller GoalAnimationPart5;

    public float LastVictoryAnimationLength;
    /// <summary>
    /// Written by Play only when a goal chain is chosen. Both chain methods read it to pick the
    /// winner and loser and to decide who reacts at the end.
    /// </summary>
    DuelResult duelResult;
    /// <summary>
    /// Stored by every Play call. It is invoked by the goal chains after their last part, and
    /// directly when the result is neither Win nor Lose.
    /// </summary>
    private System.Action finishedCallback;

    /// <summary>
    /// Alpha 0.7 on both colours, so the scene behind stays partly visible when the colour is
    /// handed to PlayersAnimationController.AdditionalBackgroundColor.
    /// </summary>
    Color AnimationBackgroundColorWin = new Color(0.098f, 0.43f, 0.89f, 0.7f);
    Color AnimationBackgroundColorLose = new Color(1.0f, 0.098f, 0.098f, 0.7f);

    void Start()
    {
    }
    void Update()
    {
        // Keyboard shortcuts start the goal chains unflipped. They use whatever duelResult and
        // finishedCallback the last Play call left behind.
        if (Input.GetKeyDown(KeyCode.F))
        {
            playGoalAnimation(false);
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            playGoalSaveAnimation(false);
        }
    }

    /// <summary>
    /// Only hides the object. Play turns it back on for Win and Lose results.
    /// </summary>
    public void RescaleToFillField()
    {
        gameObject.SetActive(false);
    }



    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so this yields enum values 5, 6 or
    /// 7.
    /// </summary>
    private PlayersAnimations GetAnimationSuccess
    {
        get { return (PlayersAnimations)(Random.Range(0, 3) + 5); }
    }

    /// <summary>
    /// Yields enum value 10 or 11.
    /// </summary>
    private PlayersAnimations GetAnimationSuccessAgainstInjured
    {
        get { return (PlayersAnimations)(Random.Range(0, 2) + 10); }
    }

    /// <summary>
    /// Yields enum values 0 to 3.
    /// </summary>
    private PlayersAnimations GetAnimationSaved
    {
        get { return (PlayersAnimations)Random.Range(0, 4); }
    }
    /// <summary>
    /// A result other than Win or Lose shows nothing and only invokes the callback. For Win and
    /// Lose, the choice runs through possession, then the goalkeeper override, then the goal or
    /// players path.
    /// </summary>
    public void Play(DuelResult result, bool possesionOfBall, System.Action callback, bool redCardUsed =false)
    {
        Color BackgroundColor = new Color(0, 0, 0, 0);
        finishedCallback = callback;

        if (result == DuelResult.Lose || result == DuelResult.Win)
        {
            gameObject.SetActive(true);
 
            // Count is only a starting value. Every branch below assigns a real animation before
            // it is used.
            PlayersAnimations animationToPlay = PlayersAnimations.Count;
            bool roleChanged = false;
            bool wasWon = false;
            bool playToInjured = false;

            // wasWon records whether the attacking side succeeded, not whether the local player
            // won. Without the ball, a Win means our side stopped the attack, so it maps to a
            // saved animation, and roleChanged mirrors the scene.
            if (possesionOfBall)
            {
                if (result == DuelResult.Win)
                {
                    wasWon = true;
                    animationToPlay = GetAnimationSuccess;
                    BackgroundColor = AnimationBackgroundColorWin;

                    // && binds tighter than ||, so the inner test reads Count < 2 || (second
                    // opponent non-null && injured). For example, with two opponents and the
                    // second one null, the injured animation is not used.
                    if (redCardUsed
                        && (GameManager.Instance.PlayersController.PlayerType != PitchPosition.Offense
                        && GameManager.Instance.PlayersController.CurrentOpponents[0].IsInjured))
                    {
                        if ((GameManager.Instance.PlayersController.CurrentOpponents.Count<2 
                            || GameManager.Instance.PlayersController.CurrentOpponents[1] != null
                            && GameManager.Instance.PlayersController.CurrentOpponents[1].IsInjured))
                        {
                            playToInjured = true;
                            animationToPlay = GetAnimationSuccessAgainstInjured;
                            Debug.Log(animationToPlay);
                        }
                    }
                }
                else
                {
                    BackgroundColor = AnimationBackgroundColorLose;
                    wasWon = false;
                    animationToPlay = GetAnimationSaved;
                }
            }
            else
            {
                roleChanged = true;
                if (result == DuelResult.Win)
                {
                    BackgroundColor = AnimationBackgroundColorWin;
                    wasWon = false;
                    animationToPlay = GetAnimationSaved;
                }
                else
                {
                    BackgroundColor = AnimationBackgroundColorLose;
                    wasWon = true;
                    animationToPlay = GetAnimationSuccess;
                }
            }

            // Against the goalkeeper, wasWon alone picks the goal or save chain. playToInjured is
            // cleared so no opponent gets swapped.
            if (GameManager.Instance.IsAgainstGoalkeeper())
            {
                if (wasWon)
                    animationToPlay = PlayersAnimations.goal_ok;
                else
                    animationToPlay = PlayersAnimations.goal_fail;

                playToInjured=false;
            }

            // duelResult is stored only on the two goal paths, because only the chain methods read
            // it later.
            if (animationToPlay == PlayersAnimations.goal_ok)
            {
                duelResult = result;
                playGoalAnimation(roleChanged);
            }
            else if (animationToPlay == PlayersAnimations.goal_fail)
            {
                duelResult = result;
                playGoalSaveAnimation(roleChanged);
            }
            else
            {
                // Index 0 must exist in both lists. The second player and second opponent are
                // optional and become null when the list has one entry.
                PlayerController playerController = GameManager.Instance.PlayersController.CurrentPlayers[0];
                PlayerController opponentController = GameManager.Instance.PlayersController.CurrentOpponents[0];
                PlayerController playerController2 = GameManager.Instance.PlayersController.CurrentPlayers.Count > 1 ? GameManager.Instance.PlayersController.CurrentPlayers[1] : null;
                PlayerController opponentController2 = GameManager.Instance.PlayersController.CurrentOpponents.Count > 1 ? GameManager.Instance.PlayersController.CurrentOpponents[1] : null;

                // The first opponent controller is reassigned to the first formation player found
                // one pitch position further on (CurrentPitchPosition + 1) and marked not injured.
                // The second opponent is then dropped so only one opponent is animated.
                if (playToInjured && GameManager.Instance.PlayersController.PlayerType != PitchPosition.Offense)
                {
                    //для кидания в бой просто заменяем травмированного на здорового
                    PitchPosition opponentPosition = GameManager.Instance.PlayersController.PitchPositionToPlayer(GameManager.Instance.CurrentPitchPosition);
                    PitchPosition opponentBacker =
                        GameManager.Instance.PlayersController.PitchPositionToPlayer(GameManager.Instance.CurrentPitchPosition + 1);

                    opponentController.SetPlayer(true, opponentPosition, 0,
                         GameManager.Instance.PlayersController.InGamePlayerFormation.Players[opponentBacker][0], true);
                    opponentController.IsInjured = false;

                    opponentController2 = null;
                }

                // Colour and activation are set before Play so the first frame already uses them.
                PlayersAnimationController.AdditionalBackgroundColor = BackgroundColor;
                PlayersAnimationController.gameObject.SetActive(true);
                // In this path the caller's callback runs before Stop hides the objects. The goal
                // chains do the opposite and call Stop first.
                PlayersAnimationController.Play(animationToPlay, roleChanged, () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    Stop();
                }, playerController, opponentController, playerController.Entity.Gender == GenderType.Female, opponentController.Entity.Gender == GenderType.Female,
                possesionOfBall, redCardUsed, playerController2, playerController2 != null ? playerController2.Entity.Gender == GenderType.Female : false, opponentController2,
                opponentController2 != null ? opponentController2.Entity.Gender == GenderType.Female : false, false);
            }
        }
        else
        {
            // Draws and any other results skip all visuals, and the caller continues at once.
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// The winner is our first player on Win, otherwise the first opponent. Part 1 shows the
    /// winner's skeleton, and parts 3 and 5 show the loser's.
    /// </summary>
    private void playGoalAnimation(bool isFlipped)
    {
        PlayerController winnerController = duelResult == DuelResult.Win
                    ? GameManager.Instance.PlayersController.CurrentPlayers[0]
                    : GameManager.Instance.PlayersController.CurrentOpponents[0];

        PlayerController looserController = duelResult == DuelResult.Win
                    ? GameManager.Instance.PlayersController.CurrentOpponents[0]
                    : GameManager.Instance.PlayersController.CurrentPlayers[0];

        GoalAnimationPart1.SetupSkeleton(winnerController.Skeleton, winnerController.Entity.Gender == GenderType.Female);
        GoalAnimationPart3.SetupSkeleton(looserController.Skeleton, looserController.Entity.Gender == GenderType.Female);
        GoalAnimationPart5.SetupSkeleton(looserController.Skeleton, looserController.Entity.Gender == GenderType.Female);

        // A localScale x of -1 mirrors each part for a role change. The else branch resets to 1,
        // so a previous flipped run does not carry over.
        if (isFlipped)
        {
            GoalAnimationPart1.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart2.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart3.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart4.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart4.GoalLabelContainer.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart5.gameObject.transform.localScale = new Vector3(-1, 1, 1);

            // The marks sprite is flipped and rotated -30 degrees when mirrored, and returned to
            // identity rotation otherwise.
            GoalAnimationPart5.MarksSprite.FlipX = true;
            GoalAnimationPart5.MarksSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -30));
        }
        else
        {
            GoalAnimationPart1.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart2.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart3.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart4.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart4.GoalLabelContainer.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart5.gameObject.transform.localScale = new Vector3(1, 1, 1);

            GoalAnimationPart5.MarksSprite.FlipX = false;
            GoalAnimationPart5.MarksSprite.transform.localRotation = Quaternion.identity;
        }

        GameManager.Instance.BallController.SetBallOnGoalPosition();

        // Each stage sets its own speed: 2, 2, 1.5, 2, then 1.5. Stop later hands the time scale
        // back to 1 through SharedManager.
        Time.timeScale = 2f;

        GoalAnimationPart1.gameObject.SetActive(true);
        GoalAnimationPart1.Play(() =>
        {
            Time.timeScale = 2f;

            GoalAnimationPart2.gameObject.SetActive(true);
            GoalAnimationPart2.Play(() =>
            {
                Time.timeScale = 1.5f;

                GoalAnimationPart3.gameObject.SetActive(true);
                GoalAnimationPart3.Play(() =>
                {
                    Time.timeScale = 2f;

                    GoalAnimationPart4.gameObject.SetActive(true);

                    // Random.Range(0, 2) returns 0 or 1, giving an even chance. The same value
                    // goes to parts 4 and 5 so both show the same outcome.
                    bool BallInGoal = Random.Range(0, 2) == 0 ? true : false;
                    GoalAnimationPart4.Play(BallInGoal, () =>
                    {
                        Time.timeScale = 1.5f;

                        GoalAnimationPart5.gameObject.SetActive(true);
                        GoalAnimationPart5.Play(BallInGoal, () =>
                        {
                            // On Win every non-null opponent plays sad. Otherwise every current
                            // player does, with no null check on that list.
                            if (duelResult == DuelResult.Win)
                            {
                                //2-й проигрывает злую игру
                                for (int i = 0; i < GameManager.Instance.PlayersController.CurrentOpponents.Count; i++)
                                    if (GameManager.Instance.PlayersController.CurrentOpponents[i] != null)
                                        GameManager.Instance.PlayersController.CurrentOpponents[i].PlaySad(); 
                            }
                            else
                            {
                                for (int i = 0; i < GameManager.Instance.PlayersController.CurrentPlayers.Count; i++)
                                    GameManager.Instance.PlayersController.CurrentPlayers[i].PlaySad(); 
                            }

                            //1-й победитель, играет победную песнь
                            PlayerController victoryController = duelResult == DuelResult.Win
                                        ? GameManager.Instance.PlayersController.CurrentPlayers[0]
                                        : GameManager.Instance.PlayersController.CurrentOpponents[0];
                            
                            // Only the first winner-side controller plays victory, after the
                            // losers have started their sad reaction.
                            victoryController.PlayVictory();
                            OrbsManager.Instance.FallOrbsAnimation();
                            
                            // Stop runs before finishedCallback, so the callback sees all parts
                            // hidden and the time scale already being reset.
                            Stop();
                            if (finishedCallback != null)
                            {
                                finishedCallback();
                            }
                        });
                    }, !isFlipped);
                }, true);
            });
        });
    }


    /// <summary>
    /// Winner and loser are swapped relative to playGoalAnimation: on Win, part 1 shows the first
    /// opponent and part 3 shows our first player. The chain has four stages, with Part4_saved in
    /// place of parts 4 and 5. Part 3 receives false here instead of true. Speeds run 2, 2, 1.5, 1,
    /// and it ends without sad, victory or orb effects.
    /// </summary>
    private void playGoalSaveAnimation(bool isFlipped)
    {
        PlayerController winnerController = duelResult == DuelResult.Win
                    ? GameManager.Instance.PlayersController.CurrentOpponents[0]
                    : GameManager.Instance.PlayersController.CurrentPlayers[0];

        PlayerController looserController = duelResult == DuelResult.Win
                    ? GameManager.Instance.PlayersController.CurrentPlayers[0]
                    : GameManager.Instance.PlayersController.CurrentOpponents[0];

        GoalAnimationPart1.SetupSkeleton(winnerController.Skeleton, winnerController.Entity.Gender == GenderType.Female);
        GoalAnimationPart3.SetupSkeleton(looserController.Skeleton, looserController.Entity.Gender == GenderType.Female);
        GoalAnimationPart5.SetupSkeleton(looserController.Skeleton, looserController.Entity.Gender == GenderType.Female);

        if (isFlipped)
        {
            GoalAnimationPart1.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart2.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart3.gameObject.transform.localScale = new Vector3(-1, 1, 1);
            GoalAnimationPart4_saved.gameObject.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            GoalAnimationPart1.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart2.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart3.gameObject.transform.localScale = new Vector3(1, 1, 1);
            GoalAnimationPart4_saved.gameObject.transform.localScale = new Vector3(1, 1, 1);
        }

        GameManager.Instance.BallController.SetBallOnGoalPosition();

        Time.timeScale = 2f;

        GoalAnimationPart1.gameObject.SetActive(true);
        GoalAnimationPart1.Play(() =>
        {
            Time.timeScale = 2f;

            GoalAnimationPart2.gameObject.SetActive(true);
            GoalAnimationPart2.Play(() =>
            {
                Time.timeScale = 1.5f;

                GoalAnimationPart3.gameObject.SetActive(true);
                GoalAnimationPart3.Play(() =>
                {
                    Time.timeScale = 1f;

                    GoalAnimationPart4_saved.gameObject.SetActive(true);
                    GoalAnimationPart4_saved.Play(() =>
                    {
                        Stop();
                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    });
                }, false);
            });
        });
    }

    /// <summary>
    /// Deactivates every part, including parts the current run did not use, and then this object
    /// itself. The final call undoes the faster time scales set by the goal chains.
    /// </summary>
    public void Stop()
    {
        PlayersAnimationController.gameObject.SetActive(false);

        GoalAnimationPart1.gameObject.SetActive(false);
        GoalAnimationPart2.gameObject.SetActive(false);
        GoalAnimationPart3.gameObject.SetActive(false);
        GoalAnimationPart4.gameObject.SetActive(false);
        GoalAnimationPart4_saved.gameObject.SetActive(false);
        GoalAnimationPart5.gameObject.SetActive(false);
        gameObject.SetActive(false);

        SharedManager.Instance.ChangeTimeScale(1, 0.1f);
    }
}
