/*
 * Positions, fades, slides and scales a ball sprite held in a BallSkeletonController, using iTween
 * tweens that call completion methods on this object by name. Show resets the ball, fades it in
 * and moves it to the side of the current player type. MoveBallToNewPitchPosition slides it to the
 * duel winner's side, optionally with the background, and switches music. Callbacks are kept in
 * fields until SlideCompleted or MoveBallToPositionCompleted runs them, so a new move started
 * before the last one ends replaces the pending callback. An x scale of -1 on this transform
 * mirrors the whole ball view.
 */
using UnityEngine;
using System.Collections;

public class BallController : MonoBehaviour {

	private const float defaultBallYPos = 9f;

	public bool IsWhileAnimation;

	public BallSkeletonController Ball;
	private System.Action showFinishedCallback;
	private System.Action slideFinishedCallback;

	/// <summary>
	/// Set by DoGoalAnimation so that the next Reset restores the world z saved in
	/// initialZPosition.
	/// </summary>
	private bool isReadyToFixZ = false;
	private float initialZPosition;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetProperPosition() {
		transform.localPosition = new Vector3(GameManager.Instance.Background.GetWidth() * 0.5f, transform.localPosition.y, transform.localPosition.z);
	}

	public void Reset() {
		StopAllCoroutines();
		IsWhileAnimation = false;

		Ball.Sprite.GetComponent<ShowWithAlpha>().Stop();

		Ball.transform.position = new Vector3(5.1f, 28.7f, Ball.transform.position.z);
		Ball.transform.localScale = Vector3.one;
		// Alpha is set to zero so that the fade-in started by Show begins from an invisible ball.
		Ball.Sprite.color = new Color(Ball.Sprite.color.r, Ball.Sprite.color.g, Ball.Sprite.color.b, 0f);

		if (isReadyToFixZ) {
			Ball.transform.position = new Vector3(Ball.transform.position.x, Ball.transform.position.y, initialZPosition);
			isReadyToFixZ = false;
		}
    }
		
	public void Show(System.Action callback = null) {
		this.Reset();

		showFinishedCallback = callback;

		transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
		Utils.WaitForSecondsUtils(this, 0.25f, () => {
			Ball.Sprite.GetComponent<ShowWithAlpha>().Play(() => {
				// If CurrentPlayers is null, neither branch runs and the ball moves to the local
				// origin, Vector3.zero.
				bool isPlayerAt0 = false;
				Vector3 position = Vector3.zero;

				if(GameManager.Instance.PlayersController.CurrentPlayers != null){
					if( GameManager.Instance.PlayersController.PlayerType == PitchPosition.Offense || 
						GameManager.Instance.PlayersController.PlayerType == PitchPosition.MidFieldOffense){

						position = ballLeftPlayerPosition();
						isPlayerAt0 = true;
					}else{
						position = ballRightPlayerPosition();	
					}
				}

				if (isPlayerAt0) {
					transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
					Ball.transform.localPosition = new Vector3(-11.33f, Ball.transform.localPosition.y, Ball.transform.localPosition.z);
				} 
				// The delay is zero, so the facing is set as soon as the 0.45 second move ends.
				MoveBallToPosition(position, () => {
					SetProperDirectionBasingOnPossessionOfBall();
					return;
				}, 0f);
			});
		});
	}

	public void setProperDirection() {
		if (GameManager.Instance.CurrentDuelResult == DuelResult.Win) {
			transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
		} else {
			transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
		}
	}

		
	private void SetProperDirectionBasingOnPossessionOfBall()
	{
		if (GameManager.Instance.IsPlayerInPossessionOfBall)
		{
			transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
		}
		else{
			transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
		}
	}

