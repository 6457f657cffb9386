/*
 * Runs a coin toss. Play drops the coin in from above, gives it a random starting half-turn and a
 * random spin speed, and stores the caller's callback. Update then slows the spin every frame.
 * When the speed reaches zero, AnimateToClosestRotation picks the winning side from the Y angle,
 * or from the selected coin when CoinsController.ForceCoinRotationWin is set, and tweens the coin
 * flat to 0 or 180 degrees. That tween's completion plays a voice effect and passes the side to
 * the callback. Update also toggles Coin off while the game is paused, whether or not a toss is
 * running.
 */
using UnityEngine;
using System;
using System.Collections;

public class RotatingCoinController : MonoBehaviour
{   
    public GameObject Coin;
    /// <summary>
    /// Degrees turned per frame, because Update passes it to Rotate without scaling by deltaTime;
    /// Play overwrites this start value.
    /// </summary>
    float rotationSpeed = 15.0f;

    Action<int> finishedCallback;

    bool _started = false;
    bool _finished = false;
    /// <summary>
    /// Deceleration in degrees-per-frame lost per second. Play sets it to about 41, so the 5.0
    /// floor in Update is not reached during one toss.
    /// </summary>
    float _slowDowner = 3.0f;
    /// <summary>
    /// Stays at -1 until a side is picked; afterwards it holds an int cast of TossResult or the
    /// forced selected coin.
    /// </summary>
    int _wonSide = -1;

    int SelectedCoinNumber = 0;
    void Start()
    {

    }

    void Update()
    {
       if (_started && !_finished)
       {
           // Worked example: speed 35.6 with deceleration about 40.9 reaches zero after roughly
           // 35.6 / 40.9 ≈ 0.87 seconds. The deceleration itself falls only by about 0.09 in that
           // time.
           rotationSpeed -= _slowDowner * Time.deltaTime;
           _slowDowner -= 0.1f * Time.deltaTime;
           if (_slowDowner <= 5.0f)
               _slowDowner = 5.0f;

           // Setting _finished makes this the last spin frame. The Rotate below still applies this
           // frame's zero or slightly negative speed before the snap tween takes over.
           if (rotationSpeed <= 0.0f)
           {
               _finished = true;
               AnimateToClosestRotation();
           }

           transform.Rotate(0.0f, rotationSpeed, 0.0f);
       }
       Coin.SetActive(!GameManager.Instance.IsGamePaused);
    }

    void AnimateToClosestRotation()
    {
        // A Y angle within 90 degrees of 0 counts as Home. For example, 300 and 45 are Home, and
        // 100 and 200 are Away.
        float currentRotation = transform.localEulerAngles.y % 360.0f;

        if ((currentRotation >= 0.0f && currentRotation <= 90.0f) || (currentRotation >= 270.0f && currentRotation <= 360.0f))
        {
            _wonSide = (int)TossResult.Home;
        }
        else
        {
            _wonSide = (int)TossResult.Away;
        }
        
        // The flag is cleared after one use, so a forced result applies to a single toss.
        // SelectedCoinNumber is taken as is, so callers must pass a value matching TossResult's
        // numbering.
        if(CoinsController.ForceCoinRotationWin) 
        {
            _wonSide = SelectedCoinNumber;
            CoinsController.ForceCoinRotationWin = false;
        }
        // Home always rests at 0 degrees and Away at 180, whichever angle the spin stopped at.
        var finalAngle = _wonSide == (int)TossResult.Home ? 0.0f : 180.0f;
        // "oncompletetarget" sends the completion message back to this object, which owns
        // AnimateToClosestRotationFinished.
        Hashtable moveTweenArgs = iTween.Hash("islocal", true,
                                              "y", finalAngle,
                                              "time", 0.5f,
                                              "oncompletetarget", gameObject,
                                              "oncomplete", "AnimateToClosestRotationFinished");

        iTween.RotateTo(gameObject, moveTweenArgs);
    }

    void AnimateToClosestRotationFinished()
    {
        if (_wonSide == (int)TossResult.Home)
            AudioManager.Instance.PlaySFX(SoundEffects.VOCTails);
        else
            AudioManager.Instance.PlaySFX(SoundEffects.VOCHeads);

        // Play may be given a null callback; the sound still plays.
        if (finishedCallback != null)
        {
            finishedCallback(_wonSide);
        }
    }

    /// <summary>
    /// Must be called to start a toss. Update does nothing to the spin until _started is set, and
    /// re-calling Play resets _finished for another toss.
    /// </summary>
    public void Play(Action<int> callback, int selectedCoin)
    {
        SelectedCoinNumber = selectedCoin;

        // Flipping half the time makes the starting face a 50/50 choice, because the spin speeds
        // vary only slightly between tosses.
        if (UnityEngine.Random.Range(0.0f, 1.0f) >= 0.5f)
        {
            transform.Rotate(0.0f, 180.0f, 0.0f);
        }
        
        _started = true;
        _finished = false;

        rotationSpeed = UnityEngine.Random.Range(35.5f, 35.75f);
        _slowDowner = UnityEngine.Random.Range(40.8f, 41.0f);

        // Snaps the coin to 60 units above before the 0.4-second drop to (0, -12.5, -20) in local
        // space, so the coin falls in while it already spins.
        transform.localPosition = new Vector3(0.0f, 60.0f, 0.0f);
        Hashtable moveTweenArgs = iTween.Hash("islocal", true,
                                              "position", new Vector3(0.0f, -12.5f, -20.0f),
                                              "time", 0.4f);

        iTween.MoveTo(gameObject, moveTweenArgs);        

        AudioManager.Instance.PlaySFX("CoinRotation");
        finishedCallback = callback;
    }
}
