/*
 * Positions and moves the pitch background for a duel game. Init loads the stadium prefab from
 * Resources and the board prefab for the field type, then splits the scrollable width into six x
 * stops, one per pitch position, and places the background at GameManager's CurrentPitchPosition.
 * Swipes and centering run through iTween, which calls completion methods on this object by name;
 * those methods forward to callbacks stored in fields. Init must run before any method that reads
 * BaseSprite or _backgroundPositions.
 */
using UnityEngine;
using System.Collections;

public class BackgroundController : MonoBehaviour
{
    /// <summary>
    /// Set by LoadStadium from the loaded stadium. GetWidth and GetHeight read its untrimmed
    /// bounds.
    /// </summary>
    tk2dSprite BaseSprite;

    /// <summary>
    /// Local target of the tween that ends the intro flyover.
    /// </summary>
    private Vector3 centerPitchCameraPosition = new Vector3(-95.0f, 16.3f, 3f);
    #region 

    //new fields
    StadiumController stadium;
    public Animation pitchAnimation;//анимация пролета поля
    public tk2dBaseSprite PuzzleBoard;
    public GameObject LayerBoardBackground;
    /// <summary>
    /// Indexed by EnumPlayingField cast to int, so the enum values used must stay within 0 to 2.
    /// </summary>
    public GameObject[] BoardBackgroundsPrefabs = new GameObject[3];
    public Vector3 PreviousPosition;

    #endregion

    #region

    /// <summary>
    /// Set to 6 in Init. This is the number of pitch positions, and valid indices run from 0 to 5.
    /// </summary>
    private int _amountOfProgressElements;
    private int _halfOfProgress;

    private float _distanceBetweenParts;
    /// <summary>
    /// x stop for each pitch position, filled by Init in decreasing order.
    /// </summary>
    private float[] _backgroundPositions;

    #endregion

    #region

    /// <summary>
    /// Kept until the centering tween finishes and calls SetOnCenterPositionWithAnimationFinished.
    /// </summary>
    private System.Action _SetOnCenterPositionWithAnimationCallbackHelper;

    #endregion

    #region

    /// <summary>
    /// Shared by left and right swipes. A newer DoSwipe replaces it even if an earlier tween is
    /// still running.
    /// </summary>
    private System.Action _callbackOnSwipeFinished;
    private System.Action _swipeToInitPositionCallbackHelper;

    #endregion

    #region MonoBehaviour

    void Start()
    {
    }

    void Update()
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Sets x to minus half the screen width. additionalShift is zero, so y stays as it is.
    /// </summary>
    public void RescaleToFillField()
    {
        float additionalShift = 0;

        base.transform.localPosition = new Vector3(
                0 - CameraManager.Instance.ScreenSize.width * 0.5f,
                base.transform.localPosition.y + additionalShift,
                base.transform.localPosition.z);
    }

    public void Init()
    {
        LoadStadium(SharedManager.Instance.CurrentMapData.StadiumType,SharedManager.Instance.CurrentMapData.PlayingFieldType );
        SetOrbsBackground();

        _amountOfProgressElements = 6;
        _backgroundPositions = new float[_amountOfProgressElements];

        // Spreads the overscan across five gaps. For example, width 2000 and screen 1000 give diff
        // 200, so the stops are x0, x0-200, up to x0-1000.
        float diff = (GetWidth() - CameraManager.Instance.ScreenSize.width) / (_amountOfProgressElements - 1);
        // Whatever x the transform has when Init runs becomes stop 0.
        _backgroundPositions[0] = (base.transform.localPosition.x);

        for (int i = 1; i < _amountOfProgressElements; i++)
        {
            _backgroundPositions[i] = _backgroundPositions[i - 1] - diff;
        }

        // CurrentPitchPosition must be between 0 and 5 here, or the array index throws.
        base.transform.localPosition = new Vector3(_backgroundPositions[GameManager.Instance.CurrentPitchPosition],
            base.transform.localPosition.y,
            base.transform.localPosition.z);

        SetFlipX(false);
    }

    void SetOrbsBackground()
    {

        // Index 0 is the fallback for any field type not named in the switch.
        GameObject pitch = BoardBackgroundsPrefabs[0];
        switch (SharedManager.Instance.CurrentMapData.PlayingFieldType)
        {
            case EnumPlayingField.Grass:
                pitch = BoardBackgroundsPrefabs[(int)EnumPlayingField.Grass];
                break;
            case EnumPlayingField.Snow:
                pitch = BoardBackgroundsPrefabs[(int)EnumPlayingField.Snow];
                break;
            case EnumPlayingField.Sand:
                pitch = BoardBackgroundsPrefabs[(int)EnumPlayingField.Sand];
                break;
        }
        GameObject newPitch = Instantiate(pitch) as GameObject;
        newPitch.transform.parent = LayerBoardBackground.transform;
        newPitch.transform.localScale = Vector3.one;
        newPitch.transform.localPosition = new Vector3(0, 14.5f, 0);

        PuzzleBoard = newPitch.GetComponent<tk2dBaseSprite>();
    }