	/// <summary>
	/// With instant, the ball is first made fully visible at 0.45 scale and default height, so a
	/// jump without an earlier Show still matches the state Show leaves. Slide then moves it to the
	/// winner's side, and the music crossfades to the goal-opportunity track or the gameplay track.
	/// </summary>
	public void MoveBallToNewPitchPosition(System.Action callback, bool doBackgroundSlide = true, bool instant = false) {
		if (instant) {
			Ball.Sprite.color = Color.white;
			Ball.gameObject.transform.localScale = Vector3.one * 0.45f;
			Ball.gameObject.transform.localPosition = new Vector3(Ball.gameObject.transform.localPosition.x, defaultBallYPos, Ball.gameObject.transform.localPosition.z);
		}
		setProperDirection();

		IsWhileAnimation = true;
		Slide(newBallPosition(), callback, doBackgroundSlide, instant);

		if (GameManager.Instance.IsGoalOpportunity()) {
			AudioManager.Instance.FadeBetweenMusicTracks(SoundEffects.GoalOpportunity, 0.5f, 0.5f);
		}
		else {
			AudioManager.Instance.FadeBetweenMusicTracks(SoundEffects.GameplayMusic, 0.5f, 0.5f);
		}

		AchievementsManager.Instance.HandleAchievementsOnNewDuel();
	}

	private Vector3 ballLeftPlayerPosition() {
		float positionX = centerPosition() - 7.1f;
		float newX = -GameManager.Instance.Background.GetDistanceBetweenPitchElements() * 0.5f - Ball.Holder.transform.localPosition.x * 0.6f - 7.1f;

		// Mirrors p about newX: p - 2(p - newX) = 2*newX - p. Example: element distance 10, holder
		// x 0, NewPitchPosition 4 gives center -15, p = -22.1 and newX = -12.1, so the result is
		// -2.1. The returned x is -2.1 - 17.73342 = -19.83342. At NewPitchPosition 3, p equals
		// newX and stays -12.1.
		positionX -= (positionX - newX) * 2f;
		return new Vector3(positionX - 17.73342f, defaultBallYPos, Ball.transform.localPosition.z);
	}

	private Vector3 ballRightPlayerPosition() {
		return new Vector3(centerPosition() + 7.1f, defaultBallYPos, Ball.transform.localPosition.z);
	}
	private float centerPosition() {
		// Each pitch step past 3 moves the center one element distance left, then it drops half an
		// element and 0.6 of the holder's local x. Example: NewPitchPosition 4, distance 10,
		// holder x 0 gives -10 - 5 - 0 = -15.
		float positionX = -(GameManager.Instance.NewPitchPosition - 3) * GameManager.Instance.Background.GetDistanceBetweenPitchElements() - GameManager.Instance.Background.GetDistanceBetweenPitchElements() * 0.5f - Ball.Holder.transform.localPosition.x * 0.6f;
		return positionX;
	}

	public float newBallPosition() {
		return  GameManager.Instance.CurrentDuelResult == DuelResult.Win ? ballLeftPlayerPosition().x : ballRightPlayerPosition().x;
	}

	private void Slide(float newXPosition, System.Action callback, bool doBackgroundSlide = true, bool instant = false) {		
		slideFinishedCallback = callback;

		float time = 0.25f;

		// The slide always starts from a fixed offset to the left player's x: 17.75 after a win
		// and 44.375 otherwise, whatever the ball's earlier position.
		float _ballLeftPlayerPositionX = ballLeftPlayerPosition().x;

		_ballLeftPlayerPositionX = GameManager.Instance.CurrentDuelResult == DuelResult.Win ? 
			_ballLeftPlayerPositionX + 17.75f : 
			_ballLeftPlayerPositionX + 44.375f;

		Ball.gameObject.transform.localPosition = new Vector3(_ballLeftPlayerPositionX, Ball.gameObject.transform.localPosition.y, Ball.gameObject.transform.localPosition.z);

		// An instant move skips the tween and calls the callback at once, without going through
		// SlideCompleted.
		if (instant) {
			Ball.gameObject.transform.localPosition = new Vector3(newXPosition, Ball.transform.localPosition.y, Ball.transform.localPosition.z);

			if (callback != null) {
				callback();
			}
		} else {
			// iTween sends SlideCompleted to this object when the 0.25 second linear move ends.
			Hashtable ht = iTween.Hash("islocal", true, "position", new Vector3(newXPosition, Ball.transform.localPosition.y, Ball.transform.localPosition.z), "time", time, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "SlideCompleted");
			iTween.MoveTo(Ball.gameObject, ht);
		}

		// The background tween uses the same 0.25 seconds, so the pitch and the ball arrive
		// together.
		if (doBackgroundSlide) {
			GameManager.Instance.Background.MoveFromTo(GameManager.Instance.Background.PreviousPosition, GameManager.Instance.Background.transform.localPosition, time);
		}
	}

