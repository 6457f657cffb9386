/*
 * Shows a pop-up map panel, places a ball on one of the `Circles` markers, blinks a run of
 * progress arrows, and after a pause arcs the ball to the new pitch position held by
 * `GameManager`. `Play` is the entry point. It clears the arrows and stores
 * `CurrentPitchPosition`, then `Show` and `ShowContent` scale `Content` up with iTween. The
 * tween's completion message `ShowContentFinished` runs a callback that reads `CurrentDuelResult`
 * and calls `MoveBallRight` on a win or `MoveBallLeft` on a loss. Those methods go through
 * `MoveBall` and end in `MoveBallFinished`, which clears the arrows again.
 * `currentBallPitchPosition` must be set before `ShowContent` reads it, and the last arrow run is
 * kept so `ChangeArrowsSides` can redraw it.
 */
using UnityEngine;

public class MapProgressAnimationController : MonoBehaviour
{
	public GameObject Content;
	public GameObject Ball;
	public GameObject[] Circles;
	public BoardOverlayController Overlay;
	public SquadMiniPortraitsController MapSquad;
	public GameObject OffensivePlayerPortrait;
	public tk2dSprite[] ProgressArrows;

	/// <summary>
	/// Index into `Circles` where the ball is placed when the panel opens. `Play` sets it, and
	/// `ShowContent` reads it when not starting from the middle.
	/// </summary>
	private int currentBallPitchPosition;
	/// <summary>
	/// Pitch position of the last arrow run, stored after the left-side decrement, so
	/// `ChangeArrowsSides` can step from it.
	/// </summary>
	private int currentPitchArrows;
	/// <summary>
	/// True when the last arrow run pointed left (red arrows).
	/// </summary>
	private bool currentArrowsResult;

	void Start ()
	{
		MapSquad.InitializeInGame ();
	}

	void Update ()
	{
		// Keyboard shortcuts: K shows, L hides, and the arrow keys move the ball with no callback.
		// The else-if chain handles at most one key per frame.
		if( Input.GetKeyDown(KeyCode.K))
		{
			Show();
		}
		else if( Input.GetKeyDown(KeyCode.L))
		{
			Hide();
		}
		else if (Input.GetKeyDown (KeyCode.RightArrow)) {

			MoveBallRight();
		}
		else if (Input.GetKeyDown (KeyCode.LeftArrow))
		{

			MoveBallLeft();
		}
	}

