/*
 * Runs one match as a scene singleton that other components reach through the static Instance. It
 * holds references to the scene's controllers and the shared match state: pitch position, scores,
 * current half, power values and duel result. Start calls CreateGame, which resets state in
 * GameBaseInit and starts the coin toss. Each later phase (first half, second half, match end,
 * then the move to the map scene) starts from a callback or a Utils.WaitForSecondsUtils delay set
 * by the phase before it, not from a direct call. HandleDuelResult turns power and stamina into a
 * duel result, and DoGoal updates the score and restarts play from the centre. PauseGame and
 * ResumeGame swap the back-button handler and Time.timeScale between them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameManager : MonoBehaviour {
  /// <summary>
  /// Read by GameBaseInit only when UseSharedManagerFormation is false; a null or empty value makes
  /// PrepareFormations load the bundled default opponent formation instead.
  /// </summary>
  public static string OpponentJSONData = string.Empty;
  /// <summary>
  /// Set by the first Awake only, so a second GameManager in the scene keeps running while Instance
  /// still points to the first.
  /// </summary>
  private static GameManager _instance;

  public static GameManager Instance {
    get {
      return _instance;
    }
  }

  /// <summary>
  /// Indexes the three-entry referee and dialog position arrays and selects the supporters idle
  /// sound, so it must stay between 0 and 2.
  /// </summary>
  public static int TemporaryCurrentStadiumIndex = 0;

  [SerializeField]
  public BackgroundController  Background;

  [SerializeField]
  public AnimationController  AnimationController;

  [SerializeField]
  public BallController BallController;

  [SerializeField]
  public IngameAnimationController  PitchAnimationController;

  [SerializeField]
  public MapProgressAnimationController MapProgressController;

  [SerializeField]
  public PlayersController PlayersController;

  [SerializeField]
  public ScoreBoardController ScoreBoardController;

  [SerializeField]
  public CoinsController CoinsController;
  [SerializeField]
  public tk2dSprite[] CoinsShadows;

  [SerializeField]
  public MatchTimerController MatchTimer;

  [SerializeField]
  public PopupController PausePopup;

  [SerializeField]
  public GameMessageController ScreenMessage;

  [SerializeField]
  public GameMessageController ComboResultMessage;

  [SerializeField]
  public GameMessageController KickOffMessage;

  [SerializeField]
  public PassiveSkillAnimationController PassiveSkillAnimController;

  [SerializeField]
  public PowerupAnimationsController PowerupsAnimationController;

  [SerializeField]
  public OpponentMoveAnimationController OpponentMovesAnimationController;

  [SerializeField]
  public PowerupHUDController PowerupHUD;

  [SerializeField]
  public tk2dBaseSprite Referee;

  [SerializeField]
  public tk2dBaseSprite RefereeShadow;

  [SerializeField]
  public GameObject RefereeDialogBox;

  [SerializeField]
  public tk2dTextMesh RefereeDialogBoxText;

  /// <summary>
  /// Whatever value is serialized, GameBaseInit overwrites it from the map objectives; when true
  /// the match is one timed period with no half-time.
  /// </summary>
  [SerializeField]
  public bool IsQuickMatch;

  [SerializeField]
  public GameObject LayerBackground;

  [SerializeField]
  public GameObject LayerMatchProgress;

  /// <summary>
  /// SetVerticallyPosition reads elements 0 and 1, so this array needs at least two entries.
  /// </summary>
  [SerializeField]
  public GameObject[] ObjectivesObjects = new GameObject[2];

  /// <summary>
  /// ObjectiveDots, ObjectiveDescription and ObjectiveStatusIcon are indexed together by
  /// ShowObjectives, so each needs at least as many entries as there are map objectives.
  /// </summary>
  [SerializeField]
  public tk2dSprite[] ObjectiveDots;

  [SerializeField]
  public tk2dTextMesh[] ObjectiveDescription;

  [SerializeField]
  public tk2dSprite[] ObjectiveStatusIcon;

  [SerializeField]
  public tk2dBaseSprite ObjectivesBackground;

  [SerializeField]
  public GameObject SurrenderButton;

  private int _newPitchPosition;
  /// <summary>
  /// The change event fires only when the stored value actually changes, so setting the same
  /// position twice raises it once.
  /// </summary>
  public int NewPitchPosition {
    get {
      return _newPitchPosition;
    }
    set {
      if (_newPitchPosition != value) {
        _newPitchPosition = value;
        if (OnPitchPositionChanged != null) {
          OnPitchPositionChanged();
        }
      }
    }
  }

  /// <summary>
  /// Positions at or below 0 and at or above 5 count as goal areas (see IsGoalOpportunity);
  /// GameBaseInit starts at 3 and kick-offs move to 2.
  /// </summary>
  public int PreviousPitchPosition;
  public int CurrentPitchPosition;
  public int CurrentPlayerScore;
  public int CurrentOpponentScore;
  /// <summary>
  /// Global scores only grow, by the positive deltas seen in SetScore; Current scores are what the
  /// scoreboard shows.
  /// </summary>
  public int GlobalPlayerScore;
  public int GlobalOpponentScore;
  public int CurrentHalf;

  private bool _isGamePaused;
  public bool IsMatchFinished;
  public bool IsMatchStarted;
  private bool _isGoalScored;

  /// <summary>
  /// Chooses which PrepareFormations overload GameBaseInit uses: the stored opponent formation, or
  /// one parsed from OpponentJSONData.
  /// </summary>
  public static bool UseSharedManagerFormation;

  private int _currentPower;
  public int CurrentPower {
    get {
      return _currentPower;
    }
    set {
      _currentPower = value;
    }
  }

  private int _currentOpponentPower;
  public int CurrentOpponentPower {
    get {
      return _currentOpponentPower;
    }
    set {
      _currentOpponentPower = value;
    }
  }

  public int CurrentTurn;

  public bool IsCurrentStaminaRegeneration;
  public bool IsCurrentStaminaRegenerationPlayer;
  public int PlayerStaminaRegenerationPower;
  public bool IsPlayerPowerHigher;

  public int PlayerSpecialSkillUsedCounter;

  /// <summary>
  /// Raised once at the end of every HandleDuelResult call, after the caller's own callback has
  /// run.
  /// </summary>
  private event Action duelResultFinishedEvent;
  public event Action OnPitchPositionChanged;

  public DuelResult CurrentDuelResult;

  public bool IsSecondHalf {
    get {
      return CurrentHalf == 2;
    }
  }

  /// <summary>
  /// Possession is read from the ball's world x: zero or negative means the player holds the ball,
  /// so a ball exactly at x = 0 counts as the player's.
  /// </summary>
  public bool IsPlayerInPossessionOfBall {
    get {
      return BallController.Ball.transform.position.x > 0f ? false : true;
    }
  }

  public bool IsWhileSpecialCaseFinishMatch;
  public bool ForcedChangePossessionOfBall;
  public bool ForcedChangePossessionOfBallAfterAnimation;

  /// <summary>
  /// Used once: GameBaseInit starts the match at 1-0 for the player and then clears this flag.
  /// </summary>
  public static bool IsForcedWinningScore;

  /// <summary>
  /// Records whether Time.timeScale was already about zero when the pause popup opened, so
  /// ResumeGame does not force it back to 1.
  /// </summary>
  private bool _TimeScaleChangedInTutorial = false;

  /// <summary>
  /// Pool of idle animations that are drawn without replacement by GetIdleStateForPlayer.
  /// </summary>
  public List<PlayerAnimations> AvailableIdles = new List<PlayerAnimations>();
  /// <summary>
  /// Each referee and dialog position array has one entry per stadium, indexed by
  /// TemporaryCurrentStadiumIndex.
  /// </summary>
  private float[] refereeInitialPosition = new float[] { 91f, 90f, 90f };
  private float[] refereeFlipedXPosition = new float[] { 88f, 86f, 86f };
  private float[] refereeInitialPositionY = new float[] { -33.62858f, -33.62858f, -33.62858f };
  private Vector3[] dialogBoxPositions = new Vector3[]{
    new Vector3(100f, -28.51858f, 2f),
    new Vector3(99f, -28.51858f, 2f),
    new Vector3(98f, -28.51858f, 2f)
  };

  private Vector3[] dialogFlippedBoxPositions = new Vector3[]{
    new Vector3(100f, -28.51858f, 2f),
    new Vector3(99f, -28.51858f, 2f),
    new Vector3(98f, -28.51858f, 2f)
  };

  /// <summary>
  /// Local Y values for the objective rows: one centred row, or a top row and a bottom row.
  /// </summary>
  private float centeredTextPositionY = -0.4f;
  private float topTextPosityonY = 0.6f;
  private float bottomTextPositionY = -1.4f;

  /// <summary>
  /// The first instance wins; a later instance returns early and never replaces _instance.
  /// </summary>
  void Awake() {
    if(_instance != null) {
      return;
    }

    _instance = this;
  }

  /// <summary>
  /// Actions added here run after each duel result is computed; callers must unsubscribe
  /// themselves, because nothing here clears the list.
  /// </summary>
  public void SubscribeToDuelResultFinishedEvent(Action action) {
    duelResultFinishedEvent += action;
  }

  public void UnSubscribeToDuelResultFinishedEvent(Action action) {
    duelResultFinishedEvent -= action;
  }

  /// <summary>
  /// The null check stops an empty invocation list from throwing.
  /// </summary>
  private void DuelResultFinishedEvent() {
    if(duelResultFinishedEvent != null) {
      duelResultFinishedEvent();
    }
  }

  /// <summary>
  /// Resets the counters, then builds the game with field rescaling, and only then makes the back
  /// button pause the game. After that it zeroes the per-match statistics in SharedManager and
  /// names the screen: tournament takes priority over PVP, and otherwise the map ID is appended
  /// (map 4 gives "Match4").
  /// </summary>
  void Start() {
    PlayerSpecialSkillUsedCounter = 0;

    GlobalPlayerScore = 0;
    GlobalOpponentScore = 0;

    CreateGame(true);
    BackButtonManager.Instance.OnBackButton = PauseGame;

    CurrentTurn = 0;

    SharedManager.Instance.DamageDealtByMe = 0;
    SharedManager.Instance.DamageDealtByOpponent = 0;
    SharedManager.Instance.DuelsWonByMe = 0;
    SharedManager.Instance.DuelsWonByOpponent = 0;
    SharedManager.Instance.LongestOrbChain = 0;

    if(SharedManager.Instance.IsCurrentGameTournament) {
      PopupsManager.Instance.UpdateCurrentScreen("TournamentMatch");
    } else if(SharedManager.Instance.IsCurrentGamePVP) {
      PopupsManager.Instance.UpdateCurrentScreen("PVPMatch");
    } else {
      PopupsManager.Instance.UpdateCurrentScreen("Match" + SharedManager.Instance.CurrentMapData.ID);
    }
  }

  //Idle State Cycling
  public void ResetIdleStatesForPlayers(){
    // Refills the pool with the five idle animations; the same call replaces any leftover entries.
    AvailableIdles = new List<PlayerAnimations>();
    AvailableIdles.Add(PlayerAnimations.Idle_0);
    AvailableIdles.Add(PlayerAnimations.Idle_3);
    AvailableIdles.Add(PlayerAnimations.Idle_4);
    AvailableIdles.Add(PlayerAnimations.Idle_4_1);
    AvailableIdles.Add(PlayerAnimations.Idle_4_2);
  }

  /// <summary>
  /// Draws a random idle without replacement and refills the pool when it is empty, so five calls
  /// in a row return five different idles before any can repeat. Random.Range with int arguments
  /// excludes the upper bound, so every index drawn is valid.
  /// </summary>
  public PlayerAnimations GetIdleStateForPlayer() {
    if(AvailableIdles.Count == 0){
      ResetIdleStatesForPlayers();
    }

    PlayerAnimations currentIddleAnimation = AvailableIdles[UnityEngine.Random.Range(0 , AvailableIdles.Count)];
    AvailableIdles.Remove(currentIddleAnimation);

    return currentIddleAnimation;
  }

  /// <summary>
  /// Keyboard shortcuts checked every frame: 1 and 2 set Time.timeScale to 1 and 5, P shows the
  /// referee dialog, Q shows it with a 2-second auto-hide, and R hides it.
  /// </summary>
  void Update() {
    if(Input.GetKeyDown(KeyCode.Alpha1)) {
      Time.timeScale = 1;
    } else if(Input.GetKeyDown(KeyCode.Alpha2)) {
      Time.timeScale = 5;
    }
    else if(Input.GetKeyDown(KeyCode.P)) {
      ShowRefereeDialogBox("TEST BAWA TEST");
    }
    else if(Input.GetKeyDown(KeyCode.R)) {
      HideRefereeDialogBox();
    }
    else if(Input.GetKeyDown(KeyCode.Q)) {
      ShowRefereeDialogBox("TEST BAWA TEST",2f);
    }
  }

  /// <summary>
  /// Puts the referee back to full opacity, unflipped, with the first sprite and the stadium's
  /// start position. The shadow goes to x = -1.5, which matches the unflipped branch of
  /// FlipReferee, and the dialog box is hidden.
  /// </summary>
  public void ResetReferee(){
    Referee.FlipX = false;
    Referee.color = new Color(1f, 1f, 1f, 1f);
    Referee.SetSprite("free_kick_referee_1");
    Referee.transform.localPosition = new Vector3(refereeInitialPosition[TemporaryCurrentStadiumIndex], refereeInitialPositionY[TemporaryCurrentStadiumIndex], Referee.transform.localPosition.z);

    RefereeDialogBox.transform.localPosition = dialogBoxPositions[TemporaryCurrentStadiumIndex];

    RefereeShadow.color = new Color(1f, 1f, 1f, 1f);
    RefereeShadow.SetSprite("ref_shadow");
    RefereeShadow.transform.localPosition = new Vector3(-1.5f, RefereeShadow.transform.localPosition.y, RefereeShadow.transform.localPosition.z);

    RefereeDialogBox.SetActive(false);
  }

  /// <summary>
  /// Fades the referee and the shadow to alpha 1 over 0.15 s; only the referee's fade carries the
  /// callback.
  /// </summary>
  public void ShowReferee(Action callback = null){
    Referee.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(Referee, 1f, 0.15f, callback);
    RefereeShadow.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(RefereeShadow, 1f, 0.15f);
  }

  /// <summary>
  /// The text is set at once, but the box appears only after the fade-in finishes. A timeToHide of
  /// zero or less (the default is -1) keeps the box up until HideRefereeDialogBox is called.
  /// </summary>
  public void ShowRefereeDialogBox(string text,float timeToHide = -1.0f){
    RefereeDialogBoxText.text = text;
    ShowReferee(
      ()=>{
        RefereeDialogBox.SetActive(true);
        if(timeToHide > 0.0f){
          Utils.WaitForSecondsUtils(this,timeToHide,
            ()=>{
              HideRefereeDialogBox();
            }
          );
        }
      }
    );
  }

  /// <summary>
  /// A fully transparent referee means the referee is off screen, so it fades in and hides again
  /// after 2 s. Any alpha above zero, including partway through a fade-out, shows the box at once
  /// with no auto-hide.
  /// </summary>
  public void ShowDialogBox(string text){
    if(Referee.color.a <= 0.0f){
      ShowRefereeDialogBox(text,2f);
    }else{
      RefereeDialogBoxText.text = text;
      RefereeDialogBox.SetActive(true);
    }
  }


  public void HideRefereeDialogBox(){
    RefereeDialogBox.SetActive(false);
    HideReferee();
  }

  /// <summary>
  /// Flipping moves the referee to the flipped X and the shadow to +1.5; unflipping moves them to
  /// the start X and -1.5. Both dialog-position arrays hold the same values, so the box stays in
  /// place either way.
  /// </summary>
  public void FlipReferee(bool flip = true){
    if(flip == true){
      Referee.FlipX = true;
      Referee.transform.localPosition = new Vector3(refereeFlipedXPosition[TemporaryCurrentStadiumIndex],refereeInitialPositionY[TemporaryCurrentStadiumIndex], Referee.transform.localPosition.z);
      RefereeShadow.transform.localPosition = new Vector3(1.5f, RefereeShadow.transform.localPosition.y, RefereeShadow.transform.localPosition.z);
      RefereeDialogBox.transform.localPosition = dialogFlippedBoxPositions[TemporaryCurrentStadiumIndex];
    }else{
      Referee.FlipX = false;
      Referee.transform.localPosition = new Vector3(refereeInitialPosition[TemporaryCurrentStadiumIndex],refereeInitialPositionY[TemporaryCurrentStadiumIndex], Referee.transform.localPosition.z);
      RefereeShadow.transform.localPosition = new Vector3(-1.5f, RefereeShadow.transform.localPosition.y, RefereeShadow.transform.localPosition.z);
      RefereeDialogBox.transform.localPosition = dialogBoxPositions[TemporaryCurrentStadiumIndex];
    }
  }

  /// <summary>
  /// Fades out over 0.5 s; the box is hidden at once so that it does not linger while the referee
  /// fades.
  /// </summary>
  public void HideReferee(){
    RefereeDialogBox.SetActive(false);
    Referee.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(Referee, 0f, 0.5f);
    RefereeShadow.GetComponent<SpriteAlphaAnimator>().ChangeAlpha(RefereeShadow, 0f, 0.5f);
  }

  /// <summary>
  /// Always auto-hides the message, with a 0.5 s timing.
  /// </summary>
  public void ShowMessage(string _text, Action callback = null, float size = 1.65f) {
    ScreenMessage.ShowMessage(_text, callback, true, 0.5f, size);
  }

  /// <summary>
  /// _won picks the player-starts or opponent-starts text. The initial announcement delays the
  /// voice clip by 0.5 s and the callback by 1 s. A later kick-off first calls increaseTimeByTurn
  /// on the timer, plays the voice at once, and faces the referee: unflipped when the player
  /// starts, flipped when the opponent does. It then runs the callback after 2 s.
  /// </summary>
  public void ShowMessageBasingOnResult(bool _won, Action callback, bool isInitial = false) {
    if(isInitial == true){
      string _text = (_won == true) ? Localization.Localize("ID_LABEL_PLAYER_STARTS") : Localization.Localize("ID_LABEL_OPPONENT_STARTS");

      if(_won == true){
        Utils.WaitForSecondsUtils(this, 0.5f, delegate {
          AudioManager.Instance.PlaySFX(SoundEffects.VOCYourKickOff);
        });
      }else{
        Utils.WaitForSecondsUtils(this, 0.5f, delegate {
          AudioManager.Instance.PlaySFX(SoundEffects.VOCOpponentsKickOff);
        });
      }

      ShowDialogBox(_text);
      if(callback != null){
        Utils.WaitForSecondsUtils(this, 1.0f,callback);
      }
      return;
    }else{
      MatchTimer.increaseTimeByTurn();
      string _text = (_won == true) ? Localization.Localize("ID_LABEL_PLAYER_STARTS") : Localization.Localize("ID_LABEL_OPPONENT_STARTS");
      if(_won == true){
        AudioManager.Instance.PlaySFX(SoundEffects.VOCYourKickOff);
        FlipReferee(false);
      }else{
        AudioManager.Instance.PlaySFX(SoundEffects.VOCOpponentsKickOff);
        FlipReferee(true);
      }

      ShowDialogBox(_text);
      if(callback != null){
        Utils.WaitForSecondsUtils(this, 2.0f,callback);
      }
    }
  }

  /// <summary>
  /// The text colour follows the pitch-position type passed in, through GameGlobals.
  /// </summary>
  public void ShowComboResultMessage(string _text, PitchPosition type, Action callback = null, bool hide = true, float time = 0.5f) {
    ComboResultMessage.Text.color = GameGlobals.GetColorBasingOnPlayerType(type);
    ComboResultMessage.ShowMessage(_text, callback, hide, time, 1.65f);
  }

  /// <summary>
  /// All four conditions must hold: a streak of at least 5 in the player's orb colour, a defending
  /// opponent, more power than the opponent, and a power gap that uses up the opponent's stamina.
  /// Example: power 12 against 8 with stamina 4 gives 4 - 4 = 0, so the result is true; with
  /// stamina 5 it is false.
  /// </summary>
  public bool IsReadyToPassDefenderForAGoal() {
      return OrbsManager.Instance.LastColorsInComboStreak[(int)GameGlobals.PitchPositionToOrbColor(Instance.PlayersController.PlayerType)] >= 5 &&
             Instance.PlayersController.OpponentType == PitchPosition.Defending && CurrentPower > Instance.PlayersController.OpponentPowerValue &&
             !(Instance.PlayersController.OpponentCurrentStamina - Math.Abs(CurrentPower - Instance.PlayersController.OpponentPowerValue) > 0);
  }

  public bool IsReadyToShowSpecialBackground() {
    return OrbsManager.Instance.LastColorsInComboStreak[(int)GameGlobals.PitchPositionToOrbColor(Instance.PlayersController.PlayerType)] >= 5;
  }

  /// <summary>
  /// IsAgainstGoalkeeper checks the previous position and IsGoalOpportunity checks the current one;
  /// both treat 0 or less and 5 or more as the goal ends.
  /// </summary>
  public bool IsAgainstGoalkeeper() {
    return PreviousPitchPosition <= 0 || PreviousPitchPosition >= 5;
  }

  public bool IsGoalOpportunity() {
    return CurrentPitchPosition <= 0 || CurrentPitchPosition >= 5;
  }

  /// <summary>
  /// A tie counts for whichever side faces the goalkeeper: 7 against 7 with the opponent
  /// goalkeeping returns true.
  /// </summary>
  public bool IsReadyToDoGoal() {
    return (CurrentPower - CurrentOpponentPower >= 0 && Instance.PlayersController.OpponentType == PitchPosition.Goalkeeping) ||
      (CurrentOpponentPower - CurrentPower >= 0 && Instance.PlayersController.PlayerType == PitchPosition.Goalkeeping);
  }

  /// <summary>
  /// While the initial tutorial is unfinished, the tutorial builds the game instead, and this
  /// returns before GameBaseInit, the coin toss and the match counters. Otherwise it starts the
  /// match and records the real-time start.
  /// </summary>
  public void CreateGame(bool _rescaleField = false) {
    ScoreBoardController.SetOpponentName();

    AchievementsManager.Instance.HandleAchievementsOnMatchStart();

    if (!TutorialManager.Instance.IsInitialTutorialCompleted) {
      TutorialManager.Instance.CreateGameTutorial();
      return;
    }

    GameBaseInit(_rescaleField);

    Background.StartFirstAnimation();
    CoinTossState();

    ++ParametersManager.Instance.MatchesPlayed;
    ++ParametersManager.Instance.MatchesPlayedSinceLastAd;
    ParametersManager.Instance.CurrentMatchTimeStart = Time.realtimeSinceStartup;
    SwrveManager.Instance.ReportMatchStart();
  }

  /// <summary>
  /// Shows the coin shadows and plays the voice after 1 s. CoinsController gets two callbacks: one
  /// with the toss result and one for when a coin is selected.
  /// </summary>
  public void CoinTossState() {
    ActivateCoinsShadows();
    Utils.WaitForSecondsUtils(this, 1.0f, delegate {
      AudioManager.Instance.PlaySFX(SoundEffects.VOCHeadsOrTails);
    });
    CoinsController.Show((bool result) => AfterCoinTossPrepareState(result), () => AfterCoinTossSelected());
  }

  /// <summary>
  /// Waits 1 s and whistles, then waits another 1 s and disables the orbs. Losing the toss moves
  /// the pitch from the initial 3 to 2 before the background swipes there, and the first half is
  /// prepared only after that swipe ends.
  /// </summary>
  public void AfterCoinTossPrepareState(bool coinTossResult) {
    Utils.WaitForSecondsUtils(this, 1.0f, delegate {
      AudioManager.Instance.PlayWhistle();
      Utils.WaitForSecondsUtils(this, 1.0f, delegate {
        OrbsManager.Instance.TurnOffAvailability(true, true);
        Instance.HideReferee();
        if (!coinTossResult) {
          CurrentPitchPosition = 2;
          NewPitchPosition = CurrentPitchPosition;
        }

        Background.SwipeToCurrentPositionWithAnimation(delegate {
          FirstHalfPrepareState();
        });
      });
    });
  }
  #region Coin toss shadows methods
  private void ActivateCoinsShadows() {
      for (int i = 0; i < CoinsShadows.Length; i++) {
          CoinsShadows[i].gameObject.SetActive(true);
      }
  }

  /// <summary>
  /// Tweens alpha from 1 to 0 over 1.5 s, ignoring time scale, so it still runs while the game is
  /// paused. iTween calls updateShadowAlpha by its name string, so renaming that method breaks the
  /// fade.
  /// </summary>
  private void HideCoinsShadows() {
    iTween.ValueTo(gameObject, iTween.Hash(
              "isLocal", true,
              "time", 1.5f,
              "ignoretimescale", true,
              "from", 1f,
              "to", 0f,
              "onupdatetarget", gameObject,
              "onupdate", "updateShadowAlpha"
    ));
  }
  #endregion
  /// <summary>
  /// Runs when a coin is picked: stops the opening background animation and starts fading the
  /// shadows.
  /// </summary>
  private void AfterCoinTossSelected(){
    if (GameGlobals.IsDebugBuild) {
      Debug.LogWarning("Coin selected");
    }
    Background.StopFirstAnimation();
    HideCoinsShadows();
  }

  /// <summary>
  /// Keeps each shadow's RGB and replaces only the alpha with the tweened value.
  /// </summary>
  private void updateShadowAlpha(float value) {
    for (int i = 0; i < CoinsShadows.Length; i++) {
      CoinsShadows[i].color = new Color(CoinsShadows[i].color.r, CoinsShadows[i].color.g, CoinsShadows[i].color.b, value);
    }
  }

  /// <summary>
  /// The board is prepared with the tutorial's preset layout, if any, and the half's timer starts
  /// from its callback. Players spawn at the same time instead of waiting for the board.
  /// </summary>
  public void FirstHalfPrepareState() {
    IsMatchStarted = true;
    OrbsManager.Instance.PrepareBoard(delegate {
      FirstHalfStartAndGiveControlToOrbsManagerState();
    }, true, TutorialManager.Instance.SpecificPrePositionnedBoard());
    SpawnInitialPlayers(true);
  }

  /// <summary>
  /// When time runs out, a quick match ends here, while a normal match goes on to half-time.
  /// </summary>
  public void FirstHalfStartAndGiveControlToOrbsManagerState() {
    MatchTimer.SetMatchTime(Constants.MatchHalfTime, delegate {
      if (IsQuickMatch) {
        MatchFinishedState();
      }
      else {
        FirstHalfFinishedState();
      }
    }, IsQuickMatch);
  }

  public void FirstHalfFinishedState() {
    BallController.Reset();
    MatchTimer.ToggleExtraTime(false);
    SecondHalfPrepareState();
  }

  /// <summary>
  /// The timeline runs from half-time: the background flips, the referee is reset with its second
  /// sprite, and the half-time message shows. At 2 s the second-half message shows and an
  /// interstitial may appear. At 3 s InitGameFromCenter restarts play, and if the player kicked off
  /// the first half, _lose is false, which selects the opponent-starts message. Once play restarts,
  /// the map progress shows for 2 s and the board is prepared after 1 s before the timer starts.
  /// </summary>
  public void SecondHalfPrepareState() {
    CurrentHalf = 2;
    HintManager.Instance.RemoveHint();
    AudioManager.Instance.PlayWhistle();
    OrbsManager.Instance.TurnOffAvailability(true, true);
    Background.SetFlipX(true);
    ResetReferee();
    ShowDialogBox(Localization.Localize("ID_LABEL_HALFTIME"));
    AudioManager.Instance.PlaySFX(SoundEffects.VOCHalfTime);

    Instance.Referee.SetSprite("free_kick_referee_2");

    if (CoinsController.IsPlayerStarted){
      Instance.FlipReferee(true);
    }

    Background.SetOnCenterPositionWithAnimation(null);

    HandleHalfSwipe();
    Utils.WaitForSecondsUtils(this, 2.0f, delegate {
      ShowDialogBox(Localization.Localize("ID_LABEL_SECOND_HALF_MESSAGE"));
      AudioManager.Instance.PlayWhistle();

      AdsManager.Instance.ConsiderShowingInterstitial(false);

      Utils.WaitForSecondsUtils(this, 1.0f, delegate {
        InitGameFromCenter(!CoinsController.IsPlayerStarted,CoinsController.IsPlayerStarted, delegate {
          MapProgressController.Play(false, true);

          Utils.WaitForSecondsUtils(this, 2.0f, delegate {
            MapProgressController.Hide();
          });

          Utils.WaitForSecondsUtils(this, 1.0f, delegate {
            OrbsManager.Instance.PrepareBoard(delegate {
              SecondHalfStartAndGiveControlToOrbsManagerState();
            });
          });
        });
      });
    });
  }

  /// <summary>
  /// The second half has no extra branch: running out of time always ends the match.
  /// </summary>
  public void SecondHalfStartAndGiveControlToOrbsManagerState() {
    MatchTimer.SetMatchTime(Constants.MatchHalfTime, delegate {
      MatchFinishedState();
    });
  }

  /// <summary>
  /// A quick match centres the background with an animation and continues when it finishes;
  /// otherwise the background snaps to the centre and the match ends at once.
  /// </summary>
  public void MatchFinishedState() {
    AudioManager.Instance.PlaySFX("MatchFinished");
    AudioManager.Instance.PlaySFX(SoundEffects.VOCFinalWhistle);
    OrbsManager.Instance.TurnOffAvailability(true, true);
    HintManager.Instance.RemoveHint();

    if (IsQuickMatch) {
      Background.SetOnCenterPositionWithAnimation(delegate {
        matchFinishedStateAfterCentering();
      });
    }
    else {
      Background.SetOnCenterPosition();
      matchFinishedStateAfterCentering();
    }
  }

  /// <summary>
  /// Marks the match finished before the 2 s delay, so pausing is already blocked while the end
  /// message shows.
  /// </summary>
  private void matchFinishedStateAfterCentering() {
    Debug.Log("matchFinishedStateAfterCentering");
    ShowRefereeDialogBox(Localization.Localize("ID_LABEL_MATCH_END"));
    IsMatchFinished = true;
    Utils.WaitForSecondsUtils(this, 2.0f, delegate {
      MatchFinished();
    });
  }

  /// <summary>
  /// Handles the result of the last duel.
  /// </summary>
  /// <param name="callback">Callback.</param>
  public void HandleDuelResult(Action<DuelResult, int, bool> callback) {
    // The opponent's power is its primary plus its secondary value, while the player's is the
    // power built up this turn.
    int myPower = CurrentPower;
    int opponentPower = PlayersController.OpponentPowerValue + PlayersController.OpponentSecondaryPowerValue;

    // With no power built up, the player falls back to a quarter of the primary value, or a
    // quarter of the secondary value if that is nonzero and not larger. Integer division rounds
    // down: primary 10 and secondary 6 give 6 / 4 = 1.
    if(myPower <= 0) {
      if(Instance.PlayersController.PlayerSecondaryPowerValue == 0) {
        myPower = Instance.PlayersController.PlayerPowerValue;
      } else {
        if(Instance.PlayersController.PlayerSecondaryPowerValue <= Instance.PlayersController.PlayerPowerValue) {
          myPower = Instance.PlayersController.PlayerSecondaryPowerValue;
        } else {
          myPower = Instance.PlayersController.PlayerPowerValue;
        }
      }
      myPower /= 4;
    }

    // The power gap is the damage compared with the weaker side's stamina. Example: 9 against 5
    // with opponent stamina 4 gives 4 - 4 = 0, so Win; with stamina 6 the result is DecreaseLife.
    int draw = Math.Abs(myPower - opponentPower);

    // A tie leaves mIsLose false and gives Spare with a gap of 0.
    var mIsLose = false;
    if(myPower > opponentPower) {
      if((PlayersController.OpponentCurrentStamina - draw) <= 0) {
        CurrentDuelResult = DuelResult.Win;
      } else {
        CurrentDuelResult = DuelResult.DecreaseLife;
      }
      mIsLose = false;
    } else if(myPower < opponentPower) {
      if((PlayersController.PlayerCurrentStamina - draw) <= 0) {
        CurrentDuelResult = DuelResult.Lose;
      } else {
        CurrentDuelResult = DuelResult.DecreaseLife;
      }
      mIsLose = true;
    } else {
      CurrentDuelResult = DuelResult.Spare;
    }

    // The caller's callback runs before the subscribers, so it sees CurrentDuelResult first.
    if(callback != null) {
      callback(CurrentDuelResult, draw, mIsLose);
    }

    DuelResultFinishedEvent();
  }

  public DuelResult GetLastDuelResult() {
    return CurrentDuelResult;
  }

  /// <summary>
  /// Forces LayerBackground's X scale to be positive and keeps Y and Z; calling it again changes
  /// nothing.
  /// </summary>
  public void HandleHalfSwipe() {
    LayerBackground.transform.localScale = new Vector3(LayerBackground.transform.localScale.x > 0 ? LayerBackground.transform.localScale.x : -LayerBackground.transform.localScale.x, LayerBackground.transform.localScale.y, LayerBackground.transform.localScale.z);
  }

  /// <summary>
  /// Only rising scores feed the global totals, and the player's side is checked first. From 1-0,
  /// SetScore(2,0) adds 1 to GlobalPlayerScore. Lowering a score, as the 0-0 reset in GameBaseInit
  /// does, leaves both totals unchanged.
  /// </summary>
  public void SetScore(int playerScore, int opponentScore) {
    if(playerScore > CurrentPlayerScore) {
      GlobalPlayerScore += playerScore - CurrentPlayerScore;
    } else if(opponentScore > CurrentOpponentScore) {
      GlobalOpponentScore += opponentScore - CurrentOpponentScore;
    }

    CurrentPlayerScore = playerScore;
    CurrentOpponentScore = opponentScore;

    ScoreBoardController.SetScore(playerScore, opponentScore);
  }

  public bool CheckIfGoal(int pitchPosition) {
    return Background.CheckIfGoal(pitchPosition);
  }

  public bool CheckIfOurGoalkeeper(int pitchPosition) {
    return Background.CheckIfOurGoalkeeper(pitchPosition);
  }

  public void NoGoal() {
    _isGoalScored = false;
  }
  /// <summary>
  /// The flag makes this run once until GameBaseInit or InitGameFromCenter clears it. The ball
  /// idles and fades to alpha 0, then its target alpha is set back to 1 for the next fade.
  /// Possession is forced to change only after the players are removed.
  /// </summary>
  public void SpecialCaseFinishHalf(){
    if(IsWhileSpecialCaseFinishMatch == false){
      IsWhileSpecialCaseFinishMatch = true;
      OrbsManager.Instance.TurnOffAvailability(true,true);
      BallController.Ball.SetAnimation(BallAnimations.idle_ball, true, 0.25f);
      BallController.Ball.Sprite.GetComponent<ShowWithAlpha>().DestinationAlpha = 0f;
      BallController.Ball.Sprite.GetComponent<ShowWithAlpha>().Play(
        ()=>{
          BallController.Ball.Sprite.GetComponent<ShowWithAlpha>().DestinationAlpha = 1f;
        }
      );
      PlayersController.RemovePlayers(
        ()=>{
          Instance.ForcedChangePossessionOfBall = true;

        }, false
      );
    }
  }


  /// <summary>
  /// After the background's goal animation, the scorer gets one point: isAI means the opponent
  /// scored. The wait is the victory animation's length, but never less than 0.5 s.
  /// </summary>
  public void DoGoal(Action callback, bool isAI) {
    _isGoalScored = true;
    Background.DoGoal(delegate {
      if(isAI) {
        Instance.SetScore(Instance.CurrentPlayerScore, Instance.CurrentOpponentScore + 1);
      } else {
        Instance.SetScore(Instance.CurrentPlayerScore + 1, Instance.CurrentOpponentScore);
      }

      AchievementsManager.Instance.HandleAchievementsAfterGoal(!isAI);

      AudioManager.Instance.FadeBetweenMusicTracks(SoundEffects.GameplayMusic, 1f, 1f);

      float delay = Instance.AnimationController.LastVictoryAnimationLength;
      if (delay < 0.5f) {
        delay = 0.5f;
      }

      Utils.WaitForSecondsUtils(this, delay, delegate {
        // With time left, the board is rebuilt and play restarts from the centre. When the AI
        // scored, _lose is true and the background returns to its initial position; when the
        // player scored, the pitch moves to 2. With no time left, only the possession flag is set
        // and the callback runs at once.
        if (Instance.MatchTimer.IsAnyTimeLeftForNewAction()) {
          OrbsManager.Instance.PrepareBoard();
          PlayersController.RemovePlayers(delegate {
            InitGameFromCenter(isAI,!isAI,delegate {
              if (callback != null) {
                callback();
              }
            });
          }, true);
        } else {
          ForcedChangePossessionOfBall = true;
          if (callback != null) {
            callback();
          }
        }
      });
    });
  }

  /// <summary>
  /// A null or empty string falls back to the bundled default formation resource. The parsed
  /// formation is stored in SharedManager and then weakened by level, and the player's side uses
  /// the selected formation passed through Formation.CloneFormation.
  /// </summary>
  void PrepareFormations(string opponentFormation) {
    string currentFormation = opponentFormation;
    if(string.IsNullOrEmpty(currentFormation)) {
      currentFormation = (Resources.Load("DefaultJsonFiles/default_opponent_formation") as TextAsset).text;
    }

    PlayersController.InGameOpponentFormation = Formation.CreateFromJSON(currentFormation);

    SharedManager.Instance.CurrentOpponentsFormation = this.PlayersController.InGameOpponentFormation;
    handleFormationDecreaseStats();

    PlayersController.InGamePlayerFormation = Formation.CloneFormation(FormationManager.Instance.PlayerFormation[FormationManager.Instance.SelectedFormation]);
  }

  /// <summary>
  /// Uses the opponent formation already stored in SharedManager instead of parsing JSON, and
  /// applies the same level weakening.
  /// </summary>
  void PrepareFormations() {
    PlayersController.InGameOpponentFormation = SharedManager.Instance.CurrentOpponentsFormation;
    handleFormationDecreaseStats();

    PlayersController.InGamePlayerFormation = Formation.CloneFormation(FormationManager.Instance.PlayerFormation[FormationManager.Instance.SelectedFormation]);
  }

  /// <summary>
  /// Returns early only when both multipliers are at least 1. Otherwise every present stat (stat
  /// IDs 0 to 5) of every opponent in pitch positions 0 to 4 is multiplied and truncated:
  /// goalkeepers use the goalkeeper multiplier and everyone else uses the general one. For example,
  /// 33 × 0.5 = 16.5 becomes 16.
  /// </summary>
  void handleFormationDecreaseStats() {
    var powerDecrease = SharedManager.Instance.AIPowerPerLevel;
    var GKPowerDecrease = SharedManager.Instance.AIGKPowerPerLevel;

    if(powerDecrease >= 1f && GKPowerDecrease >= 1f) {
      return;
    }

    for(int k = 0; k < 5; k++) {
      for(int i = 0; i < PlayersController.InGameOpponentFormation.Players[(PitchPosition)k].Count; i++) {
        PlayerEntity p = PlayersController.InGameOpponentFormation.Players[(PitchPosition)k][i];
        for(int j = 0; j < 6; j++) {
          if(!p.Stats.ContainsKey((PlayerStats)j)) {
            continue;
          }

          if(k == (int)PitchPosition.Goalkeeping) {
            p.Stats[(PlayerStats)j] = (int)(p.Stats[(PlayerStats)j] * GKPowerDecrease);
          } else {
            p.Stats[(PlayerStats)j] = (int)(p.Stats[(PlayerStats)j] * powerDecrease);
          }

        }
      }
    }
  }

  /// <summary>
  /// Resets one match's state in order: flags, half, score, players, quick-match detection, timer,
  /// formations, pitch position, hints, board, field and audio. Any WinTheQuickMatch objective
  /// makes the match quick.
  /// </summary>
  public void GameBaseInit(bool _rescaleField = false) {
    IsWhileSpecialCaseFinishMatch = false;
    ForcedChangePossessionOfBall = false;

    CurrentHalf = 1;
    SetScore(IsForcedWinningScore ? 1 : 0, 0);

    if(IsForcedWinningScore) {
      IsForcedWinningScore = false;
    }

    PlayersController.Clear();

    IsQuickMatch = false;

    for(int i = 0; i < SharedManager.Instance.CurrentMapData.Objectives.Count; ++i) {
      if(SharedManager.Instance.CurrentMapData.Objectives[i].ObjectiveType == EnumObjectives.WinTheQuickMatch) {
        IsQuickMatch = true;
        break;
      }
    }

    // The map's match time covers the whole match; a normal match halves it per half, so 180
    // becomes 90. Constants.MatchHalfTime is static and is overwritten each match.
    Constants.MatchHalfTime = SharedManager.Instance.CurrentMapData.MatchTime;
    if(!IsQuickMatch) {
      Constants.MatchHalfTime /= 2;
    }
    MatchTimer.SetInitialTime(Constants.MatchHalfTime, IsQuickMatch);

    if(UseSharedManagerFormation) {
      PrepareFormations();
    } else {
      PrepareFormations(OpponentJSONData);
    }

    ComboResultMessage.Hide();

    _isGamePaused = false;
    IsMatchFinished = false;
    IsMatchStarted = false;
    _isGoalScored = false;

    CurrentPitchPosition = 3;
    NewPitchPosition = CurrentPitchPosition;

    PitchAnimationController.BaseInit();

    HintManager.Instance.HintsAvailable = 3;
    HintManager.Instance.CallbackOnEndOfAvailableHints = delegate {
    };

    OrbsManager.Instance.IsWhileShuffle = false;
    OrbsManager.Instance.StaminaOrbPowerMultiplier = 1f;

    // Rescaling happens only on the first build from Start. A rebuild from NextMatch just resets
    // the background position and disables the orbs.
    if(_rescaleField) {
      Background.RescaleToFillField();
      AnimationController.RescaleToFillField();
      Background.Init();
    } else {
      Background.SetInitPosition();
      OrbsManager.Instance.TurnOffAvailability(true, true);
    }

    MatchTimer.ToggleExtraTime(false);

    PlayersController.SetProperPosition();
    BallController.SetProperPosition();

    PlayersController.ResetStaminaPercents();

    HintManager.Instance.RemoveHint();
    OrbsManager.Instance.ClearBoard();

    Background.SetFlipX(false);

    AudioManager.Instance.SetSupportersIdle(TemporaryCurrentStadiumIndex);
    AudioManager.Instance.PlaySupportersIdle();

    if(TutorialManager.Instance.IsInitialTutorialCompleted) {
      AudioManager.Instance.FadeBetweenMusicTracks(SoundEffects.GameplayMusic, timeOut: 2.5f, timeIn: 1.5f);
    } else {
      AudioManager.Instance.FadeInMusic(SoundEffects.GameplayMusic, time: 0.5f);
    }

    PowerupsManager.Instance.PowerupsActions.Clear();
  }

  /// <summary>
  /// Resets ball, flags and players, then builds a continuation that runs after the kick-off
  /// message. With _notBegin true it moves the pitch to 2 and swipes there; otherwise it returns
  /// the background to its initial position, and both branches spawn players before calling the
  /// caller's callback. _lose is passed on as ShowMessageBasingOnResult's _won argument.
  /// </summary>
  public void InitGameFromCenter(bool _lose = false, bool _notBegin = true, Action callback = null) {
    IsWhileSpecialCaseFinishMatch = false;

    Instance.BallController.ResetBallPositionAfterGoal();

    _isGoalScored = false;
    OrbsManager.Instance.IsWhileShuffle = false;
    PlayersController.Clear();
    PlayersController.ResetStaminaPercents();

    Action<Action> _callback = null;

    if(_notBegin == true) {
      _callback = delegate(Action _lastCallback) {
        CurrentPitchPosition = 2;
        NewPitchPosition = CurrentPitchPosition;
        Background.SwipeToCurrentPositionWithAnimation(delegate {
          SpawnInitialPlayers();
          if(_lastCallback != null) {
            _lastCallback();
          }
        });
      };
    } else {
      _callback = delegate (Action _lastCallback) {
        Background.SetInitialPositionWithAnimation(delegate
                                                       {
          SpawnInitialPlayers();
          if (_lastCallback != null) {
            _lastCallback();
          }
        });
      };
    }
    
    Background.SetOnCenterPositionWithAnimation(delegate {
      AudioManager.Instance.PlayWhistle();
      ShowMessageBasingOnResult(_lose, delegate {
        HideReferee();
        HandleHalfSwipe();
        _callback(callback);
      },false);
    });
  }

  /// <summary>
  /// With animation, showing the ball ends the spawn; without it, control goes straight to the orbs
  /// board.
  /// </summary>
  public void SpawnInitialPlayers(bool useAnimation = true) {
    PlayersController.SpawnStartPlayers(delegate {
      if(useAnimation) {
        BallController.Show();
      } else {
        Debug.Log("OrbsManager.Instance.IsControlsAvailable = true;");
        OrbsManager.Instance.IsControlsAvailable = true;
      }
    }, useAnimation);
  }

  /// <summary>
  /// Hints are skipped while the board is not accepting input or while a hint is already showing.
  /// </summary>
  public void ShowHint() {
    if(OrbsManager.Instance.IsControlsAvailable == false || HintManager.Instance.IsHintVisible == true) {
      return;
    }

    HintManager.Instance.StartCalculation();
  }

  /// <summary>
  /// In the popup's result, false runs QuitGameAction and true closes it with no action. The
  /// description text depends on whether the match is PVP.
  /// </summary>
  public void QuitGame() {
    PopupsManager.Instance.ShowConfirmationGenericPopup(Localization.instance.Get("ID_ABANDON_MATCH_TITLE"),
      SharedManager.Instance.IsCurrentGamePVP ? Localization.instance.Get("ID_ABANDON_MATCH_DESC_MULTI") : Localization.instance.Get("ID_ABANDON_MATCH_DESC"),
      Localization.instance.Get("ID_ABANDON_MATCH_QUIT"),
      Localization.instance.Get("ID_ABANDON_MATCH_CANCEL"),
      (bool result) => {
        if(result){
        }else{
          QuitGameAction();
        }
      });
  }

  /// <summary>
  /// Quitting counts as a 0-3 loss in both the current and the global scores, finishes the match as
  /// surrendered, and then stores a local score of -3.
  /// </summary>
  private void QuitGameAction(){
    Instance.CurrentOpponentScore = 3;
    Instance.CurrentPlayerScore = 0;
    Instance.GlobalOpponentScore = 3;
    Instance.GlobalPlayerScore = 0;
    MatchFinished(true);
    SubmitLocalScore();
  }

  /// <summary>
  /// The score label is capped at 3 with a plus sign: a gap of 1 gives "Win_1", 4 gives "Win_3+",
  /// and -2 gives "Lose_2". formationOverall adds up every stat of every player in every position
  /// of the selected formation.
  /// </summary>
  private void MatchEndInformVault() {
    string quitType = "Quit";
    string score = "Draw";
    int diff = Instance.CurrentPlayerScore - Instance.CurrentOpponentScore;
    if(diff > 0) {
      score = "Win_" + Math.Min(diff, 3);
      if(diff > 2)
        score += '+';
    } else if(diff < 0) {
      score = "Lose_" + Math.Min(diff * -1, 3);
      if(diff < -2)
        score += '+';
    }

    int formationOverall = 0;
    for(int iter = 0; iter < (int)PitchPosition.Count; iter++) {
      foreach(PlayerEntity plEntity in FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)iter]) {
        foreach(var stat in plEntity.Stats) {
          formationOverall += stat.Value;
        }
      }
    }

    string matchType = "Campaign";
    if(SharedManager.Instance.IsCurrentGameTournament) {
      matchType = "Tournament";
    } else if(SharedManager.Instance.IsCurrentGamePVP) {
      matchType = "PVP";
    }

    VaultManager.Instance.MatchEnd(SharedManager.Instance.CurrentMapData.ID, matchType, quitType, score, formationOverall, 0, 0, "", 0);
    FlurryUnityManager.Instance.MatchEnd(SharedManager.Instance.CurrentMapData.ID);
  }

  /// <summary>
  /// Does nothing without enough energy; otherwise the gameplay scene reloads only after the energy
  /// use is confirmed.
  /// </summary>
  public void RestartGame() {
    if(EnergyManager.Instance.CheckIfEnoughEnergy(Constants.MatchEnergyPrice)) {
      EnergyManager.Instance.EnergyUseConfirmationPopup(Constants.MatchEnergyPrice, delegate {
        SceneChangeManager.LoadLevel("GameplayScene", false, true);
      });
    }
  }

  /// <summary>
  /// Rebuilds and resumes only after a current win; the rebuild skips field rescaling.
  /// </summary>
  public void NextMatch() {
    if(CurrentPlayerScore > CurrentOpponentScore) {
      CreateGame();
      ResumeGame();
    }
  }

  public bool IsGamePaused {
    get {
      return _isGamePaused;
    }
  }

  /// <summary>
  /// Toggles between paused and running, but never once the match has finished. A locked pause menu
  /// blocks pausing, not resuming. Time stops inside the popup's show callback, where it first
  /// records whether time was already about stopped.
  /// </summary>
  public void PauseGame() {
    if(IsMatchFinished == false) {
      if(_isGamePaused == false) {
        if(TutorialManager.Instance.PauseMenuIsLocked) {
          return;
        }
        SurrenderButton.gameObject.SetActive(!TutorialManager.Instance.SurrenderIsLocked);
        _isGamePaused = true;
        CheckObjectivesPauseMenu();
        ShowObjectives();
        PopupsManager.Instance.HidePassiveSkillDetailsPopup();
        PopupsManager.Instance.HidePowerUpLockedPopup();

        if(WeatherManager.Instance != null) {
          WeatherManager.Instance.gameObject.SetActive(false);
        }

        PausePopup.Show(() => {
          if(Time.timeScale <= 0.001f) {
            _TimeScaleChangedInTutorial = true;
          } else {
            _TimeScaleChangedInTutorial = false;
          }
          Time.timeScale = 0f;
        });

        BackButtonManager.Instance.OnBackButton = ResumeGame;
      } else {
        ResumeGame();
      }
    }
  }

  /// <summary>
  /// Pauses without ever resuming, and is skipped when the match is finished, already paused,
  /// tutorial-locked, or showing an ad. Stopping the popup's running tween before showing it again
  /// keeps two animations from overlapping.
  /// </summary>
  public void ForcePauseGameOnApplicationPause() {
    if(IsMatchFinished) {
      return;
    }
    
    if(_isGamePaused) {
      return;
    }

    if(TutorialManager.Instance.PauseMenuIsLocked) {
      return;
    }

    if(AdsManager.Instance.AdInProgress) {
      return;
    }

    SurrenderButton.gameObject.SetActive(!TutorialManager.Instance.SurrenderIsLocked);
    _isGamePaused = true;
    CheckObjectivesPauseMenu();
    ShowObjectives();
    PopupsManager.Instance.HidePassiveSkillDetailsPopup();
    PopupsManager.Instance.HidePowerUpLockedPopup();

    if(WeatherManager.Instance != null) {
      WeatherManager.Instance.gameObject.SetActive(false);
    }

    iTween.Stop(PausePopup.gameObject, true); //We need to stop current animation going on
    PausePopup.Show(() => {
      if (Time.timeScale <= 0.001f)
      {
        _TimeScaleChangedInTutorial = true;
      }
      else
      {
        _TimeScaleChangedInTutorial = false;
      }
      Time.timeScale = 0f;
    }, true);

    BackButtonManager.Instance.OnBackButton = ResumeGame;
  }

  /// <summary>
  /// Clears every row first. An empty objective list gets a default objective added to the map
  /// data's own list, so that entry stays for later checks. A single objective is centred, and each
  /// row shows the isPassed value set by CheckObjectivesPauseMenu just before.
  /// </summary>
  void ShowObjectives() {
    for(int i = 0; i < ObjectiveDescription.Length; i++) {
      ObjectiveDescription[i].text = string.Empty;
      ObjectiveDots[i].gameObject.SetActive(false);
      ObjectiveStatusIcon[i].gameObject.SetActive(false);
    }

    List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
    if(objectives.Count == 0) {
      objectives.Add(new MapObjectiveEntity());
    }
    SetVerticallyPosition(ObjectivesObjects, objectives.Count == 1 ? true : false);
    for(int i = 0; i < objectives.Count; i++) {
      ObjectiveStatusIcon[i].SetSprite(objectives[i].isPassed ? "MatchResult_succes" : "MatchResult_Fail");
      ObjectiveStatusIcon[i].gameObject.SetActive(true);
      ObjectiveDescription[i].text = GameGlobals.MapObjectiveToString(objectives[i]);
      ObjectiveDots[i].gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Only the first row is always shown; the second row is shown, and the two rows placed top and
  /// bottom, only when both are used.
  /// </summary>
  void SetVerticallyPosition(GameObject[] objects, bool OnlyFirstOneIsVisible) {
    objects[0].SetActive(true);
    objects[1].SetActive(!OnlyFirstOneIsVisible);
    if(OnlyFirstOneIsVisible) {
      objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, centeredTextPositionY, objects[0].transform.localPosition.z);
    }
    else {
      objects[0].transform.localPosition = new Vector3(objects[0].transform.localPosition.x, topTextPosityonY, objects[0].transform.localPosition.z);
      objects[1].transform.localPosition = new Vector3(objects[1].transform.localPosition.x, bottomTextPositionY, objects[1].transform.localPosition.z);
    }
  }

  public void ShowOptions() {
    HUDManager.Instance.RegisterPopup(OptionsMenuManager.Instance.ClosePopupButtonAction);
    OptionsMenuManager.Instance.ShowOptionsPopup();
  }

  /// <summary>
  /// Time.timeScale goes back to 1 only if it was running when the pause began. The back button
  /// returns to pausing, and any pause-time popups, weather included, are closed or restored.
  /// </summary>
  public void ResumeGame() {
    if (!_TimeScaleChangedInTutorial) {
      Time.timeScale = 1f;
    }
    BackButtonManager.Instance.OnBackButton = PauseGame;
    _isGamePaused = false;

    if(OptionsMenuManager.Instance != null) {
      OptionsMenuManager.Instance.HideOptionsPopup();
    }

    if(HUDManager.Instance != null && HUDManager.Instance.Credits.Container.gameObject.activeSelf) {
      HUDManager.Instance.Credits.HidePopup();
    }

    if(WeatherManager.Instance != null) {
      WeatherManager.Instance.gameObject.SetActive(true);
    }

    PopupsManager.Instance.HideConnectToFacebookPopup();
    PopupsManager.Instance.GenericConfirmationPopup.Hide();
    PopupsManager.Instance.HidePowerUpLockedPopup();
    PausePopup.Hide();
  }

  /// <summary>
  /// Stores the last match's result in SharedManager and stops the board. Global scores decide the
  /// animations, so a tie makes the opponents celebrate. A surrender leaves for the map at once;
  /// otherwise the tutorial may hold the scene, or the move happens after 2 s.
  /// </summary>
  public void MatchFinished(bool surrendered = false) {
    if(surrendered && TutorialManager.Instance.SurrenderLoadLastSavedStepIsAvailable) {
      TutorialManager.Instance.LoadLastSavedStep();
    }

    SharedManager.Instance.LastMatchOpponentScore = CurrentOpponentScore;
    SharedManager.Instance.LastMatchPlayerScore = CurrentPlayerScore;
    SharedManager.Instance.LastMatchSurrendered = surrendered;

    IsMatchFinished = true;
    OrbsManager.Instance.TurnOffAvailability(true, true);

    List<PlayerController> winningTeam = null;
    List<PlayerController> losingTeam = null;

    if(GlobalPlayerScore > GlobalOpponentScore) {
      winningTeam = PlayersController.CurrentPlayers;
      losingTeam = PlayersController.CurrentOpponents;
    } else {
      winningTeam = PlayersController.CurrentOpponents;
      losingTeam = PlayersController.CurrentPlayers;
    }

    foreach(var player in winningTeam) {
      if(player != null) {
        player.PlayVictory();
      }
    }

    foreach(var player in losingTeam) {
      if(player != null) {
        player.PlaySad();
      }
    }
    
    CheckObjectives(surrendered);
    AudioManager.Instance.StopSupportersIdle();
    AudioManager.Instance.FadeOutMusic(2f);

    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.FinalWhistle, hideGuide: true);

    if(surrendered == false) {
      if(TutorialManager.Instance.GoFurtherAfterMatchFinished == false) {
        return;
      }
      Utils.WaitForSecondsUtils(this, 2f, delegate {
        BackToMapSceneAfterMatchFinished();
      });
    } else {
      BackToMapSceneAfterMatchFinished();
    }
  }

  /// <summary>
  /// Leaving is blocked until the match is marked finished; the map scene is told to open on the
  /// result screen.
  /// </summary>
  public void BackToMapSceneAfterMatchFinished() {
    if(IsMatchFinished == false) {
      return;
    }
    MapMenuManager.LoadResultScreen = true;
    SceneChangeManager.LoadLevel("MapScene", delegate {
    });
  }

  public void CheckObjectivesPauseMenu() {
    // A forced result from the QA manager applies to this one check only, because it is cleared
    // right after being read.
    bool? forceMatchObjectiveResult = null;
    if(QAAndDebugManager.Instance != null) {
      forceMatchObjectiveResult = QAAndDebugManager.Instance.ForcedObjectivesInMatch;
      QAAndDebugManager.Instance.ForcedObjectivesInMatch = null;
    }

    List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
    if(objectives.Count == 0) {
      objectives.Add(new MapObjectiveEntity());
    }
    for (int iter = 0; iter < objectives.Count; iter++) {
      objectives[iter].isPassed = GameGlobals.MapObjectiveReached(objectives[iter], forceMatchObjectiveResult);
    }
  }

  /// <summary>
  /// Surrendering fails every objective. anyNotPassed stays true only when every objective passed,
  /// and only then is the next map unlocked.
  /// </summary>
  public void CheckObjectives(bool surrendered = false) {
    bool? forceMatchObjectiveResult = null;
    if(QAAndDebugManager.Instance != null) {
      forceMatchObjectiveResult = QAAndDebugManager.Instance.ForcedObjectivesInMatch;
      QAAndDebugManager.Instance.ForcedObjectivesInMatch = null;
    }

    List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
    if(objectives.Count == 0) {
      objectives.Add(new MapObjectiveEntity());
    }
    bool anyNotPassed = true;
    int passed = 0;
    for(int i = 0; i < objectives.Count; i++) {
      objectives[i].isPassed = GameGlobals.MapObjectiveReached(objectives[i], forceMatchObjectiveResult) && !surrendered;
      if(objectives[i].isPassed == true) {
        ++passed;
      } else {
        anyNotPassed = false;
      }

      if(objectives[i].isPassed == false) {
        anyNotPassed = false;
      }
    }
    if(anyNotPassed) {
      int currentCurrentlyUnlockedMapIndex = ParametersManager.Instance.CurrentlyUnlockedMapIndex;
      // Unlocks only outside PVP, for a map beyond the current unlock and inside the stadium
      // count. Example: unlocked 3, map 4, count 10 sets the unlock to 4 and the last stadium to
      // 3.
      if(!SharedManager.Instance.IsCurrentGamePVP && SharedManager.Instance.CurrentMapData.ID > currentCurrentlyUnlockedMapIndex && SharedManager.Instance.CurrentMapData.ID < ParametersManager.Instance.StadiumsCount) {
        ParametersManager.Instance.CurrentlyUnlockedMapIndex = SharedManager.Instance.CurrentMapData.ID;
        ParametersManager.Instance.LastUnlockedStadiumIndex = ParametersManager.Instance.CurrentlyUnlockedMapIndex - 1;
        SharedManager.Instance.IsNewStadiumUnlocked = true;
      }
    }
  }

  /// <summary>
  /// Saves the match result to the local leaderboard.
  /// </summary>
  public void SubmitLocalScore() {
    System.Collections.Hashtable values = new System.Collections.Hashtable();
    // The ranking value is the global goal difference, so a 0-3 quit stores -3.
    int score = GlobalPlayerScore - GlobalOpponentScore;
    values.Add("match", 1);
    values.Add("score", score);
    values.Add("playerScore", GlobalPlayerScore);
    values.Add("opponentScore", GlobalOpponentScore);
    LBScore matchScore = new LBScore(values);

    List<LBScore> leaderboardScores = new List<LBScore>();
    string LBScores = SaveLoadManager.Instance.GetString("PlayerPrefsLocalLeaderboardsScores", string.Empty);
    if(string.IsNullOrEmpty(LBScores) == false) {
      // The saved JSON is a list of score tables, and each one is rebuilt as an LBScore before the
      // new result is added.
      System.Collections.ArrayList LBScoresArrayList = MiniJSON.JsonDecode(LBScores) as System.Collections.ArrayList;

      for(int i = 0; i < LBScoresArrayList.Count; i++) {
        leaderboardScores.Add(new LBScore(LBScoresArrayList[i] as System.Collections.Hashtable));
      }
    }

    leaderboardScores.Add(matchScore);

    // Sorts by score from highest to lowest, so the first ten entries are the best ones.
    leaderboardScores.Sort(delegate(LBScore score1, LBScore score2) {
      return score2.Score.CompareTo(score1.Score);
    });

    //Taking only 10 of the best scores
    System.Collections.ArrayList top10Scores = new System.Collections.ArrayList();
    // Keeps at most ten entries; with fewer saved, all of them are kept.
    for (int i = 0; i < (leaderboardScores.Count > 10 ? 10 : leaderboardScores.Count); i++) {
      top10Scores.Add(leaderboardScores[i].ToHashtable());
    }

    string LBScoresJSON = MiniJSON.JsonEncode(top10Scores);
    SaveLoadManager.Instance.SetString("PlayerPrefsLocalLeaderboardsScores", LBScoresJSON); 
  }

  /// <summary>
  /// Opens an external store page through Application.OpenURL.
  /// </summary>
  public void MoreGames() {
    Application.OpenURL("https://store.example/artist/game-studio");
  }

  public void ConsiderExpandTimePopup(Action acceptCallback, Action cancelCallback) {
    // Checks the objectives again first, which also uses up any forced QA result. Up to two failed
    // objectives are gathered as text for the popup.
    CheckObjectives();
    int i = 0;
    string[] textsToDisplay = new string[2];
    textsToDisplay[0] = textsToDisplay[1] = string.Empty;

    List<MapObjectiveEntity> objectives = SharedManager.Instance.CurrentMapData.Objectives;
    if(objectives.Count == 0) {
      objectives.Add(new MapObjectiveEntity());
    }
    bool specificFailedObjective = false;
    for(int j = 0; j < objectives.Count; ++j) {
      if(objectives[j].isPassed == false) {
        textsToDisplay[i] = GameGlobals.MapObjectiveToString(objectives[j]);
        ++i;
        if(GameGlobals.IsObjectivePassableOnceFailed(objectives[j].ObjectiveType) == false) {
          specificFailedObjective = true;
        }
      }
    }

    PowerUp extraTimePowerUp = PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime);
    // The popup is offered only when the player has the ball, at least one objective failed, none
    // of the failed ones are permanently failed, and the extra-time power-up is unlocked by level
    // or owned. Otherwise the cancel path runs at once.
    if(IsPlayerInPossessionOfBall && !specificFailedObjective && i > 0
        && (extraTimePowerUp.unlockLevel <= XpLevelManager.Instance.Level || extraTimePowerUp.quantity > 0)) {
      PopupsManager.Instance.ShowExpandTimePopup(i, delegate {
        if(acceptCallback != null) {
          acceptCallback();
        }
      }, delegate {
        if(cancelCallback != null) {
          cancelCallback();
        }
      }, textsToDisplay[0], textsToDisplay[1]);
    } else {
      if(cancelCallback != null) {
        cancelCallback();
      }
    }
  }

  /// <summary>
  /// Unloads each spawned player's clothes data, drops the animation controller reference, and asks
  /// Unity to free assets that are no longer used.
  /// </summary>
  void OnDestroy() {
    foreach(var player in PlayersController.CurrentPlayers) {
      player.Skeleton.UnloadClothesCollectionData();
    }

    foreach(var player in PlayersController.CurrentOpponents) {
      player.Skeleton.UnloadClothesCollectionData();
    }

    GameManager.Instance.AnimationController = null;

    Resources.UnloadUnusedAssets();
  }
}
