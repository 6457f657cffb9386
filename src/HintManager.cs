/*
 * Finds a move path to suggest on a 6 by 7 orb board and draws it as a hint. StartCalculation
 * copies the live board, then PathCalculation picks start orbs, preferring the player's main
 * colour, then the secondary colour, then any cell, and Solve walks every path of unvisited
 * neighbouring cells depth-first, swapping the carried orb along the way and scoring each board
 * through OrbsManager. A second, shallower pass continues from the end of the best path, and
 * ShowHintOnOrbs draws the combined path after a delay. Scoring briefly writes search boards into
 * OrbsManager.Instance.Board and then restores the copy taken at the start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class HintManager : MonoBehaviour {

    #region singleton_logic
    private static HintManager _instance = null;

    public static HintManager Instance {
        get { return _instance; }
    }

    void Awake() {
        // Later instances leave Instance pointing at the first one.
        if (_instance != null) {
            return;
        }

        _instance = this;
    }
    #endregion

	#region constants

	/// <summary>
	/// Solve recurses while depth is above zero but still moves at depth zero, so depth 8 allows
	/// paths of up to 9 moves and depth 5 up to 6.
	/// </summary>
	private const int DEPTH_CALCULATION		= 8;
	private const int SHALLOW_CALCULATION	= 5;
	
	/// <summary>
	/// PathCalculation keeps trying new start cells until the best score reaches this times 3,
	/// which is 9, or no start cell is left; it is also how many unused main-colour orbs are needed
	/// before the secondary colour is tried instead.
	/// </summary>
	private const int NUMBER_OF_ORBS_REQUIRED_TO_PASS	= 3;
	/// <summary>
	/// With a limit of 1 a path can enter each cell at most once, and the start cell is set to the
	/// limit so the path never returns to it.
	/// </summary>
	private const int FIELD_VISIT_LIMIT					= 1;

    public const int VALUABLE_COLOR_WEIGHT = 1000;
    public const int SECONDARY_VALUABLE_COLOR_WEIGHT = 250;
    #endregion

    // Копия начального состояния доски, для быстрой генерации основной доски
    public OrbColor[,] BoardStart;

	/// <summary>
	/// Working board that Solve changes by swapping; BoardStart stays as the unchanged copy to
	/// restore from.
	/// </summary>
	private OrbColor[,]	CurrentBoard;
	/// <summary>
	/// Per-cell entry count for the path being explored; Move increments and MoveBack decrements
	/// it.
	/// </summary>
	private int[,]		BoardVisitedCount;
    /// <summary>
    /// Cells already tried as a path start during this calculation; once every cell is set the
    /// search gives up.
    /// </summary>
    private bool[,]     _startMovesUsedInThisCalculation;
    /// <summary>
    /// Start of the path being explored; MoveBack swaps back to it when undoing the first move.
    /// </summary>
    private int _startingRow = 0;
    private int _startingColumn = 0;

    // Сохранение текущих ходов при поиске (сколько сделано ходов - столько записей)
    private List<HintMove> _hintMoves; 
	// Position of currently considered orb
	private int _currentRow;
	/// <summary>
	/// Cell holding the carried orb; Swap moves it with each step.
	/// </summary>
	private int _currentColumn;

    // Переменные для сохранения лучшего результата
    private int _startingRowBest = 0;
    private int _startingColumnBest = 0;
    /// <summary>
    /// Highest score seen in this calculation; it is not reset between the two passes, so the
    /// second pass records an extension only if it beats the first pass.
    /// </summary>
    private int _currentBestScore = 0;
    private List<HintMove> _hintMovesBest;

    // Лучшая найденная комбинация (на один расчёт)
    private List<HintMove> _finalBestMoves;
    /// <summary>
    /// Start of the path that will be drawn, taken from the first pass's best start.
    /// </summary>
    private int _finalStartingRow = 0;
    private int _finalStartingColumn = 0;

	// Show line pointing where hint is
	public GameObject LayerHints;
		
    public bool IsHintVisible = false;
	                  
	/// <summary>
	/// Set by StartCalculation; lets ShowHintOnOrbs draw a hint even when HintsAvailable is zero or
	/// less.
	/// </summary>
	private bool _isHintForced = false;

	/// <summary>
	/// Decremented each time a hint is shown, forced ones included, so forcing can take it below
	/// zero.
	/// </summary>
	public int HintsAvailable = 3;
	/// <summary>
	/// Seconds ShowHintOnOrbs waits before drawing, overwritten by each StartCalculation.
	/// </summary>
	private float _waitToShowHint = 2f;
    /// <summary>
    /// Invoked when a calculation finishes or a hint is removed while HintsAvailable is zero or
    /// less.
    /// </summary>
    public Action CallbackOnEndOfAvailableHints;

    #region helper_one_time_copy_functions
    // Копирование состояния доски, для последующего Hint
    private void CopyOriginalBoardToStart() {
        for (int r = 0; r < 6; r++) {
            for (int c = 0; c < 7; c++) {
                // Only colours are copied; the board is fixed at 6 rows and 7 columns throughout.
                BoardStart[r, c] = OrbsManager.Instance.Board[r, c].Color;
            }
        }
    }

    // Копирование стартового состояния доски, для расчётов
    private void CopyStartBoardToCurrent() {
        for (int r = 0; r < 6; r++) {
            for (int c = 0; c < 7; c++) {
                CurrentBoard[r, c] = BoardStart[r, c];
            }
        }
    }
    // Копирование текущего состояния доски в оригинальную доску
    private void CopyCurrentBoardToOriginal() {
        for (int r = 0; r < 6; r++) {
            for (int c = 0; c < 7; c++) {
                // Writes the search board into the live orbs so OrbsManager can score it;
                // CopyStartBoardToOriginal must follow to undo this.
                OrbsManager.Instance.Board[r, c].Color = CurrentBoard[r, c];
            }
        }
    }

    // Копирование стартовой доски в оригинальную доску
    private void CopyStartBoardToOriginal() {
        for (int r = 0; r < 6; r++) {
            for (int c = 0; c < 7; c++) {
                OrbsManager.Instance.Board[r, c].Color = BoardStart[r, c];
            }
        }
    }

    private void CopyCurrentMovesToBest() {
        // HintMove is a struct, so the stored entries are copies unaffected by later backtracking.
        _hintMovesBest.Clear();
        for (int i = 0; i < _hintMoves.Count; i++) {
            _hintMovesBest.Add(_hintMoves[i]);
        }
    }

    private void CopyBestMovesToFinalBest() {
        // Быстрое копирование для второго этапа вычислений
        for (int i = 0; i < _hintMovesBest.Count; i++) {
            // Appends without clearing: the first call stores the first-pass path and the second
            // appends the extension, giving the full drawn path. Only ClearAndPrepareData empties
            // the list.
            _finalBestMoves.Add(_hintMovesBest[i]);
        }
    }

    // Копирование текущего старта в старт-лучший после обнаружения новой комбинации,
    // дающей максимальную длину
    private void CopyCurrentStartToBest() {
        _startingRowBest = _startingRow;
        _startingColumnBest = _startingColumn;
    }
    #endregion
	void Start () {
	}
	
	void Update () {

       
	}

    public void StartCalculation(bool force=false, float _delayToShowHint = 2f) {
        // With no hints left only a forced call goes ahead.
        if (HintsAvailable <= 0 && !force) {
            return;
        }

        _isHintForced = force;
        _waitToShowHint = _delayToShowHint;
        // Stops any coroutines running on this component before the state they use is reallocated.
        StopCalculation();
        ClearAndPrepareData();

        PathCalculation(DEPTH_CALCULATION, () => {
            // Без найденного хода показывать нечего
            if (_hintMovesBest.Count == 0) {
                return;
            }
            // The second pass runs only when the first found a path, which also keeps the
            // last-element lookups in DoCalculationIteration and ShowHintOnOrbs from meeting an
            // empty list.
            DoCalculationIteration(SHALLOW_CALCULATION, () => {
                if (HintsAvailable <= 0 && CallbackOnEndOfAvailableHints != null) {
                    CallbackOnEndOfAvailableHints();
                }
            });
        });
    }

    private void DoCalculationIteration(int _depth, Action callback) {
        // Rebuilds the board as it stands after the first-pass path: it copies BoardStart back,
        // starts at the best start and replays each stored move, marking destinations visited so
        // the extension cannot cross the path. The next PathCalculation starts at the path's last
        // cell, keeps these marks and forces at least one search round even when the score target
        // is already met. If the first pass ended by using up every start cell, PathCalculation's
        // exhausted check returns at once and only the first path is drawn.
        _finalStartingRow = _startingRowBest;
        _finalStartingColumn = _startingColumnBest;
        // Нужно перенести лучшие ходы, для финального этапа
        CopyBestMovesToFinalBest();

        _hintMovesBest.Clear();
        _hintMoves.Clear();
        StopCalculation();

        CopyStartBoardToCurrent();
        _currentRow = _finalStartingRow;
        _currentColumn = _finalStartingColumn;
        for (int i = 0; i < _finalBestMoves.Count; i++) {
            BoardVisitedCount[_finalBestMoves[i].DestinationRow, _finalBestMoves[i].DestinationColumn] = 1;
            // Replaying the stored swaps so the extension is scored on the board after the path.
            Swap(_finalBestMoves[i]);
        }

        PathCalculation(_depth, () => {
            CopyBestMovesToFinalBest();
            StopCalculation();
            ShowHintOnOrbs();
            callback();
        }, _finalBestMoves[_finalBestMoves.Count - 1].DestinationRow, _finalBestMoves[_finalBestMoves.Count - 1].DestinationColumn, false, true);
    }

    // Остановка вычислений
	public void StopCalculation() {
		StopAllCoroutines();
	}

    // Очистка переменных и подготовка к вычислениям
    private void ClearAndPrepareData() {
        // Fresh arrays and lists on each call, so nothing carries over from an earlier
        // calculation.
        BoardStart = new OrbColor[6, 7];
        CurrentBoard = new OrbColor[6, 7];
        BoardVisitedCount = new int[6, 7];
        _startMovesUsedInThisCalculation = new bool[6, 7];

        _startingRow = 0;
        _startingColumn = 0;

        _startingRowBest = 0;
        _startingColumnBest = 0;

        _finalStartingRow = 0;
        _finalStartingColumn = 0;
        _currentBestScore = 0;

        _hintMoves = new List<HintMove>();
        _hintMovesBest = new List<HintMove>();
        _finalBestMoves = new List<HintMove>();

        // The live board is copied once here; all later restores use this copy.
        CopyOriginalBoardToStart();
        CopyStartBoardToCurrent();
    }

    // Проверка возможности такого хода
    // _row,_column - текущие координаты
    // _direction - направление, куда будет сделан ход
    // _newRow, _newColumn - новые координаты с выбранным направлением (возможно и ЗА пределами доски)
    private bool CheckIfMoveAllowed(int _row, int _column, int _direction, out HintMove _newMove) {

        // Делам копию координат, к которым надо перейти
        switch (_direction) {
            // Direction 0 moves to the next row, 1 to the next column, 2 to the previous row and 3
            // to the previous column.
            case 0:
                _row++;
                break;
            case 1:
                _column++;
                break;
            case 2:
                _row--;
                break;
            case 3:
                _column--;
                break;
            default:
                break;
        }
        // Выходные значения
        _newMove.DestinationRow = _row;
        _newMove.DestinationColumn = _column;

        // Если выходим за пределы массива
        if (_row < 0 || _row >= 6 || _column < 0 || _column >= 7) {
            return false;
        }

        // Не, заходим в уже заюзанную клетку
        if (BoardVisitedCount[_row, _column] >= FIELD_VISIT_LIMIT) {
            return false;
        }

        // Все проверки выполнены, всё ок
        return true;
    }

    // Сделать ход по направлению
    private void Move(HintMove _destination) {
        // Marks the cell, records the step and carries the orb into it; MoveBack undoes these
        // three in reverse.
        BoardVisitedCount[_destination.DestinationRow, _destination.DestinationColumn]++;

        _hintMoves.Add(_destination);

        Swap(_destination);
    }

    // Откат хода назад
    private void MoveBack() {
        // Переменная, указывающая на предыдущую точку (стартовая или предпоследний ход)
        HintMove lastMove;
        // The default previous point is the path start, used when only one move has been made.
        lastMove.DestinationRow = _startingRow;
        lastMove.DestinationColumn = _startingColumn;

        // Если есть сделанные до этого ходы
        if (_hintMoves.Count - 2 >= 0) {
            lastMove = _hintMoves[_hintMoves.Count - 2];
        }

        // The count is decremented at the current cell, which is the last move's destination,
        // before that move is removed.
        BoardVisitedCount[_currentRow, _currentColumn]--;

        // Удаляем последний ход, т.к. будем делать новый
        _hintMoves.RemoveAt(_hintMoves.Count - 1);

        // Swapping the carried orb back toward the previous cell undoes the last swap exactly,
        // since a swap between the same two cells is its own inverse, and leaves the current
        // position on that previous cell.
        Swap(lastMove);
    }

    // Делаем движение орба (или просто меняем живем двумя)
    private void Swap(HintMove _destination) {
        // Exchanges the orb at the current cell with the one at the destination, then follows it
        // there; Move and MoveBack both rely on the current position being updated here.
        OrbColor temp = CurrentBoard[_destination.DestinationRow, _destination.DestinationColumn];
        CurrentBoard[_destination.DestinationRow, _destination.DestinationColumn] = CurrentBoard[_currentRow, _currentColumn];
        CurrentBoard[_currentRow, _currentColumn] = temp;

        _currentRow = _destination.DestinationRow;
        _currentColumn = _destination.DestinationColumn;
    }

    private void PathCalculation(int _depth, Action callback=null, int _forcedRow=-1, int _forcedColumn=-1, bool _resetVisitedBoard=true, bool _forceCheck=false) {
        // Пытаемся искать на доске сначала основной орб, затем вторичный
        bool _check = _forceCheck;
        // Each round tries one new start cell; the loop ends when the best score reaches 9 or
        // through the exhausted check, and _check only forces the first round.
        while (_currentBestScore < NUMBER_OF_ORBS_REQUIRED_TO_PASS * 3 || _check) {
            // Если перебрали что уже перебирать не получится - то выходим
            bool have = false;
            // Checks whether any cell is still unused as a start; without this the random fallback
            // below could loop forever.
            for (int r = 0; r < 6; r++) {
                for (int c = 0; c < 7; c++) {
                    if (!_startMovesUsedInThisCalculation[r, c]) {
                        have = true;
                        break;
                    }
                }
                if (have) {
                    break;
                }
            }

            if (!have) {
                Debug.LogError("HAD TO BREAK ALL HINT CALCULATION");
                if (callback != null) {
                    callback();
                }
                return;
            }

            _check = false;

            // A forced start skips the colour search and uses the given cell.
            if (_forcedRow != -1 && _forcedColumn != -1) {
                _startingRow = _forcedRow;
                _startingColumn = _forcedColumn;
            } else {
                // Ищем сразу все орбы нашего цвета
                List<HintMove> allPossibleStartMovesPlayer = new List<HintMove>();
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 7; j++) {
                        // Starts are read from the live board, which at this point matches
                        // BoardStart.
                        if (OrbsManager.Instance.Board[i, j].Color == GameGlobals.PitchPositionToOrbColor(GameGlobals.RealPithPositionPlayer())) {
                            HintMove collectMove;
                            collectMove.DestinationRow = i;
                            collectMove.DestinationColumn = j;
                            if (!_startMovesUsedInThisCalculation[collectMove.DestinationRow, collectMove.DestinationColumn]) {
                                allPossibleStartMovesPlayer.Add(collectMove);
                            }
                        }
                    }
                }
                // Если не нашли основной цвет, ищем второстепенный
                if (allPossibleStartMovesPlayer.Count < NUMBER_OF_ORBS_REQUIRED_TO_PASS) {
                    allPossibleStartMovesPlayer.Clear();
                    for (int i = 0; i < 6; i++) {
                        for (int j = 0; j < 7; j++) {
                            if (OrbsManager.Instance.Board[i, j].Color == GameGlobals.PitchPositionToOrbColor(GameGlobals.PlayerSecondaryType(GameGlobals.RealPithPositionPlayer()))) {
                                HintMove collectMove;
                                collectMove.DestinationRow = i;
                                collectMove.DestinationColumn = j;
                                if (!_startMovesUsedInThisCalculation[collectMove.DestinationRow, collectMove.DestinationColumn]) {
                                    allPossibleStartMovesPlayer.Add(collectMove);
                                }
                            }
                        }
                    }
                }

                // With no candidate of either colour any unused cell is picked at random; the
                // exhausted check above guarantees one exists, so this loop ends.
                if (allPossibleStartMovesPlayer.Count == 0) {
                    _startingRow = UnityEngine.Random.Range(0, 6);
                    _startingColumn = UnityEngine.Random.Range(0, 7);

                    while (_startMovesUsedInThisCalculation[_startingRow, _startingColumn]) {
                        _startingRow = UnityEngine.Random.Range(0, 6);
                        _startingColumn = UnityEngine.Random.Range(0, 7);
                    }
                } else {
                    int select = UnityEngine.Random.Range(0, allPossibleStartMovesPlayer.Count);
                    HintMove select2 = allPossibleStartMovesPlayer[select];
                    _startingRow = select2.DestinationRow;
                    _startingColumn = select2.DestinationColumn;
                }
            }

            // Зануляем массив посещений 
            if (_resetVisitedBoard) {
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 7; j++) {
                        BoardVisitedCount[i, j] = 0;
                    }
                }
            }

            // Запомним текущую позицию как стартовую точку
            _currentRow = _startingRow;
            _currentColumn = _startingColumn;

            // Так как мы на этого сделали начальный ход, помечаем его как посещённый. 
            // Будем искать только предложение подлиннее
            _startMovesUsedInThisCalculation[_currentRow, _currentColumn] = true;
            BoardVisitedCount[_currentRow, _currentColumn] = FIELD_VISIT_LIMIT;

            int resultBestScoreSolveCall = 0;

            Solve(_depth, (int _result)=> {
                resultBestScoreSolveCall = _result;
            });
        }


        if (callback != null) {
            callback();
        }
    }

    // Рекурсивный метод для расчётов
    private void Solve(int _depth, Action<int> resultBestScore) {
        // Для каждого направления из 4 сделаем ход
        for (int i = 0; i < 4; i++) {
            int curRow = _currentRow;
            int curCol = _currentColumn;

            // Проверяем и получаем возможный ход
            HintMove possibleMove;
            if (CheckIfMoveAllowed(curRow, curCol, i, out possibleMove)) {
                // Colours are read before the move, so swapping two equal orbs, which leaves the
                // board unchanged, skips scoring but still lets the path continue.
                OrbColor firstSwap = CurrentBoard[_currentRow, _currentColumn];
                OrbColor secondSwap = CurrentBoard[possibleMove.DestinationRow, possibleMove.DestinationColumn];

                Move(possibleMove);

                if (firstSwap != secondSwap) {
                    // Считам количество очков в новом состоянии доски (доска 6x7)
					int _currentScore = 0;
                    CalculateCurrentBoardScore((int _result) => {
                        _currentScore = _result;
                    });

                    // Если на новой доске очков получилось больше
                    if (_currentScore > _currentBestScore) {
                        // То сохраняем эту доску как оптимальную
                        _currentBestScore = _currentScore;
                        CopyCurrentMovesToBest();
                        CopyCurrentStartToBest();
                    }
                }
                
                // At depth zero this move is scored but not extended.
                if (_depth > 0) {
                    Solve(_depth - 1, resultBestScore);
                }
                
                // Every move is undone before the next direction is tried, so the board and visit
                // counts are as they were on entry when Solve returns.
                MoveBack();
            }
        }

        // сообщаем текущему методу что метод Solve отработал
        resultBestScore(_currentBestScore);
    }

	// Считаем количество очков на доске с учётом особых цветов
	private void CalculateCurrentBoardScore(Action<int> result) {
		// The live board briefly holds the search board and is restored from BoardStart before the
		// result is passed on.
		CopyCurrentBoardToOriginal();

		int _score = 0;
		// The secondary colour is passed only while PlayerSecondaryPowerValue is positive;
		// otherwise OrbColor.Count is passed in its place.
		OrbsManager.Instance.CheckForCombosOnBoard (false, (int scoreResult) => {
			_score = scoreResult;
		}, true, GameGlobals.PitchPositionToOrbColor(GameGlobals.RealPithPositionPlayer()), GameManager.Instance.PlayersController.PlayerSecondaryPowerValue > 0 ? GameGlobals.PitchPositionToOrbColor(GameGlobals.PlayerSecondaryType(GameGlobals.RealPithPositionPlayer())) : OrbColor.Count);

        CopyStartBoardToOriginal();
        result(_score);
	}

	// Подсвечиваем факт наличия хода
	public void ShowHintOnOrbs() {

		// Forced hints bypass the count check.
		if (HintsAvailable <= 0 && !_isHintForced) {
			return;
		}

		IsHintVisible = true;
		HintsAvailable--;

        // Drawing happens after _waitToShowHint seconds.
        Utils.WaitForSecondsUtils(this, _waitToShowHint, ()=> {

            tk2dSprite circlePrefab = Resources.Load<tk2dSprite>("Prefabs/HintCircle");
            tk2dSprite arrowPrefab = Resources.Load<tk2dSprite>("Prefabs/HintArrow");
            tk2dSprite hintHorizontalLatePrefab = Resources.Load<tk2dSprite>("Prefabs/HintHorizontalLane");
            tk2dSprite hintVerticalLatePrefab = Resources.Load<tk2dSprite>("Prefabs/HintVerticalLane");

            float hintZDepth = 0.0f;

            HintMove lastMove;
            lastMove.DestinationRow = _finalStartingRow;
            lastMove.DestinationColumn = _finalStartingColumn;

            // Первый орб - без цели
            tk2dSprite circle = Instantiate(circlePrefab) as tk2dSprite;
            circle.transform.parent = LayerHints.transform;
            Vector2 pos = OrbsManager.Instance.BoardOrbsBasePositions[lastMove.DestinationRow, lastMove.DestinationColumn];
            // The start circle sits at z -0.02 and every later sprite gets a z 0.001 lower than
            // the one before, so no two hint sprites share a depth.
            circle.transform.localPosition = new Vector3(pos.x, pos.y, hintZDepth - 0.02f);
            hintZDepth -= 0.001f;

            // Остальные по цепочке к предшествущему
            for (int i = 0; i < _finalBestMoves.Count; i++) {
                // The HintHorizontalLane prefab is used when the row changes between consecutive
                // cells, the vertical one when the column changes.
                bool horizontalLate = lastMove.DestinationRow != _finalBestMoves[i].DestinationRow;
					
                tk2dSprite lateNow = null;
                if (horizontalLate) {
                    lateNow = Instantiate(hintHorizontalLatePrefab) as tk2dSprite;
                } else {
                    lateNow = Instantiate(hintVerticalLatePrefab) as tk2dSprite;
                }
                lateNow.transform.parent = LayerHints.transform;

                // Позиция текущей - посередине между двумя орбами
                Vector2 pos1 = OrbsManager.Instance.BoardOrbsBasePositions[lastMove.DestinationRow, lastMove.DestinationColumn];
                Vector2 pos2 = OrbsManager.Instance.BoardOrbsBasePositions[_finalBestMoves[i].DestinationRow, _finalBestMoves[i].DestinationColumn];
                // Each lane sits at the midpoint of the two cells it joins.
                Vector2 posMinus = (pos1 + pos2) * 0.5f;
                lateNow.transform.localPosition = new Vector3(posMinus.x, posMinus.y, hintZDepth -= 0.001f);

                lastMove = _finalBestMoves[i];
            }

            // Последняя стрелка
            HintMove secondLastMove = _finalBestMoves[_finalBestMoves.Count - 1];
            // With three or more moves the arrow direction comes from the last two destinations;
            // with one or two it is measured from the best start instead. Example: moves
            // (2,3),(2,4),(3,4) compare (2,4) with (3,4); the row grows, so the arrow is not
            // rotated.
            if (_finalBestMoves.Count - 2 > 0) {    // -1 это последний (верно), -2 это предпоследний
                lastMove = _finalBestMoves[_finalBestMoves.Count - 2];
                secondLastMove = _finalBestMoves[_finalBestMoves.Count - 1];
            } else {
                lastMove.DestinationColumn = _startingColumnBest;
                lastMove.DestinationRow = _startingRowBest;
            }

            tk2dSprite arrow = Instantiate(arrowPrefab) as tk2dSprite;

            // A smaller column turns the arrow 90 degrees, a larger one -90, a larger row leaves
            // it unrotated and a smaller row turns it 180.
            if (secondLastMove.DestinationColumn < lastMove.DestinationColumn) {
                arrow.transform.Rotate(0, 0, 90);
            } else if (secondLastMove.DestinationColumn > lastMove.DestinationColumn) {
                arrow.transform.Rotate(0, 0, -90);
            } else
               if (secondLastMove.DestinationRow > lastMove.DestinationRow) {
                arrow.transform.Rotate(0, 0, 0);
            } else if (secondLastMove.DestinationRow < lastMove.DestinationRow) {
                arrow.transform.Rotate(0, 0, 180);
            }

            arrow.transform.parent = LayerHints.transform;

            // The arrow sits on the final destination of the path.
            Vector2 posArrow = OrbsManager.Instance.BoardOrbsBasePositions[_finalBestMoves[_finalBestMoves.Count - 1].DestinationRow, _finalBestMoves[_finalBestMoves.Count - 1].DestinationColumn];
            arrow.transform.localPosition = new Vector3(posArrow.x, posArrow.y, hintZDepth -= 0.001f);

        });
		
    }

    // Убираем подсветку наличия хода
	public void RemoveHint() {
		IsHintVisible = false;

		StopAllCoroutines();

		// The count is read once; Unity's Destroy takes effect at the end of the frame, so the
		// children stay indexable throughout the loop.
		int hintObjects = LayerHints.transform.childCount;
		for (int i = 0; i < hintObjects; i++) {
			Destroy(LayerHints.transform.GetChild(i).gameObject);
		}

        // When hints have run out, the end callback fires here as well as after a calculation.
        if (HintsAvailable <= 0) {
            if (CallbackOnEndOfAvailableHints != null) {
                CallbackOnEndOfAvailableHints();
            }
        }
    }
}
