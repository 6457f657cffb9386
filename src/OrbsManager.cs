/*
 * Keeps a 6×7 grid of orbs and runs its whole life cycle. It builds or restores a board, weights
 * random colours by the players assigned to a pitch position, finds combos, drops orbs into gaps
 * and refills until a line of three is still possible, and settles a move's power and passive
 * skills. Board, BoardOrbsBasePositions and orbsGenerationProbabilities are shared by most
 * methods, and slot positions are computed once in Awake before any orb is placed. A finished
 * chain runs RemoveSelectedOrbs, then the removal animation and CheckForTriggeringPassiveSkill
 * side by side, then notifyReadyToFinishMoveAction, MoveOrbsDown, SpawnNewOrbs and
 * CreateOrbsAndCheckForCombos.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/**
 * OrbsManager is a Singleton, that manage all information and logics concerning
 * the orbs on the board.
 */
public class OrbsManager : MonoBehaviour
{
	/// <summary>
	/// Holds orbs as [row, column], 6 rows by 7 columns. Row 0 is where falling orbs settle:
	/// MoveOrbsDown closes gaps toward lower row indices, and slot y positions grow with the row
	/// index. A null entry is an empty slot between removal and refill.
	/// </summary>
	public Orb[,] Board;
	/// <summary>
	/// Local position of each slot centre in LayerBoard space. It is filled once in Awake and used
	/// both to place orbs and to map pointer positions back to slots.
	/// </summary>
	public Vector2[,] BoardOrbsBasePositions;
	public GameObject TutorialContainer;
	public GameObject LayerBoard;
	public GameObject LayerBoardBackgrounds;
	public GameObject LayerCombos;
	/// <summary>
	/// Orb count of the most recently removed chain. It sets the shake duration and is reset to 0
	/// when availability is turned off, a board is prepared or a shuffle starts.
	/// </summary>
	public int LastComboStreakSize;
	/// <summary>
	/// One counter per colour index, replaced with a fresh zeroed array of six wherever the streak
	/// size is reset.
	/// </summary>
	public int[] LastColorsInComboStreak;
	public OrbParticleController OrbParticleControllerPrefab;
	public BoardOverlayController BoardOverlay;
	private OrbBackground[,] OrbsBackgrounds;
	private Vector2 _orbSize;
	private float _orbScaleFactor;
	/// <summary>
	/// Scales the power of white orbs in CalculatePower; 1.0 leaves it unchanged.
	/// </summary>
	public float StaminaOrbPowerMultiplier = 1.0f;
	public bool IsWhileRemoveAnimation = false;
	public LineRenderer LineRendererPrefab;
	public LineRenderer LineRendererRedPrefab;
	/// <summary>
	/// OrbColor.Count stands for "no colour", the same sentinel the combo scans use for lastColor.
	/// </summary>
	public OrbColor SelectedColor = OrbColor.Count;
	public List<Orb> SelectedOrbs = new List<Orb>();
	public List<LineRenderer> LineRenderers = new List<LineRenderer>();
	public Material LineMaterial;
	private bool _isControlsAvailable;
	public bool IsWhileShuffle = false;
	private static OrbsManager _instance = null;
	/// <summary>
	/// These events are reachable only through the Subscribe methods below. The with-animations
	/// event fires at the start of MoveOrbsDown, the plain one from OrbMoveFinishedWithAction, and
	/// the new-round one from NewRound.
	/// </summary>
	private event System.Action<int> healingEvent;
	private event System.Action orbsMovementFinishedWithAnimationsEvent;
	private event System.Action orbsMovementFinishedEvent;
	private event System.Action newRoundActionEvent;

	public static event System.Action OnChangeIsControlsAvailableEvent;

	/// <summary>
	/// The first OrbsManager to run Awake; null until then.
	/// </summary>
	public static OrbsManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// The first instance wins, and later instances leave _instance and their own fields untouched.
	/// FillBoardPositions runs here because every orb placement reads BoardOrbsBasePositions, and
	/// it needs CameraManager.Instance and LayerBoard to be ready. The GameManager subscription
	/// keeps orb weights in step with pitch-position changes.
	/// </summary>
	private void Awake()
	{
		if (_instance != null)
		{
			return;
		}

		_instance = this;
		_instance.Board = new Orb[6, 7];
		_instance.OrbsBackgrounds = new OrbBackground[6, 7];
		_instance.BoardOrbsBasePositions = new Vector2[6, 7];
		_instance.FillBoardPositions();
		_instance.OrbParticleControllerPrefab = Resources.Load<OrbParticleController>("Prefabs/OrbParticle_2");
		_instance.LineRendererPrefab = Resources.Load<LineRenderer>("Prefabs/OrbLineRenderer");
		GameManager.Instance.OnPitchPositionChanged += GenerateProbabilities;
	}

	public void SubscribeToHealingEvent(System.Action<int> action)
	{
		healingEvent += action;
	}

	#region EVENTS
	/// <summary>
	/// Subscribe to event that triggers after one turn completion (all orbs in mouth)
	/// </summary>
	public void SubscribeToOrbsMovementFinishedWithAnimationsEvent(System.Action action)
	{
		orbsMovementFinishedWithAnimationsEvent += action;
	}

	public void SubscribeToNewRoundAction(System.Action action)
	{
		newRoundActionEvent += action;
	}

	/// <summary>
	/// Triggers an event that starts every new turn
	/// </summary>
	public void NewRound(bool increaseTime = true)
	{
		if (increaseTime)
		{
			GameManager.Instance.MatchTimer.increaseTimeByTurn();
		}
		// Subscribers run before the analytics record is built, so any GameManager state they
		// change is what the record captures.
		newRoundActionEvent();
		// One analytics record per turn. Its three five-slot arrays start zeroed.
		PowerupsActionDuringTurn action = new PowerupsActionDuringTurn();
		action.Turn = GameManager.Instance.CurrentTurn;
		action.Movesleft = (int)GameManager.Instance.MatchTimer.timeLeft;
		action.Position = VaultManager.Instance.PitchPositionToMetricsName(GameManager.Instance.CurrentPitchPosition);
		action.Matchscore = VaultManager.Instance.MatchScoreToAnalyticsString();
		action.SpecificPowerupUses = new int[5];
		action.SpecificPowerupBuys = new int[5];
		action.SpecificPowerupHCSpent = new int[5];
		PowerupsManager.Instance.PowerupsActions.Add(action);
		// The record keeps the turn number from before this increment.
		GameManager.Instance.CurrentTurn++;
		AchievementsManager.Instance.HandleAchievementsOnNewRound();
	}

	/// <summary>
	/// Unsubscribe from event that tirggers after one turn completion (all orbs in mouht)
	/// </summary>
	public void UnSubscribeToOrbsMovementFinishedWithAnimationsEvent(System.Action action)
	{
		orbsMovementFinishedWithAnimationsEvent -= action;
	}

	/// <summary>
	/// Subscribe to event that triggers after one turn completion (after orbs movement animation, without animations after it)
	/// </summary>
	public void SubscribeToOrbsMovementFinishedEvent(System.Action action)
	{
		orbsMovementFinishedEvent += action;
	}

	/// <summary>
	/// Unsubscribe from event that tirggers after one turn completion (without animations after it)
	/// </summary>
	public void UnSubscribeToOrbsMovementFinishedEvent(System.Action action)
	{
		orbsMovementFinishedEvent -= action;
	}
	#endregion

	/// <summary>
	/// Gets or sets value representing if player can currently control the game orbs.
	/// </summary>
	/// <value>
	/// The value representing if player can currently control the orbs.
	/// </value>
	public bool IsControlsAvailable
	{
		get
		{
			return _isControlsAvailable;
		}

		set
		{
			// The event fires on every assignment, even when the value does not change.
			_isControlsAvailable = value;

			if (OnChangeIsControlsAvailableEvent != null)
			{
				OnChangeIsControlsAvailableEvent();
			}
		}
	}