	public void MoveBallToPosition(Vector3 position, System.Action callback, float delayAfterCompleted = 0) {
		_moveBallToPositionCompletedCallback = callback;
		Hashtable ht = iTween.Hash("islocal", true, "position", new Vector3(position.x, position.y, Ball.transform.localPosition.z), "time", 0.45, "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "MoveBallToPositionCompleted");
		iTween.MoveTo(Ball.gameObject, ht);

		// The 0.35 second scale tween ends before the 0.45 second move tween, and only the move's
		// completion fires the callback.
		ht = iTween.Hash("islocal", true, "scale", Vector3.one * 0.45f, "time", 0.35f, "easetype", iTween.EaseType.linear);
		iTween.ScaleTo(Ball.gameObject, ht);

		_delayAfterCompleted = delayAfterCompleted;
	}

	private System.Action _moveBallToPositionCompletedCallback;
	private float _delayAfterCompleted;	

	private void MoveBallToPositionCompleted() {

		System.Action _stuff = () => {
			if (_moveBallToPositionCompletedCallback != null) {
				_moveBallToPositionCompletedCallback();
			}
		};

		// Any positive delay waits one second before the callback runs. OrbsManager.NewRound below
		// runs right away either way, so it comes before a delayed callback.
		if (_delayAfterCompleted > 0) {
			Utils.WaitForSecondsUtils(this, 1f, () => {
				_stuff();
			});
		} else {
			_stuff();
		}

		OrbsManager.Instance.NewRound(false);
	}

	private void SlideCompleted() {
		if (slideFinishedCallback != null) {
			slideFinishedCallback();
		}

		IsWhileAnimation = false;
	}

	public void DoGoalAnimation(bool isPlayer, System.Action callback) {

		Debug.LogError("TODO: DoGoalAnimation");
		// The arc goes 21.3 units sideways and peaks 9.466667 up halfway along. A negative
		// distance sends it the other way when isPlayer is false.
		float distance = 21.300001f;
		float height = 9.466667f;

		if (!isPlayer) {
			distance *= -1f;
		}

		initialZPosition = Ball.transform.position.z;

		Vector3[] arr = new Vector3[3];
		arr[0] = Ball.transform.position;
		arr[1] = Ball.transform.position + new Vector3(distance * 0.5f, height, 0f);
		arr[2] = Ball.transform.position + new Vector3(distance, 0f, 0f);
		// The path is in world space, runs through three points and lasts 0.5 seconds. iTween
		// hands the callback, set as oncompleteparams, to DoGoalAnimationFinished.
		iTween.MoveTo(Ball.gameObject, iTween.Hash("isLocal", false, "easetype", iTween.EaseType.linear, "time", 0.5f, "movetopath", false, "path", arr, "oncompletetarget", gameObject, "oncompleteparams", callback, "oncomplete", "DoGoalAnimationFinished"));
	
		isReadyToFixZ = true;
	}

	public void ResetBallPositionAfterGoal() {
		Ball.transform.localPosition = new Vector3(Ball.transform.localPosition.x, Ball.transform.localPosition.y, 0);
	}
	public void SetBallOnGoalPosition() {
		// Raises local z by 11, then shifts world x by the 21.3 of the player's goal arc, placing
		// the ball at that arc's end without animating.
		Ball.transform.localPosition = new Vector3(Ball.transform.localPosition.x, Ball.transform.localPosition.y, Ball.transform.localPosition.z + 11f);
		float distance = 21.300001f;
		Ball.gameObject.transform.position = Ball.transform.position + new Vector3(distance, 0f, 0f);
	}


	private void DoGoalAnimationFinished(System.Action callback) {
		if (callback != null) {
			callback();
        }
	}
}