    public void StartFirstAnimation()
    {
        // The clip name comes from the loaded stadium, and the board starts fully transparent
        // until the flyover ends.
        pitchAnimation.Play(stadium.AnimationClipName);
        PuzzleBoardAlpha(0);
    }

    public void StopFirstAnimation()
    {
        // Stopping jumps straight to the centering tween. Its completion starts a 0.2 s fade of
        // the board from alpha 0 to 1.
        pitchAnimation.Stop();
        FirstAnimationGoToCenterposition();
    }

    public void FirstAnimationGoToCenterposition()
    {
        Hashtable hash = iTween.Hash("islocal", true, "position", centerPitchCameraPosition, "time", 0.5f,
            "oncompletetarget", gameObject, "oncomplete", "OnFirstAnimationFinish");

        iTween.MoveTo(gameObject, hash);
    }

    public void OnFirstAnimationFinish()
    {
        StartPuzzleBoardAlphaTo();
    }

    void StartPuzzleBoardAlphaTo()
    {
        // iTween calls PuzzleBoardAlpha by name on every update, so that method must stay public
        // and keep its name.
        Hashtable hashToAlpha = iTween.Hash(
            "from", 0.0f, "to", 1.0f, "time", 0.2f,
            "easetype", iTween.EaseType.linear,
            "onupdatetarget", gameObject, "onupdate", "PuzzleBoardAlpha");

        iTween.ValueTo(gameObject, hashToAlpha);
    }

    public void PuzzleBoardAlpha(float colorValue)
    {
        Color tempColor = PuzzleBoard.color;
        tempColor.a = colorValue;
        PuzzleBoard.color = tempColor;
    }

    public void LoadStadium(int stadiumType, EnumPlayingField playingFieldType)
    {
        // For example, stadium type 2 on a Grass field loads
        // "Prefabs/PlayingFields/Pitch_2_Grass".
        string StadiumName = "Prefabs/PlayingFields/Pitch_" + stadiumType.ToString() + "_" + playingFieldType.ToString();
        GameObject stadiumInstance = Instantiate(Resources.Load(StadiumName)) as GameObject;
        stadiumInstance.transform.parent = transform;
        stadiumInstance.transform.localPosition = Vector3.zero;
        stadium = stadiumInstance.GetComponent<StadiumController>();
        BaseSprite = stadium.BaseSprite;
    }

    /// <summary>
    /// Only toggles the stadium effects. No sprite or transform is flipped here.
    /// </summary>
    public void SetFlipX(bool value)
    {
        stadium.ShowStadiumEffects(value);
    }

    public void SetOnCenterPosition()
    {
        // -GetWidth() / 2 - это координата x на экране центра стадиона
        base.transform.localPosition = new Vector3(-GetWidth() * 0.5f,
            base.transform.localPosition.y,
            base.transform.localPosition.z);
    }

    public void SetOnCenterPositionWithAnimation(System.Action callback)
    {
        _SetOnCenterPositionWithAnimationCallbackHelper = callback;
        Vector3[] points = new Vector3[5];

        Hashtable hash = iTween.Hash("islocal", true, "position", new Vector3(-GetWidth() * 0.5f, base.transform.localPosition.y, base.transform.localPosition.z), "time", 0.5f,
          "oncompletetarget", gameObject, "oncomplete", "SetOnCenterPositionWithAnimationFinished");

        iTween.MoveTo(gameObject, hash);
    }

    void SetOnCenterPositionWithAnimationFinished()
    {
        if (_SetOnCenterPositionWithAnimationCallbackHelper != null)
        {
            _SetOnCenterPositionWithAnimationCallbackHelper();
        }
    }

    /// <summary>
    /// Negative, because each stop lies further left than the one before it.
    /// </summary>
    public float GetDistanceBetweenPitchElements()
    {
        return _backgroundPositions[1] - _backgroundPositions[0];
    }

    public void SetInitPosition()
    {
        base.transform.localPosition = new Vector3(_backgroundPositions[GameManager.Instance.CurrentPitchPosition],
            base.transform.localPosition.y,
            base.transform.localPosition.z);
    }

    public void SetInitialPositionWithAnimation(System.Action callback)
    {
        SwipeToInitPosition(callback, true);
    }

    public void SwipeToCurrentPositionWithAnimation(System.Action callback)
    {
        SwipeToInitPosition(callback, false);
    }

    public float GetHeight()
    {
        return BaseSprite.GetUntrimmedBounds().size.y;
    }

    public float GetWidth()
    {
        // Uses 93 percent of the sprite's untrimmed width. Every stop computed in Init depends on
        // this factor.
        return BaseSprite.GetUntrimmedBounds().size.x * 0.93f;
    }