	public void Play(bool extendedTime = false, bool fromMiddle = false)
	{
		HideProgressArrows ();
		currentBallPitchPosition = GameManager.Instance.CurrentPitchPosition;
		// The portrait is reset to the x of `Circles[4]` on every play, because `MoveBallLeft` and
		// `MoveBallRight` may later slide it between circles 4 and 5.
		OffensivePlayerPortrait.transform.localPosition = new Vector3(Circles[4].transform.localPosition.x, OffensivePlayerPortrait.transform.localPosition.y, OffensivePlayerPortrait.transform.localPosition.z);
		Show(() =>
			{
				// Show Arrows and Move Ball
				TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.WaitForPitchMoveOnMap, true);
				// A win moves right and a loss moves left. Any other result leaves the ball where
				// `ShowContent` placed it.
				if (GameManager.Instance.CurrentDuelResult == DuelResult.Win) {

					// When starting from the middle, the ball sits between circles 2 and 3, so no
					// arrow run is shown.
					if(!fromMiddle) ShowProgressArrow(currentBallPitchPosition, false);
					MoveBallRight(() =>
						{
						}, extendedTime);
				} else if (GameManager.Instance.CurrentDuelResult == DuelResult.Lose) {

					if(!fromMiddle) ShowProgressArrow(currentBallPitchPosition, true);
					MoveBallLeft(() =>
						{
						}, extendedTime);
				}
			}, extendedTime, fromMiddle);
	}

	/// <summary>
	/// The blink timers in `showArrowAnimator` and `showHideArrow` are scheduled with the sprite as
	/// host. This stops that sprite's coroutines, restores full alpha and deactivates the sprite,
	/// so the endless show/hide toggling ends.
	/// </summary>
	void HideProgressArrows()
	{
		for(int i=0; i<ProgressArrows.Length; i++)
		{
			ProgressArrows[i].StopAllCoroutines();
			ProgressArrows[i].color = new Color(ProgressArrows[i].color.r,
			                                   ProgressArrows[i].color.g,
			                                   ProgressArrows[i].color.b, 1f);
			ProgressArrows[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates arrows `minIndex` to `maxIndex` inclusive, starting transparent, and staggers
	/// their first blink by 0.075 s each. For example, `(3, 7, false)` gives delays 0, 0.075, …,
	/// 0.3 for arrows 3 to 7, sweeping right. With `leftArrow` true the delays are (4 − step) ×
	/// 0.075, so arrow 7 starts first and the sweep runs leftward.
	/// </summary>
	void ShowArrows(int minIndex, int maxIndex, bool leftArrow)
	{
		float delay = 0.075f;
		int extraDelay = 0;
		for (int i=minIndex; i<=maxIndex; i++)
		{
			ProgressArrows[i].gameObject.SetActive (true);
			ProgressArrows[i].color = new Color (ProgressArrows[i].color.r,
			                                    ProgressArrows[i].color.g,
			                                    ProgressArrows[i].color.b, 0f);
			// Left (loss) arrows use `"arrow_r"` and right (win) arrows use `"arrow_g"`.
			ProgressArrows[i].SetSprite("arrow_" + (leftArrow ? "r" : "g"));
			float tempDelay = leftArrow ? (maxIndex - minIndex - extraDelay) * delay : extraDelay * delay;
			showArrowAnimator(ProgressArrows[i], tempDelay);
			extraDelay ++;
		}
	}

	void showArrowAnimator(tk2dBaseSprite sprite, float delay)
	{
		Utils.WaitForSecondsUtils(sprite, delay, () =>
			{
				showHideArrow(sprite, true, 0.35f, true);
			});
	}
	/// <summary>
	/// Every `delay` seconds this sets alpha to 1 or 0 and reschedules itself with the opposite
	/// value, so an arrow blinks with a 0.35 s half-period until `HideProgressArrows` stops the
	/// sprite's coroutines.
	/// </summary>
	void showHideArrow(tk2dBaseSprite sprite, bool show, float delay, bool isFirst = false)
	{
			Utils.WaitForSecondsUtils(sprite, delay, () =>
					{
						sprite.color = new Color (sprite.color.r,
						                                     sprite.color.g,
						                                     sprite.color.b,
						                                     show ? 1f : 0f);
						showHideArrow(sprite, !show ,delay); // Toggle between show/hide
					});
	}

	/// <summary>
	/// Maps pitch positions 0–4 to windows of five arrows that overlap their neighbours by two
	/// (0–4, 3–7, 6–10, 9–13, 12–16). Left arrows show the segment below the position, hence the
	/// decrement. For example, a loss at position 3 becomes 2 and lights arrows 6–10. Positions
	/// outside 0–4 light nothing but are still stored.
	/// </summary>
	void ShowProgressArrow(int pitchPosition, bool leftArrow, bool decreaseOnLeft = true)
	{
		if( leftArrow && decreaseOnLeft ) pitchPosition--;

		currentPitchArrows = pitchPosition;
		currentArrowsResult = leftArrow;
		switch (pitchPosition)
		{
			case 0:
				ShowArrows(0, 4, leftArrow);
				break;
			case 1:
				ShowArrows(3, 7, leftArrow);
				break;
			case 2:
				ShowArrows(6, 10, leftArrow);
				break;
			case 3:
				ShowArrows(9, 13, leftArrow);
				break;
			case 4:
				ShowArrows(12, 16, leftArrow);
				break;
		}
	}

	/// <summary>
	/// Redraws the run pointing the other way over the adjacent segment, without the left
	/// decrement. Example: a loss stored as position 2 (left) becomes position 3 pointing right,
	/// lighting arrows 9–13.
	/// </summary>
	public void ChangeArrowsSides()
	{
		HideProgressArrows ();
		ShowProgressArrow (currentPitchArrows + (currentArrowsResult ? 1 : -1), !currentArrowsResult, false);
	}

	void Show(System.Action callback = null, bool extendedTime = false, bool fromMiddle = false)
	{
		// The overlay is shown before the content scale-in starts.
		Overlay.Show ();
		ShowContent(() =>
			{
				if(callback != null) callback();
			}, extendedTime, fromMiddle);
	}

	void ShowContent(System.Action callback = null, bool extendedTime = false, bool fromMiddle = false)
	{
		HintManager.Instance.RemoveHint ();
		// From the middle, the ball sits halfway between circles 2 and 3, 5 units above circle 2.
		if( fromMiddle )
		{
		Ball.transform.localPosition = new Vector3((Circles [2].transform.localPosition.x 
		                                           + Circles [3].transform.localPosition.x) * 0.5f
		                                          , Circles [2].transform.localPosition.y + 5f
		                                          , Ball.transform.localPosition.z);
		}
		else
		{
			Ball.transform.localPosition = new Vector3(Circles [currentBallPitchPosition].transform.localPosition.x,
		                                               Circles [currentBallPitchPosition].transform.localPosition.y,
		                                               Ball.transform.localPosition.z);
		}

		// `Content` starts at zero scale and grows to full over 0.3 s (extended) or 0.2 s. iTween
		// then sends `ShowContentFinished` to this game object with the callback as its parameter.
		Content.transform.localScale = Vector3.zero;
		Content.SetActive(true);
		iTween.ScaleTo(Content, iTween.Hash(
			"isLocal", true,
			"scale", Vector3.one,
			"time", extendedTime ? 0.3f : 0.2f,
			"oncompletetarget", gameObject,
			"oncomplete", "ShowContentFinished",
			"oncompleteparams", callback));
	}

	void ShowContentFinished(System.Action callback)
	{
		if(callback != null) callback();
	}

	public void Hide()
	{
		HideContent(() =>
			{
				Overlay.Hide(null);
			});
	}

	void HideContent(System.Action callback = null)
	{
		// Stops the ball's arc tween by the name `MoveBall` gives it, before the panel shrinks.
		iTween.StopByName (Ball, "MoveBall");
		Content.transform.localScale = Vector3.one;
		iTween.ScaleTo(Content, iTween.Hash(
			"isLocal", true,
			"scale", Vector3.zero,
			"time", 0.2f,
			"oncompletetarget", gameObject,
			"oncomplete", "HideContentFinished",
			"oncompleteparams", callback));
	}

	void HideContentFinished(System.Action callback)
	{
		// `Content` is deactivated only after the 0.2 s shrink. Then the callback runs, which for
		// `Hide` hides the overlay.
		Content.SetActive(false);
		if (callback != null) callback();
	}

	/// <summary>
	/// The ball is first snapped to `Circles[NewPitchPosition + 1]`, the circle it leaves from, if
	/// that index exists. It then arcs to `Circles[NewPitchPosition]`. If the new position is
	/// negative, the target is instead 7.1 units left of the snapped position. Example: new
	/// position 2 means start at circle 3 and end at circle 2.
	/// </summary>
	void MoveBallLeft(System.Action callback = null, bool extendedTime = false)
	{
		int nextIndex = GameManager.Instance.NewPitchPosition + 1;
		Vector3 firstPosition = nextIndex < Circles.Length ? Circles[nextIndex].transform.localPosition : Ball.transform.localPosition;
		firstPosition.z = Ball.transform.localPosition.z;
		Ball.transform.localPosition = firstPosition;


		int nextNextIndex = GameManager.Instance.NewPitchPosition;
		Vector3 secondPosition = nextNextIndex >= 0 ? Circles[nextNextIndex].transform.localPosition : Ball.transform.localPosition - new Vector3(7.1f, 0f, 0f);
		MoveBall(secondPosition, callback, extendedTime);

		// Leaving position 5 also slides the portrait from circle 5 back to circle 4, taking 1 or
		// 2 s to match the ball's wait.
		if (GameManager.Instance.PreviousPitchPosition == 5)
		{
			OffensivePlayerPortrait.transform.localPosition = new Vector3(Circles[5].transform.localPosition.x, OffensivePlayerPortrait.transform.localPosition.y, OffensivePlayerPortrait.transform.localPosition.z);
			iTween.MoveTo(OffensivePlayerPortrait, iTween.Hash("isLocal", true, "time", extendedTime ? 2f : 1f, "easetype", iTween.EaseType.linear, "x", Circles[4].transform.localPosition.x));
		}
	}

	/// <summary>
	/// Mirrors `MoveBallLeft`: the ball starts at `Circles[NewPitchPosition - 1]` and ends at
	/// `Circles[NewPitchPosition]`. Past the last circle, the target is 7.1 units to the right.
	/// Reaching position 5 slides the portrait from circle 4 to circle 5.
	/// </summary>
	void MoveBallRight(System.Action callback = null, bool extendedTime = false)
	{
		int nextIndex = GameManager.Instance.NewPitchPosition - 1;
		Vector3 firstPosition = nextIndex < Circles.Length ? Circles[nextIndex].transform.localPosition : Ball.transform.localPosition;
		
		firstPosition.z = Ball.transform.localPosition.z;
		Ball.transform.localPosition = firstPosition;

		int nextNextIndex = GameManager.Instance.NewPitchPosition;
		Vector3 secondPosition = nextNextIndex < Circles.Length ? Circles[nextNextIndex].transform.localPosition : Ball.transform.localPosition + new Vector3(7.1f, 0f, 0f);

		MoveBall(secondPosition, callback, extendedTime);

		if (nextNextIndex == 5)
		{
			OffensivePlayerPortrait.transform.localPosition = new Vector3(Circles[4].transform.localPosition.x, OffensivePlayerPortrait.transform.localPosition.y, OffensivePlayerPortrait.transform.localPosition.z);
			iTween.MoveTo(OffensivePlayerPortrait, iTween.Hash("isLocal", true, "time", extendedTime ? 2f : 1f, "easetype", iTween.EaseType.linear, "x", Circles[5].transform.localPosition.x));
		}
	}

	/// <summary>
	/// Waits 1 s (2 s extended), then reads the ball's position at that moment and arcs it over 0.5
	/// s with ease-in. The middle path point sits halfway in x and 0.5 above the target's y.
	/// Example: from x 0 to x 10 at y 3, the middle point is (5, 3.5). The tween is named
	/// `"MoveBall"` so `HideContent` can stop it.
	/// </summary>
	void MoveBall(Vector3 newPosition, System.Action callback = null, bool extendedTime = false)
	{
		Utils.WaitForSecondsUtils(this, extendedTime ? 2f : 1f, () =>
			{
				newPosition = new Vector3(newPosition.x, newPosition.y, Ball.transform.localPosition.z);
				Vector3[] path = new Vector3[3];
				path[0] = Ball.transform.localPosition;
				path[1] = new Vector3((Ball.transform.localPosition.x + newPosition.x) / 2, newPosition.y + 0.5f, newPosition.z);
				path[2] = newPosition;
				
				iTween.MoveTo(Ball, iTween.Hash("name", "MoveBall", "isLocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "path", path, "movetopath", false, "oncompletetarget", gameObject, "oncomplete", "MoveBallFinished", "oncompleteparams", callback));
			});
	}

	/// <summary>
	/// Sent by iTween when the ball lands; the arrows are cleared before the caller's callback
	/// runs.
	/// </summary>
	void MoveBallFinished(System.Action callback = null)
	{
		
		HideProgressArrows ();
		if (callback != null)
		{
			callback();
		}
	}
}
