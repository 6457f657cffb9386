/*
 * Drives one tile of a match-style board. It tracks its grid cell and color, and it reacts to
 * press, hover and release to build a chain of same-colored neighbours in OrbsManager's shared
 * SelectedOrbs list, drawing a line segment from each chained orb to the next one or to the
 * pointer. On release, the chain either goes to OrbsManager for removal, when it is long enough,
 * or is unwound. Color changes, removal and the double-bottle swap run as iTween chains whose next
 * step is named by a string and called on this GameObject. Each step's method name must therefore
 * match that string. The pending color and callbacks live in fields shared by those steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Orb : MonoBehaviour
{
	public OrbColor Color;
	public OrbState State;
	public tk2dSprite Sprite;
	public int CurrentRow;
	public int CurrentColumn;
	public Vector3 CurrentPosition;
	public bool IsCurrentlySelected;
	public tk2dBaseSprite Shine;
	public GameObject PlaceForTimer;
	public OrbDragController OrbMoveController;
	public LineRenderer CurrentLineRenderer;
	public bool IsRendererFinished = false;
	public tk2dTextMesh CurrentDamage;
	public tk2dTextMesh CurrentDamageOutline;
	public tk2dSpriteAnimator Stars;
	public GameObject TutorialMask;
	
	private tk2dSpriteAnimator _spriteAnimator;
	public int ComboGroupID;
	private System.Action _removeAnimationFinishedCallback;
	private System.Action _changeAnimationFinishedCallback;
	private System.Action _spawnAnimationFinishedCallback;
	private OrbTimerController _orbTimer;
	/// <summary>
	/// Only consulted during the in-game tutorial: a locked orb refuses presses, and hovering it
	/// unlocks the next highlighted orb.
	/// </summary>
	public bool IsLocked = false;
	/// <summary>
	/// Starts at 1; ChangeToDoubleBottleInProgress raises it to 2.
	/// </summary>
	public float StaminaMultiplier = 1;
	
	/// <summary>
	/// Vector2.zero doubles as "not measured yet", so a zero-sized sprite or a missing Sprite is
	/// measured again on every read.
	/// </summary>
	private Vector2 _orbSize = Vector2.zero;
	public Vector2 OrbSize
	{
		get
		{
			if (_orbSize == Vector2.zero && Sprite != null)
			{
				_orbSize = new Vector2(Sprite.CurrentSprite.GetUntrimmedBounds().size.x, Sprite.CurrentSprite.GetUntrimmedBounds().size.y);
			}
			return _orbSize;
		}
	}
	
	private void Start()
	{
		_spriteAnimator = GetComponent<tk2dSpriteAnimator>();
		GetComponent<tk2dUIItem>().OnHoverOver += hoverOver;
		GetComponent<tk2dUIItem>().OnHoverOut += hoverOut;
	}
	
	/// <summary>
	/// OrbColor.Count is the "no pending color" sentinel, the same value OrbsManager uses for
	/// SelectedColor when nothing is being dragged.
	/// </summary>
	private OrbColor _newOrbColor = OrbColor.Count;
	
	private void Update()
	{
		// While this orb's segment is still open, its far end follows the pointer, placed 0.1 in
		// front of the orb on z so it draws over the board.
		if (CurrentLineRenderer != null && !IsRendererFinished)
		{
			Vector3 mousePosition = CameraManager.Instance.MainCamera.camera.ScreenToWorldPoint(Input.mousePosition);
			CurrentLineRenderer.SetPosition(1, new Vector3(mousePosition.x, mousePosition.y, transform.position.z - 0.1f));
		}
		
		// A closed segment gets a fresh end width between 1.25 and 1.75 every frame, which makes
		// it flicker.
		if (CurrentLineRenderer != null && IsRendererFinished)
		{
			CurrentLineRenderer.SetWidth(1.5f, Random.Range(1.25f, 1.75f));
		}
	}
	
	public void ShowTutorialMask(float delay = 0)
	{
		TutorialMask.SetActive(true);
		TutorialMask.transform.localScale = Vector3.zero;
		iTween.ScaleTo(TutorialMask, iTween.Hash("time", 0.1f, "scale", Vector3.one, "delay", delay));
	}
	public void HideTutorialMask()
	{
		TutorialMask.SetActive(false);
	}
	
	/// <summary>
	/// Reports only the drag controller's swap animation; color, spawn and removal tweens are not
	/// reflected here.
	/// </summary>
	public bool IsWhileAnyAnimation
	{
		get
		{
			return OrbMoveController.IsWhileSwapAnimation;
		}
	}
	
	/// <summary>
	/// Frees the board cell at once, so later board scans no longer see this orb, although it stays
	/// visible. It then shrinks to zero over 0.25 s. After that, RemoveWithAnimationScaleFinished
	/// plays a burst clip, and the clip's animation event invokes the callback and destroys the
	/// object.
	/// </summary>
	public void RemoveWithAnimation(System.Action callback = null, bool doParticleAnimation = false, System.Action callbackOnParticlesFinish = null)
	{
		
		OrbsManager.Instance.RemoveOrbFromBoard(CurrentRow, CurrentColumn);
		_removeAnimationFinishedCallback = callback;
		iTween.ScaleTo(gameObject, iTween.Hash("isLocal", true
		                               ,"time", 0.25f
		                               ,"scale", Vector3.zero
		                               ,"easetype", iTween.EaseType.easeInOutBack.ToString()
		                               ,"oncompletetarget", gameObject
		                               ,"oncomplete", "RemoveWithAnimationScaleFinished"));
	}
	
	public void ChangeToRandomColor(System.Action callback = null, float delay = 0, bool isFromShuffle = false)
	{
		OrbColor newColor = OrbsManager.Instance.GetRandomColor(isFromShuffle, true);
		ChangeToNewColor(newColor, callback, delay);
	}
	
	/// <summary>
	/// A color flip in four timed steps, each started by the previous one's oncomplete. The shine
	/// fades in (0.25 s), the orb turns to y 270 (0.125 s), the sprite swaps and the orb turns back
	/// (0.125 s), and the shine fades out (0.25 s). The caller's callback fires when the turn-back
	/// ends, before the final fade. A second call before the chain ends overwrites the pending
	/// color and callback.
	/// </summary>
	public void ChangeToNewColor(OrbColor newColor, System.Action callback = null, float delay = 0, bool useStars = false)
	{
		//Tworzenie metody:
		System.Action startTweeningAction = () => {
			_newOrbColor = newColor;
			_changeAnimationFinishedCallback = callback;
			Shine.gameObject.SetActive(true);
			// Alpha starts at 0 so the fade-in begins from invisible whatever alpha a previous run
			// left behind.
			Shine.color = new Color(Shine.color.r, Shine.color.g, Shine.color.b, 0);
			Hashtable ht = iTween.Hash("from", 0f,
			                           "to", 1f,
			                           "time", 0.25f,
			                           "easetype", iTween.EaseType.linear.ToString(),
			                           "onupdate", "setShineAlpha",
			                           "oncompletetarget", gameObject,
			                           "oncomplete", "shineUpFinished");
			iTween.ValueTo(gameObject, ht);
			
			if (useStars) {
				Stars.gameObject.SetActive(true);
				Stars.Play();
			}
		};

		if (delay > 0) {
			//Wywywołanie metody za czas delay:
			Utils.WaitForSecondsUtils(this, delay, startTweeningAction);
		} else {
			startTweeningAction();
		}
	}

	private void shineUpFinished()
	{
		// Turns to 270° about y, edge-on to the camera, so the sprite swap in the next step
		// happens while the orb is not visible.
		iTween.RotateTo(gameObject, iTween.Hash("isLocal", true
		                                ,"time", 0.125f
		                                ,"y", 270f
		                                ,"easetype", iTween.EaseType.linear.ToString()
		                                ,"oncompletetarget", gameObject
		                                ,"oncomplete", "changeToRandomColorHalf"));
	}
	
	private void setShineAlpha(float newValue)
	{
		Shine.color = new Color(Shine.color.r, Shine.color.g, Shine.color.b, newValue);
	}
	
	private void changeToRandomColorHalf()
	{
		// Passes checkIfOrbIsActive false, so the new sprite is not tinted inactive even if
		// controls are off.
		SetOrbColor(_newOrbColor, false, false, false);
		Shine.color = new Color(Shine.color.r, Shine.color.g, Shine.color.b, 1);
		iTween.RotateTo(gameObject, iTween.Hash("isLocal", true
		                                ,"time", 0.125f
		                                ,"y", 0f
		                                ,"easetype", iTween.EaseType.linear.ToString()
		                                ,"oncompletetarget", gameObject
		                                ,"oncomplete", "changeToRandomColorFinished"));
	}
	
	private void changeToRandomColorFinished()
	{
		Hashtable ht = iTween.Hash("from", 1f,
		                           "to", 0f,
		                           "time", 0.25f,
		                           "easetype", iTween.EaseType.linear.ToString(),
		                           "onupdate", "setShineAlpha",
		                           "oncompletetarget", gameObject,
		                           "oncomplete", "changeToRandomColorFinishedShineFinished");
		iTween.ValueTo(gameObject, ht);
		// Runs as the fade-out starts, not when it ends.
		if (_changeAnimationFinishedCallback != null)
		{
			_changeAnimationFinishedCallback();
		}
	}
	
	private void changeToRandomColorFinishedShineFinished()
	{
		// Restores white tint and hides the shine so the next selection or flip starts from a
		// clean state.
		Shine.color = UnityEngine.Color.white;
		SetShine(0);
	}
	
	private void RemoveWithAnimationScaleFinished()
	{
		// Replaces any earlier handler; the removal clip is expected to carry an animation event,
		// and that event is the only route to RemoveAnimationFinished here.
		_spriteAnimator.AnimationEventTriggered = delegate(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip, int frame) {
			RemoveAnimationFinished();
		};


		// Clip names follow the switch as written (for example Green plays the "yellow" clip), and
		// any color not listed keeps "blue".
		string color= "blue";

		switch(Color)
		{
			case OrbColor.Blue:
			color = "blue";
			break;
			case OrbColor.Green:
			color = "yellow";
			break;
			case OrbColor.Purple:
			color = "purple";
			break;
			case OrbColor.Red:
			color = "red";
			break;
			case OrbColor.White:
			color = "blue";
			break;
			case OrbColor.Yellow:
			color = "green";
			break;
		}
		
		// The size suffix comes from the last combo length: under 6 gives "_small", 6 to 8 gives
		// no suffix, 9 or more gives "_big". Example: a 7-orb combo with a Red orb plays "red".
		if(OrbsManager.Instance.LastComboStreakSize < 6)
		{
			color = color+"_small";
		}
		else if(OrbsManager.Instance.LastComboStreakSize >= 9)
		{
			color = color+"_big";
		}
		
		// A random quarter-turn varies how the burst looks, and restoring scale 1 undoes the
		// shrink so the clip is visible.
		gameObject.transform.Rotate(new Vector3(0,0,Random.Range(0,4)*90));
		gameObject.transform.localScale = Vector3.one;
		_spriteAnimator.Play(color);
	}
	
	private void ParticleAnimation(System.Action callback = null)
	{
		OrbParticleController particleController = Instantiate(OrbsManager.Instance.OrbParticleControllerPrefab) as OrbParticleController;
		// Keeps the prefab's own depth while taking the orb's x and y in the shared parent.
		float prefabZ = particleController.transform.position.z;

		particleController.transform.parent = transform.parent;
		particleController.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, prefabZ);
		particleController.transform.localScale = Vector3.one;
		particleController.SetOrbType(Color);

		GameObject goal = GameManager.Instance.PlayersController.CurrentPlayerHUDController.PowerCalculatedLabel.gameObject;
		if (Color == OrbColor.White)
		{
			goal = GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.ProgressBar.gameObject;
		}

		particleController.Start(new Vector3(goal.transform.position.x,goal.transform.position.y,particleController.transform.position.z),Random.Range(0f,0.25f),callback);
	}
	
	/// <summary>
	/// The callback runs before Destroy, so it can still read this orb's fields.
	/// </summary>
	private void RemoveAnimationFinished()
	{
		if (_removeAnimationFinishedCallback != null)
		{
			_removeAnimationFinishedCallback();
		}
		Destroy(gameObject);
	}
	
	public void SpawnAnimation(System.Action callback = null, float _delayTime = 0, bool withAnimation = true)
	{
		gameObject.SetActive(true);
		// Lifts the orb 6.6 orb heights above its place (for example 6.6 units for a 1-unit
		// sprite) so the drag controller can drop it into CurrentPosition.
		transform.localPosition += new Vector3(0, OrbSize.y * 1.1f * 6);

		System.Action placeOrb = () => {
			OrbMoveController.SetOrbOnPlace(callback, true, withAnimation);
		};

		if (_delayTime > 0) {
			Utils.WaitForSecondsUtils(this, _delayTime, placeOrb);
		} else {
			placeOrb.Invoke();
		}
	}
	
	private void SpawnAnimationFinished()
	{
		if (_spawnAnimationFinishedCallback != null)
		{
			_spawnAnimationFinishedCallback();
		}
		
	}

	/// <summary>
	/// Only rewrites board bookkeeping: row 5 moved 2 places ends at row 3 and takes that cell's
	/// base position. The visual move comes from MoveDown.
	/// </summary>
	public void MoveDownVirtual(int numberOfPlacesDown = 1)
	{
		ChangeVirtualPosition(CurrentRow - numberOfPlacesDown, CurrentColumn);
	}
	
	/// <summary>
	/// Ignores numberOfPlacesDown and animates toward whatever CurrentPosition MoveDownVirtual
	/// already stored.
	/// </summary>
	public void MoveDown(int numberOfPlacesDown = 1, System.Action callback = null)
	{
		OrbMoveController.SetOrbOnPlace(callback, true, true);
	}
	
	private void ChangeVirtualPosition(int _newRow, int _newColumn)
	{
		// The old cell is cleared before the new one is written, so moving onto the same cell
		// still leaves this orb on the board.
		OrbsManager.Instance.Board[CurrentRow, CurrentColumn] = null;
		CurrentRow = _newRow;
		CurrentColumn = _newColumn;
		CurrentPosition = (Vector3)OrbsManager.Instance.BoardOrbsBasePositions[CurrentRow, CurrentColumn];
		OrbsManager.Instance.Board[CurrentRow, CurrentColumn] = this;
	}
	
	public void Swap(Orb otherOrb)
	{
		OrbMoveController.Swap(otherOrb);
		// Any hint being worked out is stopped, since the swap changes the board it was computed
		// from.
		HintManager.Instance.StopCalculation();
	}
	
	public void SetNewScale(float _newScale)
	{
		Sprite.scale = Vector3.one * _newScale;
	}
	
	public void SetOrbAtPosition(Vector2 _position)
	{
		transform.localPosition = new Vector3(_position.x, _position.y, transform.localPosition.z);
		CurrentPosition = transform.localPosition;
	}
	
	/// <summary>
	/// Sprite names are the lower-cased color plus "_orb", with "2" inserted for double stamina:
	/// White doubled gives "white2_orb" and "white2_orb_glow". Blue's glow adds "_new" and uses its
	/// own shine offset. The inactive tint is applied only when checking is on, controls are
	/// unavailable and normal color is not forced; nothing here resets a tint already applied.
	/// </summary>
	public void SetOrbColor(OrbColor _newColor, bool doubleStamina = false, bool checkIfOrbIsActive = true, bool forceNormalColor = false)
	{
		Color = _newColor;

		Sprite.SetSprite(string.Format("{0}_orb", doubleStamina ? Color.ToString().ToLower() + "2" : Color.ToString().ToLower()));
		Shine.SetSprite(string.Format("{0}_orb_glow{1}", doubleStamina ? Color.ToString().ToLower() + "2" : Color.ToString().ToLower(), Color == OrbColor.Blue ? "_new" : string.Empty));

		if (Color == OrbColor.Blue) {
			Shine.transform.localPosition = new Vector3(-0.08846283f, -0.07077026f, Shine.transform.localPosition.z);
		}
		else {
			Shine.transform.localPosition = new Vector3(-0.2147665f, 0.06136179f, Shine.transform.localPosition.z);
		}

		if (checkIfOrbIsActive && !OrbsManager.Instance.IsControlsAvailable && !forceNormalColor) {
			SetColor(Constants.InactiveOrb);
		}
	}
	
	public void SetColor(Color color)
	{
		Sprite.color = color;
	}
	
	public void ShowTimer()
	{
		OrbTimerController timerPrefab = Resources.Load<OrbTimerController>("Prefabs/OrbTimer"); 
		_orbTimer = Instantiate(timerPrefab) as OrbTimerController;
		_orbTimer.transform.parent = PlaceForTimer.transform;
		_orbTimer.transform.localPosition = Vector3.zero;
		// When the timer runs out, the drag controller is told the button was released, ending the
		// player's hold.
		_orbTimer.SetTime(3, 3,
		                  delegate {
			OrbMoveController.ButtonRelease();
		});
	}
	
	public void HideTimer()
	{
		if (_orbTimer != null)
		{
			// Coroutines are stopped before destruction so none runs on the timer after this call.
			_orbTimer.StopAllCoroutines();
			Destroy(_orbTimer.gameObject);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Expects every collider that can touch a selected orb to carry an Orb.
		Orb collidedOrb = other.gameObject.GetComponent<Orb>();
		// Only the orb being held pushes the other into a swap, and not while that orb is already
		// mid-swap.
		if ((IsCurrentlySelected) && !collidedOrb.IsWhileAnyAnimation)
		{
			collidedOrb.Swap(this);
		}
	}
	
	private void hoverOver()
	{
		if (!OrbsManager.Instance.IsControlsAvailable) {
			return;
		}

		// In the tutorial, hovering a locked orb unlocks the highlighted orb whose index equals
		// the current chain length, i.e. the next one the player must take. The orb still returns
		// if it stayed locked itself.
		if (TutorialManager.Instance.IsWhileInGameTutorial && IsLocked) {
			if (TutorialManager.Instance.TutorialHighlightedOrbs != null) {
				if (OrbsManager.Instance.SelectedOrbs.Count < TutorialManager.Instance.TutorialHighlightedOrbs.Count) {
					TutorialManager.Instance.TutorialHighlightedOrbs[OrbsManager.Instance.SelectedOrbs.Count].IsLocked = false;
				}
				if (IsLocked) {
					return;
				}
			}
		}


		// SelectedColor is not the sentinel only while a chain is being dragged.
		if (OrbsManager.Instance.SelectedColor != OrbColor.Count)
		{
			if (State == OrbState.Selected)
			{
				// Moving back onto the second-to-last chained orb drops the last one, which lets
				// the player retrace the chain.
				if (OrbsManager.Instance.SelectedOrbs.Count > 1 && OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count-2] == this) {
					OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count - 1].SetState(OrbState.Unselected);
				}
			}
			else
			{
				// A new orb joins only if it matches the chain color and lies at most 1 away from
				// the chain's current end.
				int distance = OrbsManager.Instance.DistanceBetweenOrbs(OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count - 1], this);
				if (Color == OrbsManager.Instance.SelectedColor && distance <= 1)
				{
					SetState(OrbState.Selected);
				}
			}
		}
	}
	
	private void hoverOut()
	{
	}
	
	public void OrbDown()
	{
		
		if (!OrbsManager.Instance.IsControlsAvailable) {
			return;
		}

		if (IsLocked || State == OrbState.Selected) {
			return;
		}

		// Presses are ignored during tutorial steps strictly between 2 and 7 and strictly between
		// 7 and 11.
		if (TutorialManager.Instance.CurrentStep > 2 && TutorialManager.Instance.CurrentStep < 7 || TutorialManager.Instance.CurrentStep > 7 && TutorialManager.Instance.CurrentStep < 11) {
			return;
		}
		
		// SelectedColor is set before SetState, because the chain logic in hoverOver and SetState
		// reads it.
		OrbsManager.Instance.SelectedColor = Color;
		SetState(OrbState.Selected);
		OrbsManager.Instance.StartManipulation();

	}
	
	public void OrbReleased()
	{
		
		if (!OrbsManager.Instance.IsControlsAvailable) {
			return;
		}

		if (State != OrbState.Selected) {
			return;
		}


		if (!TutorialManager.Instance.IsWhileInGameTutorial) {
			OrbsManager.Instance.TurnOffAvailability(true, true);
		}
		
		OrbColor orbColor = OrbsManager.Instance.SelectedColor;
		// Resetting to the sentinel first makes the SetState(Unselected) calls below skip power
		// updates and selection sounds.
		OrbsManager.Instance.SelectedColor = OrbColor.Count;
		// Outside the tutorial a chain of 3 or more is removed. Inside it, the chain must be at
		// least as long as the highlighted orb list.
		if (OrbsManager.Instance.SelectedOrbs.Count >= 3 && !TutorialManager.Instance.IsWhileInGameTutorial || TutorialManager.Instance.IsWhileInGameTutorial && TutorialManager.Instance.TutorialHighlightedOrbs != null && OrbsManager.Instance.SelectedOrbs.Count >= TutorialManager.Instance.TutorialHighlightedOrbs.Count)
		{
			OrbsManager.Instance.RemoveSelectedOrbs(orbColor);
			TutorialManager.Instance.NotifyOrbReleased();
			
		}
		else
		{
		
			if (orbColor != OrbColor.White) {
				// Resets the gray stamina preview to the real stamina ratio, floored at 0.15.
				// Example: 10 of 200 gives 0.05, shown as 0.15. White chains use the player's bar,
				// other colors the opponent's.
				GameManager.Instance.PlayersController.CurrentOpponentHUDController.SetGrayStaminaPercent (Mathf.Max (0.15f, (float)GameManager.Instance.PlayersController.OpponentCurrentStamina / (float)GameManager.Instance.PlayersController.OpponentMaxStamina), true);
			} else {
				GameManager.Instance.PlayersController.CurrentPlayerHUDController.SetGrayStaminaPercent (Mathf.Max (0.15f, (float)GameManager.Instance.PlayersController.PlayerCurrentStamina / (float)GameManager.Instance.PlayersController.PlayerMaxStamina), false);
			}

			if (!TutorialManager.Instance.IsWhileInGameTutorial) {
				OrbsManager.Instance.TurnOnAvailability(false);
			}
			// Terminates only because SetState(Unselected) removes the orb from SelectedOrbs.
			// Unwinding from the end keeps each earlier orb's line reopen step valid.
			while(OrbsManager.Instance.SelectedOrbs.Count > 0)
			{
				OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count-1].SetState(OrbState.Unselected);
			}
			OrbsManager.Instance.EndManipulationWithoutCombo();
		}
	}
	
	public void StartLineRenderer(Vector3 currentPosition)
	{
		CurrentLineRenderer = 
			Instantiate(Color == OrbColor.Red ? OrbsManager.Instance.LineRendererRedPrefab : OrbsManager.Instance.LineRendererPrefab) as LineRenderer;
		// Both ends start on the orb so no stray segment shows before Update moves the free end.
		CurrentLineRenderer.SetPosition(0, currentPosition);
		CurrentLineRenderer.SetPosition(1, currentPosition);

		if (Color == OrbColor.Red) {
			// Red uses its own prefab and a fixed 75% alpha red; other colors take their particle
			// color.
			CurrentLineRenderer.SetColors(new Color(1, 0 ,0, 0.75f), new Color(1, 0 ,0, 0.75f));
		} else {
			CurrentLineRenderer.SetColors(GameGlobals.ColorForParticles(Color), GameGlobals.ColorForParticles(Color));
		}

		IsRendererFinished = false;
		// Registering the segment lets OrbsManager reach every segment of the chain, and
		// Unselected removes it again.
		OrbsManager.Instance.LineRenderers.Add(CurrentLineRenderer);
	}
	
	public void FinalizeLineRenderer(Vector3 lastPosition)
	{
		CurrentLineRenderer.SetPosition(1, lastPosition);
		IsRendererFinished = true;
	}
			   
	public void SetState(OrbState newState)
	{
		State = newState;
		switch (State) 
		{
			case OrbState.Selected:
			
				SetShine(2);
				iTween.ScaleTo(gameObject, new Vector3(1.025f, 1.025f, 1.025f), 0.15f);
				OrbsManager.Instance.SelectedOrbs.Add(this);
				// Each newly chained orb starts an open segment at itself, and the previous orb's
				// segment is closed onto this orb, so the chain is drawn as linked segments.
				StartLineRenderer(new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f));
				
				if (OrbsManager.Instance.SelectedOrbs.Count > 1)
				{
					OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count - 2].FinalizeLineRenderer(new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.1f));
				}
				GameManager.Instance.PlayersController.UpdatePlayerCalculatedPower();
				playSelectionSFX ();
				
				
				break;
			case OrbState.Unselected:
				if (OrbsManager.Instance.SelectedColor == Color)
				{
					SetShine(0);
				}
				else
				{
					SetShine(0);
				}
				iTween.ScaleTo(gameObject, new Vector3(1f, 1f, 1f), 0.15f);
				// The segment is removed from the manager's list before it is destroyed.
				OrbsManager.Instance.LineRenderers.Remove(CurrentLineRenderer);
				if (CurrentLineRenderer != null)
				{
					Destroy(CurrentLineRenderer.gameObject);
				}
				OrbsManager.Instance.SelectedOrbs.Remove(this);
				// The new chain end reopens its segment so it follows the pointer again, except
				// while OrbsManager is removing orbs.
				if (OrbsManager.Instance.SelectedOrbs.Count > 0 && !OrbsManager.Instance.IsWhileRemoveAnimation)
				{
					OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count - 1].IsRendererFinished = false;
				}
				if (OrbsManager.Instance.SelectedColor != OrbColor.Count)
				{
					GameManager.Instance.PlayersController.UpdatePlayerCalculatedPower();
				}
				SetCurrentDamage(0);
				if (OrbsManager.Instance.SelectedColor != OrbColor.Count)
				{
					playSelectionSFX ();
				}

				// In the tutorial an orb dropped from a non-empty chain locks again, so it must be
				// re-earned through the highlighted order.
				if (TutorialManager.Instance.IsWhileInGameTutorial && OrbsManager.Instance.SelectedOrbs.Count > 0) {
					IsLocked = true;
				}
				break;
			case OrbState.None:
				break;
		
		}
	}

	private void playSelectionSFX()
	{
		string[] stackSounds = null;

		switch (GameManager.TemporaryCurrentStadiumIndex) {
		case 0:
		case 1:
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		default:
			stackSounds = SoundEffects.OrbSelections;
			break;
		
		} 

		// Pitch steps with chain length: the first orb plays sound 0, the second sound 1, and
		// lengths past the array reuse the last sound.
		string sfxName = stackSounds [Mathf.Clamp (OrbsManager.Instance.SelectedOrbs.Count - 1, 0, stackSounds.Length - 1)];
		
		AudioManager.Instance.PlaySFX (sfxName);

	}

	public void SetShine(float shineSize)
	{
		// Only the sign matters: any positive size shows the glow, and zero or less hides it.
		if (shineSize > 0)
		{
			Shine.gameObject.SetActive(true);
		}
		else
		{
			Shine.gameObject.SetActive(false);
		}
	}
	
	public void SetCurrentDamage(int damage)
	{
		// Zero or negative hides the label. The outline's text is updated with it, but its active
		// state is not toggled here.
		if (damage <= 0)
		{
			CurrentDamage.gameObject.SetActive(false);
		}
		else
		{
			CurrentDamage.gameObject.SetActive(true);
			CurrentDamage.text = damage.ToString();
			CurrentDamageOutline.text = damage.ToString();
			CurrentDamage.color = GameGlobals.GetColorBasingOnOrbColor(Color);
		}
	}

	/// <summary>
	/// Shrinks to nothing in 0.25 s, then ChangeToDoubleBottleInProgress turns the orb into a
	/// double-stamina White one and grows it back over 0.25 s.
	/// </summary>
	public void ChangeToDoubleBottle()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("isLocal", true,
		                                       "scale", Vector3.zero,
		                                       "time", 0.25f,
		                                       "oncompletetarget", gameObject,
		                                       "oncomplete", "ChangeToDoubleBottleInProgress"));
	}


	private void ChangeToDoubleBottleInProgress()
	{
		StaminaMultiplier = 2;
		// Goes through the inactive-tint check, so it appears grayed if controls are off at that
		// moment.
		SetOrbColor(OrbColor.White, true);
		iTween.ScaleTo(gameObject, iTween.Hash("isLocal", true,
		                                       "scale", Vector3.one,
		                                       "time", 0.25f));
	}
}
