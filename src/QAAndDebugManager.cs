/*
 * Provides a QA panel that slides in and out by tweening this object's local y, plus cheat actions
 * for currency, level, map unlocks, orb boards, match outcomes, ads and notifications. Show and
 * Hide guard the tween with _isWhileMove, which MoveFinished clears when iTween calls it back by
 * name. Show also fills diagnostic labels and picks the gameplay or menu group by scene. DebugLog
 * keeps a rolling buffer of messages in the same text mesh that Show uses for ad status. A
 * scene-wide instance is taken from the first Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QAAndDebugManager : MonoBehaviour
{
    private float _lastPositionY;
    /// <summary>
    /// True while a slide tween is running. Show and Hide skip starting a new tween until
    /// MoveFinished resets it, so a call during a slide only updates labels and groups.
    /// </summary>
    private bool _isWhileMove;

    #region QA
    public tk2dTextMesh DebugTextMesh;
    public tk2dTextMesh UIDLabel;
    [SerializeField]
    private Transform GameplaySceneStuff;
    [SerializeField]
    private Transform MenuSceneStuff;
    [SerializeField]
    private tk2dUIItem AddPlayerScoreButton;
    [SerializeField]
    private tk2dUIItem AddOponentScoreButton;
    [SerializeField]
    private tk2dUIItem EndMatchButton;

    public tk2dTextMesh currentStadiumLabel;


    #endregion

    #region Instance
    private static QAAndDebugManager _instance = null;
    public static QAAndDebugManager Instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    void Awake()
    {
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _lastPositionY = transform.localPosition.y;
        _isWhileMove = false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Opens the panel when more than two touches together cover both lower quarters and the upper
    /// half. Touch y is measured from the bottom of the screen, so left_top and right_top test the
    /// lower-left and lower-right quarters and bottom tests the upper half.
    /// </summary>
    private void HandleShowGesture()
    {
        if (Input.touches != null && Input.touches.Length > 2)
        {
            bool left_top = false;
            bool right_top = false;
            bool bottom = false;

            for (int i = 0; i < Input.touches.Length; ++i)
            {
                Touch touch = Input.touches[i];
                // The comparisons include the centre lines, so a single touch exactly at the
                // screen centre sets all three flags.
                if (touch.position.x <= Screen.width * 0.5f && touch.position.y <= Screen.height * 0.5f)
                {
                    left_top = true;
                }
                if (touch.position.x >= Screen.width * 0.5f && touch.position.y <= Screen.height * 0.5f)
                {
                    right_top = true;
                }
                if (touch.position.y >= Screen.height * 0.5f)
                {
                    bottom = true;
                }
            }

            if (left_top && right_top && bottom)
            {
                Show();
            }
        }
    }

    #region ShowHide
    public void Show()
    {
        UIDLabel.text = "s__UID: " + ParametersManager.Instance.UniqueUserID;

        if (!_isWhileMove)
        {
            _isWhileMove = true;
            // Slides up to this fixed local y; Hide tweens back to 0.
            iTween.MoveTo(gameObject, iTween.Hash("isLocal", true, "time", 0.5f, "y", 63.11111f, "oncompletetarget", gameObject, "oncomplete", "MoveFinished"));
        }

        // Overwrites anything DebugLog has written into DebugTextMesh.
        DebugTextMesh.text = "CB " + ChartboostUnityManager.Instance.ChartboostInterstitialReceived.ToString() + " "
        + ChartboostUnityManager.Instance.ChartboostVideoReceived.ToString() + " "
        + ChartboostUnityManager.Instance.HasInterstitial().ToString() + " "
        + ChartboostUnityManager.Instance.HasRewardedVideo().ToString()
        + "avail: " + FlurryUnityManager.Instance.IsAdAvailableForSpace("Puzzle_Soccer_Rewarded_Video_Android") + " " +
        FlurryUnityManager.Instance.IsAdAvailableForSpace("Puzzle_Soccer_Interstitial_Android") + " " +
        FlurryUnityManager.Instance.IsAdAvailableForSpace("TEST")
        ;

        vaultLastResponseLabel.text = "Last response: " + VaultManager.Instance.LastResponse;
        vaultSentLabel.text = "Any message sent: " + VaultManager.Instance.MessageSent.ToString();

        // In the gameplay scene only the gameplay group is turned on and the menu group is left as
        // it was; in any other scene the menu group is shown and the gameplay group hidden.
        switch (Application.loadedLevelName)
        {
            case "GameplayScene":
                if (GameplaySceneStuff)
                {
                    GameplaySceneStuff.gameObject.SetActive(true);
                }
                break;

            default:
                MenuSceneStuff.gameObject.SetActive(true);
                GameplaySceneStuff.gameObject.SetActive(false);
                break;
        }
    }

    public void Hide()
    {
        if (!_isWhileMove)
        {
            _isWhileMove = true;
            iTween.MoveTo(gameObject, iTween.Hash("isLocal", true, "time", 0.5f, "y", 0.0f, "oncompletetarget", gameObject, "oncomplete", "MoveFinished"));
        }

        // Each button is checked with Unity's object test before its click handler is removed.
        if (AddPlayerScoreButton)
        {
            AddPlayerScoreButton.OnClick -= OnAddPlayerScoreClick;
        }
        if (AddOponentScoreButton)
        {
            AddOponentScoreButton.OnClick -= OnAddOponentScoreClick;
        }
        if (EndMatchButton)
        {
            EndMatchButton.OnClick -= OnEndMatchClick;
        }

        if (GameplaySceneStuff)
            GameplaySceneStuff.gameObject.SetActive(false);
        GameplaySceneStuff.gameObject.SetActive(false);
        MenuSceneStuff.gameObject.SetActive(false);
    }

    private void MoveFinished()
    {
        _lastPositionY = transform.localPosition.y;
        _isWhileMove = false;
    }

    public void HideClick()
    {
        Hide();
    }

    private void OnAddPlayerScoreClick()
    {
        GameManager.Instance.DoGoal(null, false);
    }

    private void OnAddOponentScoreClick()
    {
        GameManager.Instance.DoGoal(null, true);
    }

    private void OnEndMatchClick()
    {
        GameManager.Instance.MatchFinished(false);
        HideClick();
    }

    private void OnMatchWinClick()
    {
        // ForcedObjectivesInMatch is true for a forced win, false for a forced loss and null when
        // nothing is forced; it is set before the match is ended. OnEndMatchClick already calls
        // HideClick, so the second Hide skips the tween because _isWhileMove is still set.
        ForcedObjectivesInMatch = true;
        OnEndMatchClick();
        HideClick();
    }

    private void OnMatchLoseClick()
    {
        ForcedObjectivesInMatch = false;
        OnEndMatchClick();
        HideClick();
    }

    private void OnBlueOrb()
    {
        ChangeOrbs(OrbColor.Blue);
    }
    private void OnGreenOrb()
    {
        ChangeOrbs(OrbColor.Green);
    }
    private void OnPurpleOrb()
    {
        ChangeOrbs(OrbColor.Purple);
    }
    private void OnRedOrb()
    {
        ChangeOrbs(OrbColor.Red);
    }
    private void OnWhiteOrb()
    {
        ChangeOrbs(OrbColor.White);
    }
    private void OnYellowOrb()
    {
        ChangeOrbs(OrbColor.Yellow);
    }
    #endregion

    private void AddGold()
	{
        ParametersManager.Instance.AddSoftCurrency(10000,CurrencyOperationType.earned,true);
	}
	private void AddDiamonds()
	{
        ParametersManager.Instance.AddHardCurrency(100, CurrencyOperationType.earned, true);
	}
	private void AddLevel()
	{
		XpLevelManager.Instance.AddXpWithSave(XpLevelManager.Instance.GetXpRequiredForNextLevel());
	}
    /// <summary>
    /// Acts only in the gameplay scene. It fills a 6 by 7 board with one colour's integer value, so
    /// every cell holds e.g. (int)OrbColor.Red, and hands it to PrepareBoard, whose callback turns
    /// orb availability off. The panel hides straight after the call.
    /// </summary>
    private void ChangeOrbs(OrbColor orbColor)
    {
        if (Application.loadedLevelName == "GameplayScene")
        {
            int orb = (int)orbColor;

            int[,] newPreparedBoard = new int[6, 7];
            for (int j = 0; j < 6; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    newPreparedBoard[j, k] = orb;
                }
            }

            OrbsManager.Instance.PrepareBoard(() =>
                {
                    OrbsManager.Instance.TurnOnAvailability(false);
                }, true, newPreparedBoard, false, false, true);

            Hide();
        }
    }
    #region DebugLog
    /// <summary>
    /// The size check runs before adding, so the buffer peaks at maxLogLine + 1 lines. At 26 lines
    /// the oldest is dropped and the new line makes 26 again.
    /// </summary>
    private int maxLogLine = 25;
    private List<string> LogList = new List<string>();
    
    public void DebugLog(string text)
    {
        // Every message is also sent to the Unity log as an error, whether or not the panel is
        // visible.
        Debug.LogError(text);
        if (LogList.Count > maxLogLine)
        {
            LogList.RemoveAt(0);
        }

        LogList.Add(text);

        // Rebuilds the whole text on each call, oldest line first, with a newline after every
        // line.
        string finalText = string.Empty;
        for (int i = 0; i < LogList.Count; ++i)
        {
            finalText += LogList[i] + "\n";
        }
        DebugTextMesh.text = finalText;
    }
    #endregion

    /// <summary>
    /// Write-only: setting it only updates the label, and no value is stored.
    /// </summary>
    public int CurrentStadiumIndex
    {
        set { currentStadiumLabel.text = "Current Stadium " + value.ToString(); }
    }

	
	/// <summary>
	/// Sets the unlocked indexes to the last stadium in the list.
	/// </summary>
	public void UnlockMap()
	{
		// Opens the full map length and sets both unlock indexes to the last stadium. It then
		// calls MapMenuManager's Start again so its setup runs with these values.
		MapMenuManager.Instance.MapScrollableArea.ContentLength = MapMenuManager.Instance.MaxContentLength;
        ParametersManager.Instance.CurrentlyUnlockedMapIndex = MapMenuManager.Instance.MapStadiums.Count - 1;
        ParametersManager.Instance.LastUnlockedStadiumIndex = MapMenuManager.Instance.MapStadiums.Count - 1;
		MapMenuManager.Instance.Start();
	}
	
	public void DisableTutorial()
	{
        ParametersManager.Instance.TutorialDisabledCheat = true;
		MapMenuManager.Instance.Start();
	}
	
	public void ReloadJSONs()
	{
		// Fades the overlay to half alpha and enables its collider while the JSON data reloads;
		// the completion callback fades it out again and disables the collider.
		PopupsManager.Instance.Overlay.ChangeAlpha(PopupsManager.Instance.Overlay.GetComponent<tk2dSprite>(),0.5f,0.1f,null);
		PopupsManager.Instance.Overlay.GetComponent<BoxCollider>().enabled = true;
		
		
		StartCoroutine(SharedManager.Instance.LoadLocally(()=>{
			PopupsManager.Instance.Overlay.ChangeAlpha(PopupsManager.Instance.Overlay.GetComponent<tk2dSprite>(),0f,0.1f,null);
			PopupsManager.Instance.Overlay.GetComponent<BoxCollider>().enabled = false;
		}));
	}
	
	#region debugfunctionsads
	public tk2dTextMesh vaultSentLabel;
	public tk2dTextMesh vaultLastResponseLabel;
	
	public void FlurryFetchAndDisplay()
	{
		FlurryUnityManager.Instance.FetchAndDisplayFlurryAd("Puzzle_Soccer_Rewarded_Video_Android");
	}
	
	public void FlurryDisplay()
	{
		FlurryUnityManager.Instance.DisplayFlurryAd("Puzzle_Soccer_Rewarded_Video_Android");
	}
	
	public void FlurryFetch()
	{
		FlurryUnityManager.Instance.FetchFlurryAd("Puzzle_Soccer_Rewarded_Video_Android");
	}
	
	public void ChartboostDisplay()
	{
		ChartboostUnityManager.Instance.ShowRewardedVideo();
	}
	
	public void ChartboostyFetch()
	{
		ChartboostUnityManager.Instance.CacheRewardedVideo();
	}
	
	public void LocalNotificationTest()
	{
		// Schedules a test notification 20 seconds from now.
		LocalNotificationsManager.Instance.ScheduleNewNotification(NotificationsType.test,DateTime.Now + TimeSpan.FromSeconds(20), 20);		
	}
	#endregion

	#region TEST
    /// <summary>
    /// Null by default; only the forced win and forced lose handlers set it.
    /// </summary>
    public bool? ForcedObjectivesInMatch = null;
	#endregion




}