    /// <summary>
    /// PreviousPosition is taken before any movement, so callers can still read where the
    /// background was. A win moves toward higher position indices.
    /// </summary>
    public void DoSwipe(bool won, int amount, System.Action callback = null, bool instant = false)
    {
        PreviousPosition = base.transform.localPosition;
        _callbackOnSwipeFinished = callback;

        if (won)
        {
            SwipeRight(amount, instant);
        }
        else
        {
            SwipeLeft(amount, instant);
        }
    }

    public void DoGoal(System.Action callback)
    {
        if (callback != null)
        {
            callback();
        }
    }



    /// <summary>
    /// A goal means moving off either end of the stops, for example -1 or 6.
    /// </summary>
    public bool CheckIfGoal(int pitchPosition)
    {
        bool result = pitchPosition < 0 || pitchPosition > _backgroundPositions.Length - 1;
        return result;
    }

    /// <summary>
    /// Also true for position 0, not only for the goal beyond it.
    /// </summary>
    public bool CheckIfOurGoalkeeper(int pitchPosition)
    {
        return pitchPosition <= 0;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// With a reset, the position goes back to 3, and NewPitchPosition is synced so later swipes
    /// start from the same value.
    /// </summary>
    void SwipeToInitPosition(System.Action callback, bool _resetPosition = true)
    {
        _swipeToInitPositionCallbackHelper = callback;

        if (_resetPosition)
        {
            GameManager.Instance.CurrentPitchPosition = 3;
            GameManager.Instance.NewPitchPosition = GameManager.Instance.CurrentPitchPosition;
        }

        Hashtable hash = iTween.Hash("islocal", true, "position", new Vector3(_backgroundPositions[GameManager.Instance.CurrentPitchPosition], base.transform.localPosition.y, base.transform.localPosition.z), "time", 0.5f,
            "oncompletetarget", gameObject, "oncomplete", "SwipeToInitPositionCompleted");

        iTween.MoveTo(gameObject, hash);
    }

    void SwipeLeft(int amount, bool instant)
    {
        // The bounds check uses CurrentPitchPosition minus amount, but the target is taken from
        // NewPitchPosition, so the caller must set that first. If the check fails, nothing moves
        // and the callback never fires. Only the animated path changes CurrentPitchPosition.
        if (GameManager.Instance.CurrentPitchPosition - amount >= 0)
        {
            Vector3 position = new Vector3(_backgroundPositions[GameManager.Instance.NewPitchPosition],
                   base.transform.localPosition.y, base.transform.localPosition.z);

            if (instant)
            {
                base.gameObject.transform.localPosition = position;
                PitchSwipeLeftCompleted();
            }
            else
            {
                GameManager.Instance.CurrentPitchPosition -= amount;

                Hashtable hash = iTween.Hash("islocal", true, "position", position, "time", 0.5f,
                        "oncompletetarget", gameObject, "oncomplete", "PitchSwipeLeftCompleted");

                iTween.MoveTo(gameObject, hash);
            }
        }
    }
    void SwipeRight(int amount, bool instant)
    {
        // The mirror of SwipeLeft: the upper bound is the last stop index, 5, and only the
        // animated path adds amount to CurrentPitchPosition.
        if (GameManager.Instance.CurrentPitchPosition + amount <= _backgroundPositions.Length - 1)
        {
            Vector3 position = new Vector3(_backgroundPositions[GameManager.Instance.NewPitchPosition],
                   base.transform.localPosition.y, base.transform.localPosition.z);

            if (instant)
            {
                base.gameObject.transform.localPosition = position;
                PitchSwipeRightCompleted();
            }
            else
            {
                GameManager.Instance.CurrentPitchPosition += amount;

                Hashtable hash = iTween.Hash("islocal", true, "position", position, "time", 0.5f,
                        "oncompletetarget", gameObject, "oncomplete", "PitchSwipeRightCompleted");
                iTween.MoveTo(gameObject, hash);
            }
        }
    }

    #endregion

    /// <summary>
    /// Jumps to the start point and then tweens, with no completion callback.
    /// </summary>
    public void MoveFromTo(Vector3 from, Vector3 to, float time)
    {
        base.gameObject.transform.localPosition = from;
        Hashtable hash = iTween.Hash("islocal", true, "position", to, "time", time);
        iTween.MoveTo(gameObject, hash);
    }

    #region iTween callbacks

    /// <summary>
    /// iTween reaches these methods through the string names given in the hashes above, so renaming
    /// any of them silently stops the callbacks.
    /// </summary>
    void SwipeToInitPositionCompleted()
    {
        if (_swipeToInitPositionCallbackHelper != null)
        {
            _swipeToInitPositionCallbackHelper();
        }
    }

    void PitchSwipeLeftCompleted()
    {
        if (_callbackOnSwipeFinished != null)
        {
            _callbackOnSwipeFinished();
        }
    }

    void PitchSwipeRightCompleted()
    {
        if (_callbackOnSwipeFinished != null)
        {
            _callbackOnSwipeFinished();
        }
    }

    #endregion
}