	/// <summary>
	/// Calculate the board position of each orb, based on its size and offset.
	/// Uses the camera screen size to auto-proportion between different screen sizes.
	/// </summary>
	private void FillBoardPositions()
	{
		// A throwaway orb is created only to read its OrbSize. DestroyImmediate removes it at once
		// so it never stays on the board.
		Orb itemToGetSize = CreateOrb(OrbColor.White);
		Vector2 orbSize = itemToGetSize.OrbSize;
		DestroyImmediate(itemToGetSize.gameObject);
		// Scales orbs so seven of them span the screen width. For example, screen width 70 and
		// OrbSize (2, 2) give a factor of 70 / 7 / 2 = 5 and a scaled size of (10, 10).
		_orbScaleFactor = CameraManager.Instance.ScreenSize.width / 7f / orbSize.x;
		_orbSize = orbSize * _orbScaleFactor;
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				// Columns step by the scaled height and rows by 0.965 of the scaled width. With
				// the (10, 10) size above, slot [0,0] sits at (5 + 0 - 17.75 + 1, 5 + 0 - 1) =
				// (-11.75, 4), and slot [1,0] at y = 4 + 9.65 = 13.65.
				BoardOrbsBasePositions[i, j] = new Vector2(
					_orbSize.y * 0.5f + _orbSize.y * j - 17.75f + _orbSize.x * 0.1f,
					_orbSize.x * 0.5f + _orbSize.x * 0.965f * i - _orbSize.x * 0.1f);
			}
		}
	}

	public float GetOrbScaleFactor()
	{
		return _orbScaleFactor;
	}

	public void ClearBoard()
	{
		// Unity defers Destroy to the end of the frame, so the child count taken first and
		// GetChild(i) stay valid for the whole loop.
		var boardChildCount = LayerBoard.transform.childCount;
		for (int i = 0; i < boardChildCount; i++)
		{
			Destroy(LayerBoard.transform.GetChild(i).gameObject);
		}
		// A new array drops every orb reference at once.
		Board = new Orb[6, 7];
	}

	public Vector2 GetBoardSize()
	{
		return new Vector2(7f * _orbSize.x, 6f * _orbSize.y);
	}

	/// <summary>
	/// Only clears the reference; the orb's GameObject is left to the caller.
	/// </summary>
	public void RemoveOrbFromBoard(int _row, int _column)
	{
		Board[_row, _column] = null;
	}

	/// <summary>
	/// Returns (row, column) packed into a Vector2, not a position. Every slot is tested, and ties
	/// go to the later slot because of &lt;=. If the nearest centre is more than half an orb width
	/// away, the passed last row and column come back. With orb width 10, a point 6 units from
	/// every centre returns (_lastRow, _lastColumn).
	/// </summary>
	public Vector2 GetNearestBoardPosition(Vector3 _position, int _lastRow = 0, int _lastColumn = 0)
	{
		Vector2 position = new Vector2(_position.x, _position.y);
		float nearestDistance = CameraManager.Instance.ScreenSize.width;
		int nearestRow = _lastRow;
		int nearestColumn = _lastColumn;

		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				float distance = Vector2.Distance(position, BoardOrbsBasePositions[i, j]);
				if (distance <= nearestDistance)
				{
					nearestDistance = distance;
					nearestRow = i;
					nearestColumn = j;
				}
			}
		}

		if (nearestDistance > _orbSize.x * 0.5f)
		{
			nearestRow = _lastRow;
			nearestColumn = _lastColumn;
		}

		return new Vector2((float)nearestRow, (float)nearestColumn);
	}

	/// <summary>
	/// Prepares the board by creating orb objects and put them in position.
	/// If preparedBoard is null, generate random orbs. 
	/// Used for generating board and setting saved state.
	/// </summary>
	/// <param name="preparedBoard">Prepared board of integers, defining type of orb on the board.</param>
	public void PrepareBoard(Action callback = null, bool withAnimation = true, int[,] preparedBoard = null, bool forceNormalColor = false, bool lockOrbs = false, bool whiteOrbsAllowed = true)
	{
		TutorialManager.Instance.TutorialHighlightedOrbs = null;
		IsControlsAvailable = false;
		ClearBoard();
		FillBoard(preparedBoard, forceNormalColor, lockOrbs, whiteOrbsAllowed);
		// With animation, the callback and the hint calculation wait for the last orb's spawn
		// animation. Without it, the callback runs at once and no hint calculation is started
		// here.
		if (withAnimation)
		{
			DoBoardEnterAnimation(() =>
			{
				if (callback != null)
				{
					callback();
				}
				HintManager.Instance.StartCalculation(false, 2f);
			});
		}
		else
		{
			if (callback != null)
			{
				callback();
			}
		}
		// In the no-animation path these resets run after the callback, so that callback still
		// sees the old streak values.
		LastComboStreakSize = 0;
		LastColorsInComboStreak = new int[6];
    }

	/// <summary>
	/// Ignored while a shuffle runs or before the match starts. Controls go off without overlay or
	/// greying. A 2-second shake at strength 0.25 starts after 0.25 s, and _finishedCallback turns
	/// controls back on 0.25 + 1.2 = 1.45 s after the call.
	/// </summary>
	public void ShuffleOrbs(Action callback = null)
	{
		if (IsWhileShuffle || !GameManager.Instance.IsMatchStarted)
		{
			return;
		}
		
		IsWhileShuffle = true;
		HintManager.Instance.RemoveHint();
		TurnOffAvailability(false, false);
		Instance.LastComboStreakSize = 0;

		Action _finishedCallback = () =>
		{
			IsWhileShuffle = false;
			Instance.TurnOnAvailability();
			if (callback != null)
			{
				callback();
			}
		};

		Utils.WaitForSecondsUtils(this, 0.25f, () =>
		{
			puzzlePiecesShakeAnimation(2f, 0.25f);

			Utils.WaitForSecondsUtils(this, 1.2f, () =>
			{
				_finishedCallback();
			});
		});

		// The two loops recolour the board along its twelve diagonals of constant column minus
		// row. They start with the single cell [5,0] at delay 0 and end with [0,6] at 11 × 0.15 =
		// 1.65 s. The first loop covers column minus row from −5 to 0 and the second from 1 to 6,
		// so each slot is recoloured exactly once and every slot must hold an orb.
		float delay = 0.0f;
		float delayStep = 0.15f;
		for (var i = 0; i < 6; i++)
		{
			// For i = 2 this visits [5,2], [4,1] and [3,0], all at the same delay.
			for (var j = 0; (i - j) >= 0; j++)
			{
				int row = 5 - j;
				int column = i - j;
				var _orb = Board[row, column];
				_orb.ChangeToRandomColor(null, delay);
			}

			delay += delayStep;
		}

		for (var i = 5; i >= 0; i--)
		{
			// For i = 5 this visits [5,6], [4,5] down to [0,1]; for i = 0 it visits only [0,6].
			for (var j = 0; (i - j) >= 0; j++)
			{
				int row = i - j;
				int column = 6 - j;
				var _orb = Board[row, column];
				_orb.ChangeToRandomColor(null, delay);
			}

			delay += delayStep;
		}
    }

	/// <summary>
	/// Each row gets one more delay step, from 0.15 s for row 0 to 0.9 s for row 5. Every orb is
	/// deactivated before its spawn animation is started. Only [5,6], the last to start, carries
	/// the callback; with withAnimation false the callback runs immediately while the animations
	/// still play. The callback must be non-null, since lastCallback calls it directly.
	/// </summary>
	public void DoBoardEnterAnimation(Action callback = null, bool withAnimation = true)
	{
		Action lastCallback = () =>
		{
			callback();
		};
		float increaseDelay = 0.0f;
		for (int i = 0; i < 6; i++)
		{
			increaseDelay += 0.15f;
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				orb.gameObject.SetActive(false);
				orb.SpawnAnimation((i == 5 && j == 6) ? (withAnimation ? lastCallback : null) : null, increaseDelay);
			}
		}
		if (!withAnimation && lastCallback != null)
		{
			lastCallback();
		}
	}

	/// <summary>
	/// Fills the board with game orb objects..
	/// </summary>
	/// <param name="preparedBoard">Prepared board of integers, defining type of orb on the board.</param>
	public void FillBoard(int[,] preparedBoard = null, bool forceNormalColor = false, bool lockOrbs = false, bool whiteOrbsAllowed = true)
	{
		// Without a prepared board each slot gets a weighted random colour. A prepared board's
		// integers are cast straight to OrbColor and must be indexed [row, column] with at least
		// 6×7 entries. The lock flag is applied to every new orb.
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb newOrb = null;
				if (preparedBoard != null)
				{
					newOrb = CreateOrb((OrbColor)preparedBoard[i, j], forceNormalColor);
				}
				else
				{
					newOrb = CreateRandomOrb(forceNormalColor, whiteOrbsAllowed);
				}
				newOrb.IsLocked = lockOrbs;
				SetOrbAtSlot(newOrb, i, j);
			}
		}
	}

	/// <summary>
	/// Sets the orb at slot on the game board.
	/// </summary>
	/// <param name="_orb">Orb object</param>
	/// <param name="row">Row where to set orb</param>
	/// <param name="column">Column where to set orb</param>
	public void SetOrbAtSlot(Orb _orb, int row, int column)
	{
		// Sets the orb's own row and column along with the Board entry so both stay consistent.
		// Any orb already in the slot is overwritten, not destroyed.
		Vector2 position = BoardOrbsBasePositions[row, column];
		_orb.SetOrbAtPosition(position);
		_orb.CurrentRow = row;
		_orb.CurrentColumn = column;
		Board[row, column] = _orb;
    }

	/// <summary>
	/// Generates the probabilities of random orbs on the board.
	/// GenerateProbabilities uses current pitch position, or new pitch position.
	/// </summary>
	public void GenerateProbabilities() 
    {
		// Uses NewPitchPosition, not CurrentPitchPosition.
		GenerateProbabilitiesBasingOnPlayersInNewPitchPosition(GameManager.Instance.NewPitchPosition);
	}

	/// <summary>
	/// Builds a six-entry weight array indexed by OrbColor; pitch positions out of range return
	/// early and keep the previous array. For example, take randomOrbProbabilities [0.4, 0.2, 0.1,
	/// 0.3]. With a secondary colour: primary 0.4, secondary 0.2, index 5 gets 0.1, and three other
	/// colours get 0.3 / 3 = 0.1 each. Without one: primary 0.4 + 0.1 = 0.5, index 5 gets 0.1, and
	/// four others get (0.3 + 0.1) / 4 = 0.1 each.
	/// </summary>
	public void GenerateProbabilitiesBasingOnPlayersInNewPitchPosition(int pitchPosition)
	{
		int twosidedPitchPosition = pitchPosition;
		if (twosidedPitchPosition < (int)BallTrackPosition.OwnGoal
			|| twosidedPitchPosition > (int)BallTrackPosition.OpponentGoal)
		{
			return;
		}

		int PitchOwner = twosidedPitchPosition;
		// Positions above 4 reuse the formation entry for 4.
		if (PitchOwner > 4)
		{
			PitchOwner = 4;
		}

		// The array is replaced before it is filled, so entries not assigned below stay 0.
		orbsGenerationProbabilities = new float[6];
		float[] randomOrbProbabilities = Constants.GetGenerationProbabilities(
			SharedManager.Instance.CurrentMapData.PPGenerateRatio_Player);

		List<PlayerEntity> playersOnThisPitchPosition = new List<PlayerEntity>();
		// Copies each player's stats into fresh PlayerEntity objects, so the summing below leaves
		// formation data unchanged. The formation must hold at least one player for this position.
		for (int i = 0; i < FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)PitchOwner].Count; i++)
		{
			PlayerEntity playerEntity = new PlayerEntity();
			foreach (KeyValuePair<PlayerStats, int> pair in FormationManager.Instance.GetSelectedFormation.Players[(PitchPosition)PitchOwner][i].Stats)
			{
				playerEntity.Stats[pair.Key] = pair.Value;
			}
			playersOnThisPitchPosition.Add(playerEntity);
		}

		// Adds every other player's stats into the first copy, which then stands for the whole
		// position.
		for (int i = 1; i < playersOnThisPitchPosition.Count; i++)
		{
			foreach (KeyValuePair<PlayerStats, int> pair in playersOnThisPitchPosition[i].Stats)
			{
				playersOnThisPitchPosition[0].Stats[pair.Key] += playersOnThisPitchPosition[i].Stats[pair.Key];
			}
		}

		// Only the top two ranked colours are singled out, and a second colour whose value is 0 is
		// not treated as secondary.
		List<OrbColorStat> sortedStatsOfPlayer = GameGlobals.SortedStatsOfPlayer(playersOnThisPitchPosition[0]);
		OrbColor FirstMostValuableOrbColor = sortedStatsOfPlayer[0].Orb;
		OrbColor SecondMostValuableOrbColor = sortedStatsOfPlayer[1].Orb;

		bool HasSecondMostValuableIsSecondary = false;

		orbsGenerationProbabilities[(int)FirstMostValuableOrbColor] = randomOrbProbabilities[0];

		if (sortedStatsOfPlayer[1].Value > 0)
		{
			orbsGenerationProbabilities[(int)SecondMostValuableOrbColor] = randomOrbProbabilities[1];
			HasSecondMostValuableIsSecondary = true;
		}

		// Index 5 gets its own fixed weight; GetRandomColor treats index 5 as the white orb.
		orbsGenerationProbabilities[5] = randomOrbProbabilities[2];

		float generalCategoryProbability = randomOrbProbabilities[3];
		if (!HasSecondMostValuableIsSecondary)
		{
			orbsGenerationProbabilities[(int)FirstMostValuableOrbColor] += randomOrbProbabilities[1] * 0.5f;
			generalCategoryProbability += randomOrbProbabilities[1] * 0.5f;
			generalCategoryProbability = generalCategoryProbability / 4;
		}
		else
		{
			generalCategoryProbability = generalCategoryProbability / 3;
		}

		// Every remaining non-white colour in the list gets the shared weight. The second-ranked
		// colour joins them when its value was 0.
		for (int i = 0; i < sortedStatsOfPlayer.Count; ++i)
		{
			if (sortedStatsOfPlayer[i].Orb != FirstMostValuableOrbColor
			 && (sortedStatsOfPlayer[i].Orb != SecondMostValuableOrbColor || !HasSecondMostValuableIsSecondary)
			 && sortedStatsOfPlayer[i].Orb != OrbColor.White)
			{
				orbsGenerationProbabilities[(int)sortedStatsOfPlayer[i].Orb] = generalCategoryProbability;
			}
		}
    }

	/// <summary>
	/// Null until the first successful generation, and until then GetRandomColor falls back to
	/// uniform colours.
	/// </summary>
	private float[] orbsGenerationProbabilities;

	public void GenerateProbabilities(int pitchPosition)
	{
		GenerateProbabilitiesBasingOnPlayersInNewPitchPosition(pitchPosition);
	}

	/// <summary>
	/// Gets the random color of an orb depending on generation probabilities.
	/// </summary>
	/// <returns>The random color of an orb.</returns>
	public OrbColor GetRandomColor(bool isFromShuffle = false, bool whiteOrbsAllowed = true)
	{
		// Without weights, colours are uniform. Integer Random.Range excludes its maximum, so this
		// picks 0..5 with white and 0..4 without.
		if (orbsGenerationProbabilities == null)
		{
			if (whiteOrbsAllowed)
			{
				return (OrbColor)UnityEngine.Random.Range(0, 6);
			}
			else
			{
				return (OrbColor)UnityEngine.Random.Range(0, 5);
			}
		}

		// Weighted roll over running sums. The last entry is never added, so any roll beyond the
		// first five sums lands on index 5. With weights [0.4, 0.1, 0.1, 0.1, 0.2, 0.1], a roll of
		// 0.65 passes 0.4, 0.5 and 0.6 and stops at 0.7, giving colour 3; a roll of 0.95 exceeds
		// 0.9 and gives 5.
		float rand = UnityEngine.Random.Range(0.0f, 1.0f);
		float summedProbabilities = 0.0f;

		int i;
		for (i = 0; i < orbsGenerationProbabilities.Length - 1; i++)
		{
			summedProbabilities += orbsGenerationProbabilities[i];
			if (rand <= summedProbabilities)
			{
				break;
			}
		}
        // The reroll is uniform over the five non-white colours and ignores the weights.
        if (!whiteOrbsAllowed && i == 5)
        {
            // if white orb random is not allowed, reroll the dice
            return (OrbColor)UnityEngine.Random.Range(0, 5);
        }
		return (OrbColor)i;
	}

	/// <summary>
	/// Rejection sampling over all six colours. It ends because only one of the six values is
	/// rejected.
	/// </summary>
	private OrbColor GetRandomDifferentColorThanPassed(OrbColor _notThisColor)
	{
		OrbColor randomColor = (OrbColor)UnityEngine.Random.Range(0, 6);
		while (randomColor == _notThisColor)
		{
			randomColor = (OrbColor)UnityEngine.Random.Range(0, 6);
		}
		return randomColor;
	}

	/// <summary>
	/// Creates the random orb, but doesn't add it to board, returns new orb object.
	/// </summary>
	/// <returns>New orb object.</returns>
	public Orb CreateRandomOrb(bool forceNormalColor = false, bool whiteOrbsAllowed = true)
	{
		return CreateOrb(GetRandomColor(false, whiteOrbsAllowed), forceNormalColor);
	}

	/// <summary>
	/// Creates the random orb and add it to board in given slot.
	/// </summary>
	/// <returns>New orb object.</returns>
	/// <param name="_row">Row where to set orb</param>
	/// <param name="_column">Column where to set orb</param>
	public Orb CreateRandomOrbAndSetToSlot(int _row, int _column)
	{
		// Uses the default flags: white allowed, normal colour not forced.
		Orb newOrb = CreateRandomOrb();
		SetOrbAtSlot(newOrb, _row, _column);
		return newOrb;
	}

	/// <summary>
	/// Creates orb with given color. Create game object with Orb behaviour.
	/// </summary>
	/// <param name="_color">Color of the orb</param>
	public Orb CreateOrb(OrbColor _color, bool forceNormalColor = false)
	{
		// Loads the prefab on every call. The orb is parented to LayerBoard at its origin and
		// scaled by _orbScaleFactor; SetOrbAtSlot must still place it.
		Orb orbPrefab = Resources.Load<Orb>("Prefabs/Orb");
		var orb = Instantiate(orbPrefab) as Orb;
		orb.transform.parent = LayerBoard.transform;
		orb.transform.localPosition = Vector3.zero;
		orb.SetNewScale(_orbScaleFactor);
		orb.SetOrbColor(_color, false, true, forceNormalColor);
        return orb;
	}

	/// <summary>
	/// Remove combos from board, by changing color of one of orb in combo group.
	/// Used in generating board and shuffling orbs.
	/// </summary>
	public void RemoveCombosFromBoard()
	{
		// Repeats full row and column passes until one pass changes nothing, because a recolour
		// can start a new run elsewhere. combo counts repeats after a run's first orb, so combo 2
		// marks the third orb: in R R R G the third R is recoloured. Every slot must hold an orb,
		// and recolours use uniform colours, not the weights.
		bool isCleaned = false;
		while (!isCleaned)
		{
			isCleaned = true;
			for (int i = 0; i < 6; i++)
			{
				int combo = 0;
				OrbColor lastColor = OrbColor.Count;
				for (int j = 0; j < 7; j++)
				{
					if (Board[i, j].Color == lastColor)
					{
						combo++;
					}
					else
					{
						combo = 0;
					}
					if (combo >= 2)
					{
						isCleaned = false;
						Board[i, j].SetOrbColor(GetRandomDifferentColorThanPassed(Board[i, j].Color));
					}
					// Read after any recolour, so the run continues from the new colour.
					lastColor = Board[i, j].Color;
				}
			}
			for (int j = 0; j < 7; j++)
			{
				int combo = 0;
				OrbColor lastColor = OrbColor.Count;
				for (int i = 0; i < 6; i++)
				{
					if (Board[i, j].Color == lastColor)
					{
						combo++;
					}
					else
					{
						combo = 0;
					}
					if (combo >= 2)
					{
						isCleaned = false;
						Board[i, j].SetOrbColor(GetRandomDifferentColorThanPassed(Board[i, j].Color));
					}
					lastColor = Board[i, j].Color;
				}
			}
		}
	}

	/// <summary>
	/// Looks only for straight runs of three; a null slot breaks a run. Returns at the first run
	/// found and false otherwise.
	/// </summary>
	public bool CheckIfAnyComboOnBoard()
	{
		bool comboFound = false;
		for (int i = 0; i < 6; i++)
		{
			int combo = 1;
			OrbColor lastColor = OrbColor.Count;

			for (int j = 0; j < 7; j++)
			{
				if (Board[i, j] != null)
				{
					if (Board[i, j].Color == lastColor)
					{
						combo++;
					}
					else
					{
						combo = 1;
					}
					if (combo >= 3)
					{
						return true;
					}
					lastColor = Board[i, j].Color;
				}
				else
				{
					lastColor = OrbColor.Count;
				}
			}
		}
		for (int j = 0; j < 7; j++)
		{
			int combo = 1;
			OrbColor lastColor = OrbColor.Count;
			for (int i = 0; i < 6; i++)
			{
				if (Board[i, j] != null)
				{
					if (Board[i, j].Color == lastColor)
					{
						combo++;
					}
					else
					{
						combo = 1;
					}
					if (combo >= 3)
					{
						return true;
					}
					lastColor = Board[i, j].Color;
				}
				else
				{
					lastColor = OrbColor.Count;
				}
			}
		}
		return comboFound;
	}

	/// <summary>
	/// Collects straight runs in rows and columns, merges those sharing a slot when asked, and
	/// reports a weighted orb count through the callback. The board is not changed.
	/// </summary>
	public void CheckForCombosOnBoard(
		 bool clearCombo = true,
		 Action<int> orbsInComboCallback = null,
		 bool calculateMerged = true,
		 OrbColor _valuableColor = OrbColor.Count,
		 OrbColor _secondaryValuableColor = OrbColor.Count)
	{
		List<List<BoardSlotHelper>> combos = new List<List<BoardSlotHelper>>();
		for (int d = 0; d < 2; d++)
		{
			// d = 0: rows, d = 1: columns; a run of three or more orbs of one colour is a combo
			for (int a = 0; a < (d == 0 ? 6 : 7); a++)
			{
				List<BoardSlotHelper> run = new List<BoardSlotHelper>();
				// b goes one step past the last slot, where orb is null, so a run ending at the
				// board edge is still flushed.
				for (int b = 0; b <= (d == 0 ? 7 : 6); b++)
				{
					Orb orb = b < (d == 0 ? 7 : 6) ? (d == 0 ? Board[a, b] : Board[b, a]) : null;
					// A run ends at an empty slot or a colour change. Runs of three or more are
					// copied before the reused list is cleared.
					if (orb == null || (run.Count > 0 && run[0].Color != orb.Color))
					{
						if (run.Count >= 3)
						{
							CopyComboToList(run, combos);
						}
						run.Clear();
					}
					if (orb != null)
					{
						run.Add(new BoardSlotHelper { Row = d == 0 ? a : b, Column = d == 0 ? b : a, Color = orb.Color });
					}
				}
			}
		}
		// Crossing combos of one colour share an orb and count as one
		for (int i = 0; calculateMerged && i < combos.Count; i++)
		{
			// Shared slots are found by BoardSlotHelper equality through Contains. After a merge,
			// j restarts from the end, so combos already checked are tested again against the
			// grown one. A red row of three and a red column of three crossing at one slot give
			// five slots.
			for (int j = combos.Count - 1; j > i; j--)
			{
				if (combos[j].Exists(s => combos[i].Contains(s)))
				{
					combos[i] = MergeCombos(combos[i], combos[j]);
					combos.RemoveAt(j);
					j = combos.Count;
				}
			}
		}
		int orbsInCombo = 0;
		for (int i = 0; i < combos.Count; i++)
		{
			OrbColor color = combos[i][0].Color;
			// Each orb of a valuable colour counts with its HintManager weight; every other orb
			// counts 1. The five-slot red combo above, with red as _valuableColor, adds 5 ×
			// VALUABLE_COLOR_WEIGHT.
			orbsInCombo += combos[i].Count * (color == _valuableColor ? HintManager.VALUABLE_COLOR_WEIGHT : color == _secondaryValuableColor ? HintManager.SECONDARY_VALUABLE_COLOR_WEIGHT : 1);
		}
		if (orbsInComboCallback != null)
		{
			orbsInComboCallback(orbsInCombo);
		}
	}

	/// <summary>
	/// Copies the run so that clearing the reused list leaves the stored combo intact.
	/// </summary>
	private void CopyComboToList(List<BoardSlotHelper> _combo, List<List<BoardSlotHelper>> _listOfCombos)
	{
		List<BoardSlotHelper> newList = new List<BoardSlotHelper>();
		for (int i = 0; i < _combo.Count; i++)
		{
			newList.Add(_combo[i]);
		}
		_listOfCombos.Add(newList);
	}

	/// <summary>
	/// Union without duplicates; the result follows HashSet enumeration order, not board order.
	/// </summary>
	private List<BoardSlotHelper> MergeCombos(List<BoardSlotHelper> _combo1, List<BoardSlotHelper> _combo2)
	{
		List<BoardSlotHelper> newList = new List<BoardSlotHelper>();
		HashSet<BoardSlotHelper> newHash = new HashSet<BoardSlotHelper>();
		for (int i = 0; i < _combo1.Count; i++)
		{
			newHash.Add(_combo1[i]);
		}
		for (int i = 0; i < _combo2.Count; i++)
		{
			newHash.Add(_combo2[i]);
		}
		for (int i = 0; i < newHash.Count; i++)
		{
			newList.Add(newHash.ElementAt<BoardSlotHelper>(i));
		}

		return newList;
	}

	/// <summary>
	/// True when two different combos hold an entry with the same row, column and colour.
	/// </summary>
	private bool IsAnyMergeAvailableInList(List<Combo> _list)
	{
		for (int i = 0; i < _list.Count; i++)
		{
			Combo combo1 = _list[i];
			for (int j = 0; j < _list.Count; j++)
			{
				if (i != j)
				{
					var combo2 = _list[j];
					for (int elIndex = 0; elIndex < combo1.Count; elIndex++)
					{
						for (int elIndex2 = 0; elIndex2 < combo2.Count; elIndex2++)
						{
							if (combo1.Data[elIndex].Row == combo2.Data[elIndex2].Row)
							{
								if (combo1.Data[elIndex].Column == combo2.Data[elIndex2].Column)
								{
									if (combo1.Data[elIndex].Color == combo2.Data[elIndex2].Color)
									{
										return true;
									}
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// -1 marks an orb not yet assigned to a group, and CheckCombos needs every orb reset first.
	/// </summary>
	private void CleanBoardComboIDs()
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if (Board[i, j] != null)
				{
					Board[i, j].ComboGroupID = -1;
				}
			}
		}
	}

	/// <summary>
	/// Looks at all eight surrounding slots and the orb's own slot; the orb itself is skipped
	/// because its group ID is already set. Each neighbour found is tagged with the group ID before
	/// it is returned, so it is never collected twice.
	/// </summary>
	private List<Orb> GetOrbNeighbours(Orb orb)
	{
		List<Orb> comboNeighbours = new List<Orb>();
		List<int> nValues = new List<int> { -1, 0, 1 };
		for (int ni = 0; ni < nValues.Count; ni++)
		{
			for (int nj = 0; nj < nValues.Count; nj++)
			{
				int testI = orb.CurrentRow + nValues[ni];
				int testJ = orb.CurrentColumn + nValues[nj];
				if (testI >= 0 && testI <= 5 && testJ >= 0 && testJ <= 6 && Board[testI, testJ] != null && Board[testI, testJ].Color == orb.Color && Board[testI, testJ].ComboGroupID == -1)
				{
					Board[testI, testJ].ComboGroupID = orb.ComboGroupID;
					comboNeighbours.Add(Board[testI, testJ]);
				}
			}
		}
		return comboNeighbours;
	}

	/// <summary>
	/// Depth-first flood fill through same-coloured neighbours, diagonals included. Recursion depth
	/// is bounded by the 42 slots.
	/// </summary>
	private void CheckOrbNeighbours(Orb orb, ref List<Orb> List, int currentGroupId)
	{
		orb.ComboGroupID = currentGroupId;
		List.Add(orb);
		var comboNeighbours = GetOrbNeighbours(orb);
		for (int i = 0; i < comboNeighbours.Count; i++)
		{
			CheckOrbNeighbours(comboNeighbours[i], ref List, currentGroupId);
		}
	}

	/// <summary>
	/// Groups orbs into connected same-colour regions where diagonal contact counts, unlike the
	/// straight runs of CheckForCombosOnBoard. Three reds on a diagonal form a combo here but not
	/// there. Only groups of three or more are passed on, and the callback runs before CheckCombos
	/// returns.
	/// </summary>
	public void CheckCombos(Action<List<Combo>> Callback = null)
	{
		Debug.Log("Combo Start");
		List<Combo> AllCombo = new List<Combo>();
		CleanBoardComboIDs();

		// IDs are counted over every group, including those below three, so the reported combos
		// can have gaps in their IDs.
		int currentComboId = 0;
		AllCombo = new List<Combo>();

		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if (Board[i, j] != null)
				{
					if (Board[i, j].ComboGroupID == -1)
					{
						List<BoardSlotHelper> CurrentCombo = new List<BoardSlotHelper>();
						List<Orb> ComboList = new List<Orb>();
						CheckOrbNeighbours(Board[i, j], ref ComboList, currentComboId);
						currentComboId++;
						for (int k = 0; k < ComboList.Count; k++)
						{
							CurrentCombo.Add(new BoardSlotHelper { Row = ComboList[k].CurrentRow, Column = ComboList[k].CurrentColumn, Color = ComboList[k].Color });
						}
						Combo New = new Combo
						{
							Data = CurrentCombo,
							Count = CurrentCombo.Count
						};
						if (New.Count >= 3)
						{
							AllCombo.Add(New);
						}
					}
				}
			}
		}

		if (Callback != null)
		{
			Callback(AllCombo);
		}
	}

	/// <summary>
	/// Moves all orbs above the empty slots down, and then fill empty slots with new orbs.
	/// </summary>
	public void MoveOrbsDown(bool wasAnythingDestroyed = true, bool checkForCombosAfterSpawn = true)
	{
		if (GameGlobals.IsDebugBuild)
			Debug.Log("MOVE ORBS DOWN");
		// The with-animations event fires before any orb starts moving.
		OrbsMovementFinished();
		bool isTopRowToSpawn = false;
		Action MoveOrbsCallback = () =>
		{
			SpawnNewOrbs(true, true);
		};
		Dictionary<Orb, int> orbsYOffset = new Dictionary<Orb, int>();

		// Scans upward from row 1 and counts the empty slots under each orb that has a gap below
		// it. For an orb at row 2 with rows 0 and 1 empty, the loop stops at offset 3 when i − 3 <
		// 0, and offset-- gives a drop of 2 to row 0. MoveDownVirtual runs before higher rows are
		// scanned, so those rows see whatever it changed on Board.
		if (wasAnythingDestroyed)
		{
			for (int i = 1; i < 6; i++)
			{
				for (int j = 0; j < 7; j++)
				{
					if (Board[i, j] != null && Board[i - 1, j] == null)
					{
						int offset = 1;
						while (i - offset >= 0 && Board[i - offset, j] == null)
							offset++;
						offset--;
						orbsYOffset.Add(Board[i, j], offset);
						Board[i, j].MoveDownVirtual(offset);
					}
				}
			}
		}

		// With nothing to move, spawning starts at once, and wasAnythingDestroyed decides whether
		// any orbs are spawned.
		if (orbsYOffset.Count == 0)
		{
			if (!wasAnythingDestroyed)
			{
				SpawnNewOrbs(false, checkForCombosAfterSpawn);
			}
			else
			{
				SpawnNewOrbs(true, checkForCombosAfterSpawn);
			}
		}
		else
		{
			// Only the last pair enumerated from the dictionary gets the callback. That callback
			// spawns with checkForCombosAfterSpawn true regardless of the argument.
			int orbsMoving = orbsYOffset.Count;
			foreach (KeyValuePair<Orb, int> pair in orbsYOffset)
			{
				orbsMoving--;
				pair.Key.MoveDown(pair.Value, orbsMoving == 0 ? MoveOrbsCallback : null);
			}
		}

	}

	/// <summary>
	/// Resolves slot entries to the orbs now on the board; an empty slot gives a null entry.
	/// </summary>
	private List<Orb> HelperSlotListToOrbList(List<BoardSlotHelper> helperList)
	{
		List<Orb> orbList = new List<Orb>();

		for (int i = 0; i < helperList.Count; i++)
		{
			Orb orb = Board[helperList[i].Row, helperList[i].Column];
			orbList.Add(orb);
		}

		return orbList;
	}

	/// <summary>
	/// Spawns new orbs in slots that are empty on the board, or do not fill the slots,
	/// set probabilities of new orbs based on game logic.
	/// </summary>
	public void SpawnNewOrbs(bool isAnythingToSpawn = true, bool checkForCombosAfterSpawn = true)
	{
		// If at least one lane is empty, information about it is transferred by the parameter.
		if (isAnythingToSpawn)
		{
			bool isReadyToGenerateNew = false;
			bool isWon = false;

			// Before refilling, the duel outcome is predicted so the weights match where the ball
			// will be. Current power reaching the opponent's stamina counts as a win; otherwise
			// opponent power reaching the player's stamina counts as a loss.
			if (GameManager.Instance.CurrentPower >= GameManager.Instance.PlayersController.OpponentCurrentStamina)
			{
				isWon = true;
				isReadyToGenerateNew = true;
			}
			else if (GameManager.Instance.CurrentOpponentPower >= GameManager.Instance.PlayersController.PlayerCurrentStamina)
			{
				isWon = false;
				isReadyToGenerateNew = true;
			}

			if (!isReadyToGenerateNew)
			{
				// The callback runs synchronously, so its flags are read below. Current board
				// groups are summarised by the midpoint of the weakest and strongest: group powers
				// 40, 90 and 120 give (120 + 40) / 2 = 80.
				CheckCombos((combosList) =>
				{
					int MinPwr = int.MaxValue;
					int MaxPwr = 0;
					for (int i = 0; i < combosList.Count; i++)
					{
						var power = Instance.CalculatePower(HelperSlotListToOrbList(combosList[i].Data));
						if (power > MaxPwr)
						{
							MaxPwr = power;
						}
						if (power < MinPwr)
						{
							MinPwr = power;
						}
					}
					int AvgPwr = (MaxPwr + MinPwr) / 2;

					// A win is predicted when the player survives the opponent's hit, the midpoint
					// power reaches the opponent's stamina after the hit, and the ball is short of
					// the opponent goal.
					if ((GameManager.Instance.PlayersController.PlayerCurrentStamina >= GameManager.Instance.CurrentOpponentPower)
						&& (AvgPwr >= GameManager.Instance.PlayersController.OpponentStaminaAfterHit)
						&& (GameManager.Instance.CurrentPitchPosition < (int)BallTrackPosition.OpponentGoal))
					{
						isWon = true;
						isReadyToGenerateNew = true;
					}

					if (!isReadyToGenerateNew)
					{
						// A loss is predicted when the player's stamina left after one opponent
						// hit is no more than that hit, and even the strongest group falls short.
						if (GameManager.Instance.PlayersController.PlayerCurrentStamina - GameManager.Instance.CurrentOpponentPower <= GameManager.Instance.CurrentOpponentPower
							&& MaxPwr < GameManager.Instance.PlayersController.OpponentStaminaAfterHit)
						{
							isWon = false;
							isReadyToGenerateNew = true;
						}
					}
				});
			}

			if (isReadyToGenerateNew)
			{
				// A predicted goal resets the position to the matching centre spot:
				// CenterOwnerPlayers after a win, CenterOwnerOpponents after a loss.
				int movementPrediction = GameManager.Instance.PitchAnimationController.PreHandleDuelResult(isWon);
				int newPitchPosition = (isWon) ? (GameManager.Instance.CurrentPitchPosition + movementPrediction) : (GameManager.Instance.CurrentPitchPosition - movementPrediction);
				bool isGoal = GameManager.Instance.CheckIfGoal(newPitchPosition);

				if (isGoal && isWon)
				{
					newPitchPosition = (int)BallTrackPosition.CenterOwnerPlayers;
				}
				else if (isGoal && !isWon)
				{
					newPitchPosition = (int)BallTrackPosition.CenterOwnerOpponents;
				}
				GenerateProbabilities(newPitchPosition);
			}
			else
			{
				// Without a prediction, the weights follow the current position.
				GenerateProbabilities(GameManager.Instance.CurrentPitchPosition);
			}

			Action actionAfterOrbsSpawned = () =>
			{
			};
			CreateOrbsAndCheckForCombos(actionAfterOrbsSpawned);
		}
		else
		{
			Debug.Log("NO NEED TO SPAWN NEW ORBS");
		}

	}

	private void CreateOrbsAndCheckForCombos(Action _callback)
	{
		// Only the first new orb's spawn animation carries the callback.
		bool animationStillNotSet = true;
		List<Orb> orbsList = new List<Orb>();
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if (Board[i, j] == null)
				{
					Orb newOrb = CreateRandomOrbAndSetToSlot(i, j);
					orbsList.Add(newOrb);
				}
			}
		}
		// The refill is retried until the board holds at least one run of three in a straight
		// line, or until no refill of these slots could make one. Only then are spawn animations
		// started.
		bool isAnyComboOnBoard = CheckIfAnyComboOnBoard();
		if (isAnyComboOnBoard || !CanRefillFormLine(orbsList))
		{
			for (int i = 0; i < orbsList.Count; i++)
			{
				if (!animationStillNotSet)
				{
					orbsList[i].SpawnAnimation(null);
				}
				else
				{
					orbsList[i].SpawnAnimation(_callback);
					animationStillNotSet = false;
				}
			}
		}
		else
		{
			Debug.Log("No combo on board ");
			for (int i = 0; i < orbsList.Count; i++)
			{
				Board[orbsList[i].CurrentRow, orbsList[i].CurrentColumn] = null;
				Destroy(orbsList[i].gameObject);
			}
			// This recursion has no depth limit. It runs only while a line of three can still be
			// made, and ends when a random refill produces one.
			CreateOrbsAndCheckForCombos(_callback);
		}
	}

	/// <summary>
	/// Tests every horizontal and vertical window of three and returns true at the first one
	/// CanTripleMatch accepts.
	/// </summary>
	private bool CanRefillFormLine(List<Orb> newOrbs)
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if ((j + 2 < 7 && CanTripleMatch(newOrbs, Board[i, j], Board[i, j + 1], Board[i, j + 2]))
					|| (i + 2 < 6 && CanTripleMatch(newOrbs, Board[i, j], Board[i + 1, j], Board[i + 2, j])))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A window can match when all three slots hold orbs, at least one is newly spawned so its
	/// colour can change on a retry, and every old orb shares one colour. Old R, new, old R gives
	/// true; old R, new, old G gives false; three new orbs give true.
	/// </summary>
	private bool CanTripleMatch(List<Orb> newOrbs, params Orb[] triple)
	{
		bool hasNew = false;
		OrbColor fixedColor = OrbColor.Count;
		foreach (Orb orb in triple)
		{
			if (orb == null)
			{
				return false;
			}
			if (newOrbs.Contains(orb))
			{
				hasNew = true;
				continue;
			}
			if (fixedColor != OrbColor.Count && orb.Color != fixedColor)
			{
				return false;
			}
			fixedColor = orb.Color;
		}
		return hasNew;
	}

	private void OrbsMovementFinished()
	{
		if (orbsMovementFinishedWithAnimationsEvent != null)
			orbsMovementFinishedWithAnimationsEvent();
	}

	#region TURNING COMBOS AVAILABILITY
	/// <summary>
	/// Resets the streak and disables controls. Greying skips selected orbs.
	/// </summary>
	public void TurnOffAvailability(bool useOverlay = true, bool setGray = true)
	{
		LastComboStreakSize = 0;
		LastColorsInComboStreak = new int[6];
		IsControlsAvailable = false;
		if (setGray)
		{
			setGrayLevelOnOrbs(true);
		}
		if (useOverlay)
		{
			BoardOverlay.Show();
		}
	}

	/// <summary>
	/// Branch order matters. Out of time in a quick match, or in the second half with no extra-time
	/// chances, the player is offered more time: accepting re-enables controls and uses an
	/// ExtraTime powerup, and declining finishes the half. Out of time with no chances otherwise
	/// ends the half directly. With time or chances left, controls return only if both sides have
	/// players and no special finish is running.
	/// </summary>
	public void TurnOnAvailability(bool isFromNoCombo = false)
	{
		if (!GameManager.Instance.MatchTimer.IsAnyTimeLeft() && GameManager.Instance.IsQuickMatch)
		{
            Debug.Log("TurnOnAvailability");
            GameManager.Instance.ConsiderExpandTimePopup(() => {
                IsControlsAvailable = true;
                PowerupsManager.Instance.UsePowerup(PowerUpType.ExtraTime);
                GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = false;
            }, () => {
                GameManager.Instance.SpecialCaseFinishHalf();
            });
        }
        else if (!GameManager.Instance.MatchTimer.IsAnyTimeLeft() && GameManager.Instance.MatchTimer.ExtraTimeChances <= 0 && GameManager.Instance.CurrentHalf == 2)
        {
            Debug.Log("TurnOnAvailability");
            GameManager.Instance.ConsiderExpandTimePopup(() => {
                IsControlsAvailable = true;
                PowerupsManager.Instance.UsePowerup(PowerUpType.ExtraTime);
                GameManager.Instance.ForcedChangePossessionOfBallAfterAnimation = false;
            }, () => {
                GameManager.Instance.MatchTimer.ToggleExtraTime(false);
                GameManager.Instance.SpecialCaseFinishHalf();
            });
        }
        else if (!GameManager.Instance.MatchTimer.IsAnyTimeLeft() && GameManager.Instance.MatchTimer.ExtraTimeChances <= 0)
        {
            GameManager.Instance.MatchTimer.ToggleExtraTime(false);
            GameManager.Instance.SpecialCaseFinishHalf();
        }
        else if (GameManager.Instance.PlayersController.CurrentPlayers.Count > 0 && GameManager.Instance.PlayersController.CurrentOpponents.Count > 0 && !GameManager.Instance.IsWhileSpecialCaseFinishMatch)
        {
            IsControlsAvailable = true;

            // The tutorial hears of a finished move only after the overlay is hidden.
            // finishWithAction, set by OrbMoveFinishedWithAction, adds the FinishMoveWithAction
            // step once and is then cleared.
            BoardOverlay.Hide(() =>
            {
                if (finishWithAction)
                {
                    TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.FinishMoveWithAction);
                    finishWithAction = false;
                }
                TutorialManager.Instance.NotifyMoveFinished();
            });
            // Power is reset for the new move, and the orbs lose the inactive tint.
            GameManager.Instance.CurrentPower = 0;
            setGrayLevelOnOrbs(false);
        }

    }

	/// <summary>
	/// Selected orbs keep their tint, and null slots are skipped.
	/// </summary>
	private void setGrayLevelOnOrbs(bool isSet)
	{
		Color color = (isSet) ? Constants.InactiveOrb : Constants.ActiveOrb;
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (!SelectedOrbs.Contains(orb))
				{
					if (orb != null)
					{
						orb.SetColor(color);
					}
				}
			}
		}
	}
	#endregion

	#region FINISHING MOVE

	/// <summary>
	/// The two ready flags gate the end of a move. The removal animation and the passive-skill
	/// handling each set their own flag, and whichever finishes second triggers the follow-up.
	/// </summary>
	private bool finishWithAction = false;
	private bool removeOrbsNotificationReady = false;
	private bool passiveSkillNotificationReady = false;

	public void OrbMoveFinishedWithAction()
	{
		// Setting the flag here lets the next TurnOnAvailability report a move finished with an
		// action.
		finishWithAction = true;
		HintManager.Instance.RemoveHint();
		if (orbsMovementFinishedEvent != null)
			orbsMovementFinishedEvent();
	}

	public int CalculatePower(List<Orb> combo)
	{
		int power = 0;

		// Null or empty input gives 0.
		if (combo != null && combo.Count > 0)
		{
			if (combo[0].Color == OrbColor.White)
			{
				// White combos restore stamina: each orb adds 9% of max stamina times both
				// multipliers, truncated per orb. Max stamina 1000 with multipliers 1 gives 90 per
				// orb, or 270 for three.
				for (int i = 0; i < combo.Count; i++)
				{
					power += (int)(0.09f * GameManager.Instance.PlayersController.PlayerMaxStamina * StaminaOrbPowerMultiplier * combo[i].StaminaMultiplier);
				}
				return power;
			}

			// This is the base power for colours the players don't own. With a second player it
			// becomes max(a, b, (int)((a + b + 0.5) × 0.65)); a = b = 20 gives max(20,
			// (int)26.325) = 26.
			int powerNonSkillDamage = GameGlobals.CalculateNonSkillDamage(1, GameManager.Instance.PlayersController.CurrentPlayers[0].Entity);
			if (GameManager.Instance.PlayersController.CurrentPlayers.Count > 1
				&& GameManager.Instance.PlayersController.CurrentPlayers[1] != null)
			{
				int PowerNonSkillDamageHelper = GameGlobals.CalculateNonSkillDamage(1, GameManager.Instance.PlayersController.CurrentPlayers[1].Entity);
				int MaxMinPowerNonSkillDamage = Math.Max(powerNonSkillDamage, PowerNonSkillDamageHelper);
				powerNonSkillDamage = Math.Max(MaxMinPowerNonSkillDamage, (int)(((float)(powerNonSkillDamage + PowerNonSkillDamageHelper) + 0.5f) * 0.65f));
			}

			// The primary colour always uses its power. Secondary and third apply only when their
			// value is positive, and third only with two or more players.
			if (GameManager.Instance.PlayersController.PlayerOrbColor == combo[0].Color)
			{
				power = GameManager.Instance.PlayersController.PlayerPowerValue;
			}
			else if (GameManager.Instance.PlayersController.PlayerSecondaryOrbColor == combo[0].Color
				&& GameManager.Instance.PlayersController.PlayerSecondaryPowerValue > 0)
			{
				power = GameManager.Instance.PlayersController.PlayerSecondaryPowerValue;
			}
			else if (GameManager.Instance.PlayersController.PlayerThirdOrbColor == combo[0].Color
				&& GameManager.Instance.PlayersController.PlayerThirdPowerValue > 0
				&& GameManager.Instance.PlayersController.CurrentPlayers.Count > 1)
			{
				power = GameManager.Instance.PlayersController.PlayerThirdPowerValue;
			}
			else
			{
				// The base is kept one below each positive colour power, so a player's own colour
				// always hits harder. Base 26 with primary 30, secondary 25 and third 0: 26 < 30
				// stays, 26 ≥ 25 becomes 24, third is skipped, giving 24.
				int Min = GameManager.Instance.PlayersController.PlayerPowerValue;
				if (powerNonSkillDamage >= Min && Min > 0)
				{
					powerNonSkillDamage = Min - 1;
				}
				int Min2 = GameManager.Instance.PlayersController.PlayerSecondaryPowerValue;
				if (powerNonSkillDamage >= Min2 && Min2 > 0)
				{
					powerNonSkillDamage = Min2 - 1;
				}
				int Min3 = GameManager.Instance.PlayersController.PlayerThirdPowerValue;
				if (powerNonSkillDamage >= Min3 && Min3 > 0)
				{
					powerNonSkillDamage = Min3 - 1;
				}
				power = powerNonSkillDamage;
			}

			// Per-orb power times chain length, so 24 for five orbs gives 120.
			power *= combo.Count;
		}
		return power;
	}

	/// <summary>
	/// Centre of the combo's bounding box in board space, not the average of its positions.
	/// </summary>
	private Vector2 CenterPositionOfCombo(Combo _combo)
	{
		float minX = BoardOrbsBasePositions[_combo.Data[0].Row, _combo.Data[0].Column].x;
		float maxX = BoardOrbsBasePositions[_combo.Data[0].Row, _combo.Data[0].Column].x;
		float maxY = BoardOrbsBasePositions[_combo.Data[0].Row, _combo.Data[0].Column].y;
		float minY = BoardOrbsBasePositions[_combo.Data[0].Row, _combo.Data[0].Column].y;

		for (int i = 0; i < _combo.Count; i++)
		{
			Vector3 position = BoardOrbsBasePositions[_combo.Data[i].Row, _combo.Data[i].Column];
			if (position.x < minX)
				minX = position.x;
			if (position.x > maxX)
				maxX = position.x;
			if (position.y > maxY)
				maxY = position.y;
			if (position.y < minY)
				minY = position.y;
		}

		return new Vector2((minX + maxX) * 0.5f, (maxY + minY) * 0.5f);
	}

	private void ShowComboText(int _comboNumber, Vector2 _position)
	{
		ComboMessageController messagePrefab = Resources.Load<ComboMessageController>("Prefabs/ComboMessage");
		var message = Instantiate(messagePrefab) as ComboMessageController;
		message.transform.parent = LayerCombos.transform;
		message.SetText(Localization.Localize("ID_LABEL_COMBO") + " " + _comboNumber);
		// z shifts by −0.01 per combo number, so successive messages sit at different depths.
		message.SetPosition(new Vector3(_position.x, _position.y, -0.01f * _comboNumber));
		message.Show();
	}

	/// <summary>
	/// A single z value shared by all highlighted orbs. HighlightOrbs records each orb's z here, so
	/// only the last stays, and TurnOffHighlightOnOrbs restores that value to every orb of the
	/// colour.
	/// </summary>
	private float posZBefore;

	public void TransformOrbsSymbols()
	{
    }

	/// <summary>
	/// Finds the color for magnet that has the lowest average rank for all players.
	/// </summary>
	/// <returns>Find color of the orbs.</returns>
	public OrbColor LargestGroupOfLowScoringOrbs()
	{
		// Counts all orbs of a colour across the board, not a connected group. The player's
		// primary colour, the secondary when its power is nonzero, and white are excluded. Ties go
		// to the higher colour index because of <=, and a colour with no orbs can still be
		// returned.
		OrbColor bestResultColor = OrbColor.Count;
		int biggestCount = 0;
		for (int i = 0; i < 6; i++)
		{
			OrbColor currentColor = (OrbColor)i;
			int currentCount = NumberOfOrbs(currentColor);
			if (biggestCount <= currentCount && isLowScoredOrb(currentColor))
			{
				biggestCount = currentCount;
				bestResultColor = currentColor;
			}
		}
		return bestResultColor;
	}

	private bool isLowScoredOrb(OrbColor _orbColor)
	{
		List<OrbColor> scoredOrbs = new List<OrbColor>();
		scoredOrbs.Add(GameManager.Instance.PlayersController.PlayerOrbColor);
		if (GameManager.Instance.PlayersController.PlayerSecondaryPowerValue != 0)
		{
			scoredOrbs.Add(GameManager.Instance.PlayersController.PlayerSecondaryOrbColor);
		}
		scoredOrbs.Add(OrbColor.White);
		if (scoredOrbs.Contains(_orbColor))
		{
			return false;
		}
		return true;
	}

	public int NumberOfOrbs(OrbColor _orbColor)
	{
		int number = 0;
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				if (Board[i, j] != null && Board[i, j].Color == _orbColor)
				{
					number++;
				}
			}
		}
		return number;
	}
	#endregion
	#region USE POWERUPS
	/// <summary>
	/// Each matching orb changes colour after its own random delay of 0 to 1 s. Every slot must
	/// hold an orb.
	/// </summary>
	public void SwapOrbs(OrbColor OrbColorToChange, OrbColor newColor)
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb.Color == OrbColorToChange)
				{
					orb.ChangeToNewColor(newColor, null, UnityEngine.Random.Range(0.0f, 1.0f));
				}
			}
		}
	}

	/// <summary>
	/// The replacement orb is created only after the old one's removal animation, and SetOrbAtSlot
	/// writes the slot at that point.
	/// </summary>
	private void SwapOrb(int _row, int _column, OrbColor newColor)
	{
		Board[_row, _column].RemoveWithAnimation(
		() => {
			var orb = CreateOrb(newColor);
			SetOrbAtSlot(orb, _row, _column);
		});
	}
	#endregion
	#region HELPERS
	public int DistanceBetweenOrbs(Orb orb1, Orb orb2)
	{
		return DistanceBetweenOrbs(orb1.CurrentRow, orb1.CurrentColumn, orb2.CurrentRow, orb2.CurrentColumn);
	}

	/// <summary>
	/// Chebyshev distance, so diagonal neighbours are 1 apart, matching the eight-way adjacency of
	/// GetOrbNeighbours. (0,0) to (2,3) gives max(2, 3) = 3.
	/// </summary>
	public int DistanceBetweenOrbs(int row1, int column1, int row2, int column2)
	{
		int rowDistance = Math.Abs(row1 - row2);
		int columnDistance = Math.Abs(column1 - column2);
		return Math.Max(rowDistance, columnDistance);
	}
	#endregion
	#region SHINE_EFFECTS
	/// <summary>
	/// Selected orbs shine at 2 and the rest at 0.
	/// </summary>
	public void SetShineEffects()
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					if (orb.State == OrbState.Selected)
					{
						orb.SetShine(2f);
					}
					else
					{
						orb.SetShine(0.0f);
					}
				}
			}
		}
	}

	public void TurnOffShineEffect()
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					orb.SetShine(0.0f);
				}
			}
		}
	}
	#endregion
	#region ORB_MANIPULATION
	/// <summary>
	/// Called when player start orb manipulation - set shine orb values for all orbs etc.
	/// </summary>
	public void StartManipulation()
	{
		GameManager.Instance.PlayersController.StartManipulation();
		SetShineEffects();
	}

	/// <summary>
	/// Called when combo is not satisfied - remove shine orb values for all orbs etc.
	/// </summary>
	public void EndManipulationWithoutCombo()
	{
		GameManager.Instance.PlayersController.EndManipulationWithoutCombo();
		TurnOffShineEffect();
	}

	/// <summary>
	/// End manipulation with combo. Do necessary computations and removes orb from the board with animations. 
	/// </summary>
	public void EndManipulationWithCombo()
	{
		GameManager.Instance.PlayersController.EndManipulationWithCombo();
		TurnOffShineEffect();
	}
	#endregion
	#region ORB_ANIMATIONS

	public void FallOrbsAnimation()
	{
		float orbPositionOffset = 0.025f;
		float waitingOffset = 0.05f;
		// The shake lasts 42 × 0.075 / 2 = 1.575 s.
		puzzlePiecesShakeAnimation(42f * (orbPositionOffset + waitingOffset) / 2, 1f);
		float summaryWaitingTime = 0;

		for (var j = 0; j < 6; j++)
		{
			for (var k = 0; k < 7; k++)
			{
				Orb orb = Board[j, k];
				// Orbs drop by (row + 2) × 6 local units: 12 for row 0 and 42 for row 5. Each
				// orb's start delay grows by a random 0.025 to 0.05 s, and each new row steps back
				// 0.175 s so rows overlap. All 42 slots must hold orbs.
				iTween.MoveBy(orb.gameObject, iTween.Hash("isLocal", true, "time", 0.5f, "y", -(j + 2) * 6f, "easetype", iTween.EaseType.easeInExpo.ToString(), "delay", summaryWaitingTime));
				summaryWaitingTime += UnityEngine.Random.Range(orbPositionOffset, waitingOffset);
			}
			summaryWaitingTime -= 3.5f * waitingOffset;
		}
	}

    private void puzzlePiecesShakeAnimation()
    {
        // Duration grows with the last chain: 9 orbs shake for 0.45 s.
        puzzlePiecesShakeAnimation(0.05f * LastComboStreakSize, 1f);
    }

	/// <summary>
	/// Arguments are duration first, then strength, which is applied to x and y only.
	/// </summary>
	private void puzzlePiecesShakeAnimation(float time, float strength = 1f)
	{
		iTween.ShakePosition(LayerBoard, new Vector3(strength, strength, 0), time);
	}
	#endregion
	#region PASSIVE SKILLS JOKE CHANGES

	public void RemoveSelectedOrbs(OrbColor lastColor)
	{
		if (TutorialManager.Instance.IsWhileInGameTutorial)
		{
			TutorialManager.Instance.DisableOrbsFingerPointer();
		}

		if (GameManager.Instance.IsPlayerInPossessionOfBall)
		{
			GameManager.Instance.PlayersController.CurrentPlayers[0].PlayIddle(0f);
			GameManager.Instance.BallController.Ball.SetAnimation(BallAnimations.idle_ball, true, 0.25f, false);
		}

		// Both flags are reset so this move waits for both of its own notifications.
		removeOrbsNotificationReady = false;
		passiveSkillNotificationReady = false;

		// Power is taken while SelectedOrbs still lists the whole chain.
		int power = Instance.CalculatePower(Instance.SelectedOrbs);
		int elements = Instance.SelectedOrbs.Count;
		LastComboStreakSize = elements;

		if (SharedManager.Instance.LongestOrbChain < elements)
		{
			SharedManager.Instance.LongestOrbChain = elements;
		}
		Instance.IsWhileRemoveAnimation = true;
		// Removes the most recent line renderer, so LineRenderers must hold at least one.
		Destroy(Instance.LineRenderers.Last().gameObject);

		// The sound depends on the chain: white plays the bottle sound, under 6 orbs plays one of
		// two sounds at random, 9 or more plays the largest, and 6 to 8 plays the middle one.
		if (lastColor == OrbColor.White)
		{
			AudioManager.Instance.PlaySFX("StaminaBottleCombo");
		}
		else if (elements < 6)
		{
			if (UnityEngine.Random.Range(0f, 1f) <= 0.5f)
			{
				AudioManager.Instance.PlaySFX("OrbCombo_01");
			}
			else
			{
				AudioManager.Instance.PlaySFX("OrbCombo_01_2");
			}
		}
		else if (elements >= 9)
		{
			AudioManager.Instance.PlaySFX("OrbCombo_03");
		}
		else
		{
			AudioManager.Instance.PlaySFX("OrbCombo_02");
		}
		if (elements >= 9)
		{
			puzzlePiecesShakeAnimation();
		}

		AchievementsManager.Instance.HandleAchievementsOnOrbsMatched(elements);

		float particlesWaitTime = 0.05f;

		for (int i = 0; i < Instance.SelectedOrbs.Count; i++)
		{
			bool isLast = (i == Instance.SelectedOrbs.Count - 1);
			Orb element = Instance.SelectedOrbs[i];
			// Each orb is shifted by −10 in local z. After 0.05 s × its index it is unselected and
			// removed, so the fifth orb waits 0.2 s. Only the last removal's completion sets
			// removeOrbsNotificationReady.
			element.transform.localPosition = new Vector3(element.transform.localPosition.x, element.transform.localPosition.y, element.transform.localPosition.z - 10);
			Utils.WaitForSecondsUtils(this, particlesWaitTime * i, () =>
			{
				element.SetState(OrbState.Unselected);
				if (isLast)
				{
					element.RemoveWithAnimation(() =>
					{
						Instance.IsWhileRemoveAnimation = false;
						removeOrbsNotificationReady = true;
						notifyReadyToFinishMoveAction();
					});

				}
				else
				{
					element.RemoveWithAnimation(() =>
					{
					});
				}
			});
		}

		// The passive-skill check starts 0.5 s after the call, independent of removal timing, so
		// either path may finish first.
		Utils.WaitForSecondsUtils(this, 0.5f, () =>
		{
			CheckForTriggeringPassiveSkill(elements, lastColor, power);
		});
	}

	/// <summary>
	/// Called from both completion paths. Only the second arrival, with both flags set, ends the
	/// move and starts the drop and refill.
	/// </summary>
	private void notifyReadyToFinishMoveAction()
	{
		if (removeOrbsNotificationReady && passiveSkillNotificationReady)
		{
			Instance.OrbMoveFinishedWithAction();
			Instance.MoveOrbsDown();
		}
	}

	private void CheckForTriggeringPassiveSkill(int elements, OrbColor lastColor, int power)
	{
		PlayersController players = GameManager.Instance.PlayersController;
		PlayerSkill playerSkill = null;
		PlayerSkillManager pSkillManager = PlayerSkillManager.Instance;
		int StaminaChange = 0;
		int CurrentStamina = players.PlayerCurrentStamina;
		int PowerInThisTurn = power;
		int MaxStamina = players.PlayerMaxStamina;
		int MaxStaminaPercents = 0;
		int PercentsStaminaChange = 0;

		int IncreasePowerPercents = 0;
		bool isSkillUsed = false;
		PlayerSkillType usedSkillType = PlayerSkillType.Count;

		if (pSkillManager != null)
		{
			if (pSkillManager.ActiveInGame)
			{
				int PlayerMovePowerThatHadAlreadyActivedBall = 0;

				usedSkillType = players.CurrentPlayers[0].Skill;
				playerSkill = pSkillManager.GetPlayerSkill(usedSkillType);

				if (playerSkill != null)
				{
					// A skill fires when the chain is at least its required length, the chain
					// colour is the player's major-stat orb colour, and its extra requirements
					// hold.
					if (playerSkill.RequiredMatchCalculated(players.CurrentPlayers[0].Entity) <= elements
					&& lastColor == players.CurrentPlayers[0].Entity.MajorStat.Orb)
					{
						if (playerSkill.CheckAdditionalRequirements())
						{
							isSkillUsed = true;
							if (playerSkill.IncreasedStatsWhenLoosing > 0.0f)
							{
								for (int i = 0; i < (int)PlayerStats.Count; i++)
								{
									if (players.CurrentPlayers[0].Stats.ContainsKey((PlayerStats)i))
									{
										// Stats and power grow by the same fraction; 0.2 turns
										// power 100 into 120.
										players.CurrentPlayers[0].Stats[(PlayerStats)i] += (int)(players.CurrentPlayers[0].Stats[(PlayerStats)i] * playerSkill.IncreasedStatsWhenLoosing);
									}
								}
								power += (int)(power * playerSkill.IncreasedStatsWhenLoosing);
								GameManager.Instance.PlayersController.CurrentPlayerHUDController.SetCalculatedPower(power, lastColor, true, false);
								GameManager.Instance.PlayersController.UpdateHUD(false, false);
							}
							if (playerSkill.IncreaseVSTwoPower > 0.0f)
							{
								// The bonus uses power after the boost above.
								IncreasePowerPercents += (int)(playerSkill.IncreaseVSTwoPower * power);
							}
							// Gain is a share of max stamina and loss a share of current stamina.
							// Max 1000 × 0.1 = 100 minus current 600 × 0.05 = 30 gives a net
							// StaminaChange of +70.
							PercentsStaminaChange += (int)(playerSkill.RegenerateStaminaPercent * MaxStamina);
							MaxStaminaPercents += (int)(CurrentStamina * playerSkill.DecreaseStaminaPercent);

							IncreasePowerPercents += (int)(playerSkill.IncreasePowerPercent * power);
							PlayerMovePowerThatHadAlreadyActivedBall += playerSkill.BallDistanceAddOnWin;
							if (playerSkill.DoNotAdvanceTimer)
							{
								pSkillManager.SetTurnDoNotCostTime();
							}
						}
					}
					StaminaChange = PercentsStaminaChange - MaxStaminaPercents;
					if (PlayerMovePowerThatHadAlreadyActivedBall > 0)
					{
						pSkillManager.AddBallDistanceAddOnWin(PlayerMovePowerThatHadAlreadyActivedBall);
					}
				}
			}
		}
		if (pSkillManager != null)
		{
			// Cleared on every check; EffectForSkill sets it again only when TheDefender fires.
			pSkillManager.IsTheDefender = false;
		}
		Action actionAfterPassiveSkill = () =>
		{
			Debug.LogWarning("actionAfterPassiveSkill");
			if (isSkillUsed)
			{
				EffectForSkill(usedSkillType);
				AchievementsManager.Instance.IncrementAchievement(AchievementType.PowerWithin);
			}

			GameManager.Instance.IsCurrentStaminaRegenerationPlayer = false;
			GameManager.Instance.PlayerStaminaRegenerationPower = 0;

			// White chains become stamina regeneration that already includes the skill's stamina
			// change. Other chains set the player's power plus the percent bonus.
			if (lastColor == OrbColor.White)
			{
				GameManager.Instance.IsCurrentStaminaRegenerationPlayer = true;
				GameManager.Instance.PlayerStaminaRegenerationPower = power + StaminaChange;
				GameManager.Instance.PlayersController.SetRandomOpponentPower(false);
			}
			else
			{
				players.SetPlayerCalculatedPower(power + IncreasePowerPercents, lastColor);
			}

			// Gains apply only to non-white chains, since white chains already include them;
			// losses apply either way.
			if (lastColor != OrbColor.White && StaminaChange > 0)
			{
				players.IncreaseStamina(StaminaChange, true, null);
			}
			if (StaminaChange < 0)
			{
				players.DecreaseStamina(Math.Abs(StaminaChange), true, null);
			}
			passiveSkillNotificationReady = true;
			notifyReadyToFinishMoveAction();
		};
		// With a skill, the animation plays first and runs the action when done; otherwise the
		// action runs at once.
		if (isSkillUsed)
		{
			ShowPassiveSkillAnimation(actionAfterPassiveSkill, lastColor, usedSkillType, playerSkill);
		}
		else
		{
			actionAfterPassiveSkill();
		}
	}

	/// <summary>
	/// Changes all white orbs on the board to double. Used by player's skill.
	/// </summary>
	public void ChangeStaminaBottlesToDouble()
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					if (orb.Color == OrbColor.White)
					{
						orb.ChangeToDoubleBottle();
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows passive skill animation - if the player uses his skill - before power text is showed.
	/// </summary>
	public void ShowPassiveSkillAnimation(Action callback, OrbColor lastColor, PlayerSkillType type, PlayerSkill skill)
	{
		// The label shows the required chain length followed by "x", for example "5x".
		GameManager.Instance.PassiveSkillAnimController.Play(
			lastColor,
			  type,
			 skill.RequiredMatchCalculated(GameManager.Instance.PlayersController.CurrentPlayers[0].Entity).ToString()
			 + "x",
			 GameGlobals.TypeToSkillName(type),
			 callback);
	}

	private void EffectForSkill(PlayerSkillType skill)
	{
		// Only these three skill types have an effect here; any other type does nothing.
		switch (skill)
		{
			case PlayerSkillType.Energetic:
				ChangeStaminaBottlesToDouble();
				break;
			case PlayerSkillType.PiercingShoot:
				PlayerSkillManager.Instance.IsPiercingShoot = true;
				break;
			case PlayerSkillType.TheDefender:
				PlayerSkillManager.Instance.IsTheDefender = true;
				break;
		}
	}

	#endregion

	public void HighlightOrbs(OrbColor color, float newZPosition = float.NegativeInfinity)
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					if (orb.Color == color)
					{
						posZBefore = orb.transform.position.z;
						orb.ShowTutorialMask();
						// NegativeInfinity means each orb keeps its current z.
						float posZ = (newZPosition != float.NegativeInfinity) ? newZPosition : orb.transform.position.z;
						orb.transform.position = new Vector3(orb.transform.position.x, orb.transform.position.y, posZ);
					}
				}
			}
		}
	}

	public void TurnOffHighlightOnOrbs(OrbColor color)
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					if (orb.Color == color)
					{
						orb.HideTutorialMask();
						orb.transform.position = new Vector3(orb.transform.position.x, orb.transform.position.y, posZBefore);
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies to the orbs on the board now; orbs created later get a lock state only through
	/// FillBoard.
	/// </summary>
	public void ToggleLockState(bool value)
	{
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				Orb orb = Board[i, j];
				if (orb != null)
				{
					orb.IsLocked = value;
				}
			}
		}
	}

	private void Start()
	{
	}

	void Update()
	{
	}
}
