/*
 * Runs a player training popup in three views. The first view lists inventory players, filtered
 * and sorted. Picking one opens a second view of other players to sacrifice, tracked in
 * playersToFuse. Buying the training charges soft currency, rebuilds the list with only the chosen
 * rows, evolves the player and tweens those rows into the selected card, which may lead to a
 * star-up animation. Show must come after Start has loaded the row prefab. PlayerSelectedToTrain
 * must create playerToEvolve before the fuse and buy calls use it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainingGroundController : MonoBehaviour {

	/// <summary>
	/// Selects which of the three content roots is active; assigning CurrentListType swaps them.
	/// </summary>
	public enum ListType {
		WholeList,
		TrainingList,
		EvolveAnimation
	};

	/// <summary>
	/// Count marks the end of the filters; FilterClick wraps modulo 8, so it goes from Goalkeepers
	/// back to All and never lands on Count.
	/// </summary>
	public enum FilterType {
		All,
		IsInActiveTeam,
		IsInAnyFormation,
		Strikers,
		MidfieldOff,
		MidfieldDef,
		Defenders,
		Goalkeepers,
		Count
	};

	/// <summary>
	/// Count means no forced sort. FillItemsList applies it once, then resets it to Count and puts
	/// CurrentSortType back to sort_by_NewestFirst.
	/// </summary>
	[HideInInspector]
	public static TrainingSortType ForcedSortType = TrainingSortType.Count;
	/// <summary>
	/// Count means no forced sort. FillTrainingItemsList uses it once and resets it, but leaves
	/// CurrentSortType at the forced value.
	/// </summary>
	[HideInInspector]
	public static TrainingSortType ForcedSortSacrificeType = TrainingSortType.Count;

	/// <summary>
	/// Set by the first Awake only; later instances leave it pointing at the first.
	/// </summary>
	private static TrainingGroundController _instance;
    public GameObject ListContent;
    public GameObject ListItemsContainer;
    public tk2dUIScrollableArea ListScrollableArea;
    public DeactivateInvisibleChildren ListDeactivator;
    public Transform ListTopMask;
    public Transform ListBottomMask;
    public tk2dTextMesh ButtonSortWholeListLabel;
    public tk2dTextMesh ButtonFilterLabel;
    public GameObject TrainingContent;
    public GameObject TrainingItemsContainer;
    public tk2dUIScrollableArea TrainingScrollableArea;
    public DeactivateInvisibleChildren TrainingDeactivator;
    public GameObject SelectedPlayerContainer;
	public ParticleSystem[] OsmosisParticles;
    public TrainingPlayerDetailsUIController selectedPlayer;
    public Transform TrainingTopMask;
    public Transform TrainingBottomMask;
    public tk2dTextMesh ButtonSortTrainingListLabel;
    public GameObject TrainingTopListObjects;
	public PopupController Popup;

	public TrainingSortType CurrentSortType;
	public FilterType CurrentFilterType;

	private List<TrainingPlayerDetailsUIController> ItemsList = new List<TrainingPlayerDetailsUIController> ();
	private List<TrainingPlayerDetailsUIController> TrainingItemsList = new List<TrainingPlayerDetailsUIController> ();
	/// <summary>
	/// Vertical gap in local units between rows: row i sits at y = -10.05 * i, so the third row is
	/// at -20.1.
	/// </summary>
	private float DistanceBetweenItems = 10.05f;

	private TrainingPlayerDetailsUIController _itemPrefab;
	/// <summary>
	/// Built in PlayerSelectedToTrain; UpdateFuseList, SetPlayerFuseState, BuyTraining and the
	/// animation steps read it without a null check.
	/// </summary>
	private PlayerToEvolve playerToEvolve;

    public GameObject EvolveContent;
	public EvolveAnimationController evolveAnimationController;

	private bool _IsVisible;

	private ListType _currentListType;

	/// <summary>
	/// Reassigned on every whole-list fill that produces at least one row.
	/// </summary>
	public TrainingPlayerDetailsUIController FirstItemOnTrainingList;
	/// <summary>
	/// Reassigned on every sacrifice-list fill that produces at least one row.
	/// </summary>
	public TrainingPlayerDetailsUIController FirstItemToSacrifice;


	public GameObject TutorialMask_CloseButton;
	public GameObject CloseButton;

	public GameObject TutorialTouchBlocker;


	public tk2dUIItem ShareButton;
	public tk2dBaseSprite ShareButtonSprite;
	public tk2dTextMesh ShareButtonText;
	public tk2dBaseSprite ShareButtonLogo;
	/// <summary>
	/// Set by DisableShareButton when a Facebook post completes, and cleared by EnableShareButton
	/// each time the evolve view opens; while true, sharing does nothing.
	/// </summary>
	private bool alreadyShared;

	/// <summary>
	/// When true, the sacrifice list holds one generated entity instead of the inventory; only a
	/// fill with showOnlyFusedPlayers clears it.
	/// </summary>
	public static bool ForceAddOnlyOnePlayerToEvolveCurrentlySelected = false;

	public static TrainingGroundController Instance { get { return _instance; }}
	void Awake()
	{
		if (_instance != null) 
		{
			return;
		}

		_instance = this;
	}

	public bool IsVisible{
		get{
			return _IsVisible;
		}
		set{
			_IsVisible = value;
		}
	}

	/// <summary>
	/// The setter also has side effects: it switches the content roots and clears or resets
	/// per-view data.
	/// </summary>
	public ListType CurrentListType 
	{
		get 
		{ 
			return _currentListType;
		} 

		set
		{
			_currentListType = value;
			if(_currentListType == ListType.TrainingList)
			{
                TrainingContent.SetActive(true);
                ListContent.SetActive(false);
                EvolveContent.gameObject.SetActive(false);

                // Drops clothes data for every row in the view being shown; the fill methods then
                // call TrainingGroundOnScroll, which reloads it for rows flagged justEnabled.
                UnloadAllCollectionData(TrainingScrollableArea);
			}
			else if(_currentListType == ListType.WholeList)
			{
                EvolveContent.gameObject.SetActive(false);
                TrainingContent.SetActive(false);
                ListContent.SetActive(true);

                UnloadAllCollectionData(ListScrollableArea);
			}
			else if(_currentListType == ListType.EvolveAnimation)
			{
                EvolveContent.gameObject.SetActive(true);
                TrainingContent.SetActive(false);
                ListContent.SetActive(false);

				// Each new evolve animation starts with a usable share button, even if the last
				// one was shared.
				EnableShareButton();
			}
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.F))
		{
		}
	}

	// Use this for initialization
	void Start () {
		// Until Start runs, _itemPrefab is null, and every fill instantiates rows from it.
		_itemPrefab = Resources.Load<TrainingPlayerDetailsUIController>(string.Format("Prefabs/UIItems/TrainingPlayerDetailsUI"));
	}

	/// <summary>
	/// Builds the whole list before the popup animates in. The DisableShareButton subscription is
	/// removed only in ClosePopupButtonAction.
	/// </summary>
	public void Show(Action callback = null)
	{
		IsVisible = true;
		Initialize ();
		Popup.Show(() => {
			if(callback != null){
				callback();
			}
		},false);

		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowTrainingGroundPopup, true);

		FacebookUnityManager.Instance.OnMessagePostedEvent += DisableShareButton;
	}

	/// <summary>
	/// Content is hidden at once; clothes data is unloaded and IsVisible cleared only after the
	/// popup's hide completes.
	/// </summary>
	public void Hide()
	{
		ListContent.SetActive(false);
		TrainingContent.SetActive(false);

		Popup.Hide(()=>{
			UnloadAllCollectionData(ListScrollableArea);
			UnloadAllCollectionData(TrainingScrollableArea);
			IsVisible = false;
		},false);
	}

	public void ClosePopupButtonAction()
	{
        HUDManager.Instance.HidePopup();
		AchievementsManager.Instance.HandleAchievementsAfterSquadUpdate();
        NetworkManagerUnity.Instance.UpdateCurrentProfileFormation();

	    FacebookUnityManager.Instance.OnMessagePostedEvent -= DisableShareButton;
	}

	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so the old rows stay under the
	/// container until then. With ClearSelectedPlayer false, the selected card and its reference
	/// are kept.
	/// </summary>
	private void ClearTrainingItemsList(bool ClearSelectedPlayer = true)
	{
		foreach( Transform child in TrainingItemsContainer.transform )
		{
			Destroy(child.gameObject);
		}

		//clear also selected item
		if (ClearSelectedPlayer)
		{
			foreach (Transform child in SelectedPlayerContainer.transform)
			{
				Destroy(child.gameObject);
			}
			selectedPlayer = null;
		}

		TrainingItemsList.Clear();
	}

	private void ClearItemsList()
	{
		foreach( Transform child in ListItemsContainer.transform )
		{
			Destroy(child.gameObject);
		}
		ItemsList.Clear();
	}

	/// <summary>
	/// Every re-entry into the whole list resets the filter to All.
	/// </summary>
	private void Initialize()
	{
		CurrentFilterType = FilterType.All;
		FillItemsList();
	}

	private void FillItemsList()
	{
		if(ForcedSortType != TrainingSortType.Count)
		{
			CurrentSortType = ForcedSortType;
		}

		if (ButtonFilterLabel.text != filterTypeToName (CurrentFilterType))
		{
			ButtonFilterLabel.text = filterTypeToName (CurrentFilterType);
		}

		// Scrolls back to the top before the rows are rebuilt.
		ListScrollableArea.Value = 0f;
		ClearItemsList ();
		int index = 0;
		List<PlayerEntity> entityList = new List<PlayerEntity> ();
		foreach(KeyValuePair<int, PlayerEntity> player in FormationManager.Instance.GlobalInventory)
		{
			bool checkPlayer = false;
			switch(CurrentFilterType)
			{
			case FilterType.All:
				checkPlayer = true;
				break;
			// The break leaves only the innermost loop; checkPlayer stays true, so the outer loops
			// finishing changes nothing.
			case FilterType.IsInActiveTeam:
				foreach(KeyValuePair<PitchPosition, List<PlayerEntity>> positionalPlayer in FormationManager.Instance.GetSelectedFormation.Players)
				{
					foreach(PlayerEntity playerToCheck in positionalPlayer.Value)
					{
						if(playerToCheck.ID == player.Value.ID)
						{
							checkPlayer = true;
							break;
						}
					}
				}
				break;
			case FilterType.IsInAnyFormation:
				foreach(Formation form in FormationManager.Instance.PlayerFormation)
				{
					foreach(KeyValuePair<PitchPosition, List<PlayerEntity>> positionalPlayer in form.Players)
					{
						foreach(PlayerEntity playerToCheck in positionalPlayer.Value)
						{
							if(playerToCheck.ID == player.Value.ID)
							{
								checkPlayer = true;
								break;
							}
						}
					}
				}
				break;
			// A player is included when the stat returned for that position is above zero, so one
			// player can appear under several position filters.
			case FilterType.Strikers:
				if(player.Value.Stats[GameGlobals.PitchPositionToBestValuableStat(PitchPosition.Offense)] > 0)
				{
					checkPlayer = true;
				}
				break;
			case FilterType.MidfieldOff:
				if(player.Value.Stats[GameGlobals.PitchPositionToBestValuableStat(PitchPosition.MidFieldOffense)] > 0)
				{
					checkPlayer = true;
				}
				break;
			case FilterType.MidfieldDef:
				if(player.Value.Stats[GameGlobals.PitchPositionToBestValuableStat(PitchPosition.MidFieldDefending)] > 0)
				{
					checkPlayer = true;
				}
				break;
			case FilterType.Defenders:
				if(player.Value.Stats[GameGlobals.PitchPositionToBestValuableStat(PitchPosition.Defending)] > 0)
				{
					checkPlayer = true;
				}
				break;
			case FilterType.Goalkeepers:
				if(player.Value.Stats[GameGlobals.PitchPositionToBestValuableStat(PitchPosition.Goalkeeping)] > 0)
				{
					checkPlayer = true;
				}
				break;
			}
			if(checkPlayer)
			{
				entityList.Add(player.Value);
			}
		}

		// Sorting happens after filtering, so the dictionary's enumeration order does not decide
		// the row order.
		GameGlobals.sortTrainingEntitiesList (entityList, CurrentSortType);
		if (ButtonSortWholeListLabel.text != GameGlobals.TrainingSortTypeToName (CurrentSortType).ToUpper ()) {
			ButtonSortWholeListLabel.text = GameGlobals.TrainingSortTypeToName (CurrentSortType).ToUpper ();
		}

		for(int i = 0 ; i < entityList.Count; i++)
		{
			PlayerEntity entity = entityList[i];
			TrainingPlayerDetailsUIController item = Instantiate(_itemPrefab) as TrainingPlayerDetailsUIController;
			item.transform.parent = ListItemsContainer.transform;
			// Backgrounds alternate: even indexes use color2 and odd indexes color1, so row 0 uses
			// color2.
			string backgroundSpriteName = (i % 2 == 0) ? "squad_setup_box_color2" : "squad_setup_box_color1";
			item.Initialize(entity, TrainingPlayerDetailsUIController.State.OnList, backgroundSpriteName, false, false);
			item.transform.localPosition = new Vector3(0f, -DistanceBetweenItems * index , 0f);
			item.transform.localScale = Vector3.one;
			index++;
			if(i == 0)
			{
				FirstItemOnTrainingList = item;
			}

		}

		// Extra scroll length is the content height beyond the mask gap. With a 60-unit gap, 10
		// rows need 10*10.05+4.5 = 105, giving 45; 5 rows need 54.75, so the length is 0 and there
		// is no scroll.
		float availableScrollSpace = Mathf.Abs (ListBottomMask.localPosition.y - ListTopMask.localPosition.y);
		float totalScrollSpace = entityList.Count * DistanceBetweenItems + 4.5f;

		ListScrollableArea.ContentLength = availableScrollSpace > totalScrollSpace ? 
			0f : Mathf.Abs(availableScrollSpace - totalScrollSpace);

		if (ForcedSortType != TrainingSortType.Count) 
		{
			ForcedSortType = TrainingSortType.Count;
			CurrentSortType = TrainingSortType.sort_by_NewestFirst;
		}

		// Set after the rows exist, so the setter's unload and the scroll pass below act on the
		// new rows.
		CurrentListType = ListType.WholeList;
		TrainingGroundOnScroll ();
     }

	/// <summary>
	/// The deactivator returns how many rows changed visibility; only a positive count triggers a
	/// clothes-data pass for the current view.
	/// </summary>
	public void TrainingGroundOnScroll()
	{
		if (CurrentListType == ListType.WholeList) {
			if (ListDeactivator.OnScrollTrainingGround () > 0) {
				UnloadUnusedCollectionData (ListScrollableArea);
			} 
		} else if (CurrentListType == ListType.TrainingList) {
			if(TrainingDeactivator.OnScrollTrainingGround () > 0) {
				UnloadUnusedCollectionData (TrainingScrollableArea);
			}
		}
	}

	/// <summary>
	/// Called on every update of the fuse value tweens, so rows that move while animating get their
	/// data handled too.
	/// </summary>
	public void TrainingGroundOnFuseAnimation()
	{
		if (TrainingDeactivator.OnFuseAnimationTrainingGround () > 0) {
			UnloadUnusedCollectionData (TrainingScrollableArea);
		}
	}

	/// <summary>
	/// Players are keyed by PlayerType, Variant and EvolutionLevel joined together. The first pass
	/// collects keys of the selected card, which sits outside the scroll content, and of every
	/// active row. The second pass reloads missing clothes data for newly enabled rows. It unloads
	/// data for newly disabled rows unless a kept key matches. Both flags are cleared once handled.
	/// </summary>
	public void UnloadUnusedCollectionData(tk2dUIScrollableArea scrollableArea)
	{
		Debug.Log("UnloadUnusedCollectionData");
		List<string> playersToKeepReferences = new List<string>();

		//keep the behavior for the selected player, even if no current scroll is active
		if (selectedPlayer!=null && selectedPlayer.entity != null)
		{
			string idToKeep = selectedPlayer.entity.PlayerType + selectedPlayer.entity.Variant.ToString() + selectedPlayer.entity.EvolutionLevel.ToString();
			playersToKeepReferences.Add(idToKeep);
		}

		//scroll list is modified
		foreach (Transform child in scrollableArea.contentContainer.transform) 
		{
			if(child.gameObject.activeSelf)
			{
				TrainingPlayerDetailsUIController behaviour = child.GetComponent<TrainingPlayerDetailsUIController>();
				if(behaviour != null && behaviour.entity != null)
				{
					string idToKeep = behaviour.entity.PlayerType + behaviour.entity.Variant.ToString() + behaviour.entity.EvolutionLevel.ToString();
					playersToKeepReferences.Add(idToKeep);
				}
			}
		}

		foreach (Transform child in scrollableArea.contentContainer.transform) 
		{
			TrainingPlayerDetailsUIController behaviour = child.GetComponent<TrainingPlayerDetailsUIController>();

			if(behaviour != null)
			{
				if(child.gameObject.activeSelf)
				{
					if(behaviour.justEnabled && behaviour.entity != null)
					{
						// reload assets only if previously destroyed
						if(behaviour.entity.Gender == GenderType.Male && behaviour.PlayerPortrait.SkeletonMale.clothesCollectionData == null)
						{
							behaviour.PlayerPortrait.SkeletonMale.ReloadClothesCollectionData(behaviour.entity);
						}
						else if(behaviour.entity.Gender == GenderType.Female && behaviour.PlayerPortrait.SkeletonFemale.clothesCollectionData == null)
						{
							behaviour.PlayerPortrait.SkeletonFemale.ReloadClothesCollectionData(behaviour.entity);
						}
						behaviour.justEnabled = false;
					}
				}
				else
				{
					if(behaviour.justDisabled && behaviour.entity != null)
					{
						string idToKeep = behaviour.entity.PlayerType + behaviour.entity.Variant.ToString() + behaviour.entity.EvolutionLevel.ToString();
						if(!playersToKeepReferences.Contains(idToKeep))
						{
							behaviour.PlayerPortrait.SkeletonMale.UnloadClothesCollectionData();
							behaviour.PlayerPortrait.SkeletonFemale.UnloadClothesCollectionData();
						}
                        behaviour.justDisabled = false;
					}
				}
			}
		}
	}

    /// <summary>
    /// Unloads both skeletons of every row, active or not and whatever its gender; rows without a
    /// portrait are skipped.
    /// </summary>
    public void UnloadAllCollectionData(tk2dUIScrollableArea scrollableArea)
    {
        foreach (Transform child in scrollableArea.contentContainer.transform)
        {
            TrainingPlayerDetailsUIController behaviour = child.GetComponent<TrainingPlayerDetailsUIController>();
            if (behaviour != null)
            {
                if (behaviour.PlayerPortrait != null)
                {
                    behaviour.PlayerPortrait.SkeletonMale.UnloadClothesCollectionData();
                    behaviour.PlayerPortrait.SkeletonFemale.UnloadClothesCollectionData();
                }
            }
        }
    }

	/// <summary>
	/// clearFuseState false keeps playersToFuse, the selected card and the fuse marks.
	/// showOnlyFusedPlayers limits rows to fused entities, hides the top mask and top objects, and
	/// collects the rows in FusedItemsList for StartEvolveAnimation.
	/// </summary>
	private void FillTrainingItemsList(PlayerEntity playerToTrain, bool clearFuseState = true, bool showOnlyFusedPlayers = false)
	{
		if (ForcedSortSacrificeType != TrainingSortType.Count) 
		{
			CurrentSortType = ForcedSortSacrificeType;
			ForcedSortSacrificeType = TrainingSortType.Count;
		}

		TrainingScrollableArea.Value = 0f;
		if (clearFuseState) {
			playersToFuse.Clear ();
		}

		TrainingTopMask.gameObject.SetActive (!showOnlyFusedPlayers);
		TrainingTopListObjects.gameObject.SetActive (!showOnlyFusedPlayers);
		FusedItemsList.Clear ();

		ClearTrainingItemsList (clearFuseState);
		int index = 0;
		List<PlayerEntity> entityList = new List<PlayerEntity> ();

		bool forceRandomedPlayer = false;
		// The generated Bronze entity gets fixed star, level and stat values. On the fused-only
		// rebuild it is added to playersToFuse and the flag is cleared.
		if (ForceAddOnlyOnePlayerToEvolveCurrentlySelected) {
			forceRandomedPlayer = true;
			PlayerEntity randomedPlayer = GameGlobals.CreateRandomedEntity (ScoutingPassRarity.Bronze, false);
			randomedPlayer.CurrentStars = 6;
			randomedPlayer.MaxEvolutionLevel = 6;
			randomedPlayer.MajorStat.Value = 4;
			if (randomedPlayer.MinorStat.Value != 0) {
				randomedPlayer.MinorStat.Value = 2;
			}
			randomedPlayer.Stats [PlayerStats.Stamina] = 250;

			entityList.Add (randomedPlayer);

			if (showOnlyFusedPlayers) {
				ForceAddOnlyOnePlayerToEvolveCurrentlySelected = false;
				playersToFuse.Add (randomedPlayer);
			}
		} else {
			foreach (KeyValuePair<int, PlayerEntity> player in FormationManager.Instance.GlobalInventory) {
				// The trained player is excluded by reference comparison, not by ID.
				if (playerToTrain != player.Value) {
					if (!showOnlyFusedPlayers) {
						entityList.Add (player.Value);
					} else if (playersToFuse.Contains (player.Value)) {
						entityList.Add (player.Value);
					}
				}
			}
		}

		GameGlobals.sortTrainingEntitiesList (entityList, CurrentSortType);
		if (ButtonSortTrainingListLabel.text != GameGlobals.TrainingSortTypeToName (CurrentSortType).ToUpper ()) {
			ButtonSortTrainingListLabel.text = GameGlobals.TrainingSortTypeToName (CurrentSortType).ToUpper ();
		}

		for (int i = 0; i < entityList.Count; i++) 
		{
			PlayerEntity entity = entityList [i];
			TrainingPlayerDetailsUIController item = Instantiate (_itemPrefab) as TrainingPlayerDetailsUIController;
			// Rows start inactive; StartEvolveAnimation activates the fused rows explicitly.
			item.gameObject.SetActive (false);
			item.transform.parent = TrainingItemsContainer.transform;
			string backgroundSpriteName = (i % 2 == 0) ? "squad_setup_box_color2" : "squad_setup_box_color1";
			item.Initialize (entity, TrainingPlayerDetailsUIController.State.SelectToFuse, backgroundSpriteName, forceRandomedPlayer,false);
			item.transform.localPosition = new Vector3 (0f, -DistanceBetweenItems * index, 0f);
			item.transform.localScale = Vector3.one;
			// Reset first, then set when the entity's ID is in any formation, not only the
			// selected one.
			item.SetIsInActiveTeam(false);
			index++;

			foreach(Formation form in FormationManager.Instance.PlayerFormation)
			{
				foreach(KeyValuePair<PitchPosition, List<PlayerEntity>> positionalPlayer in form.Players)
				{
					foreach(PlayerEntity playerToCheck in positionalPlayer.Value)
					{
						if(playerToCheck.ID == entity.ID)
						{
							item.SetIsInActiveTeam(true);
							break;
						}
					}
				}
			}

			// Fuse marks are restored only when fuse state was kept; a fresh fill leaves every row
			// unmarked.
			if (!clearFuseState && playersToFuse.Contains (entity)) {
				SetPlayerFuseState (item, true);
				if (showOnlyFusedPlayers) {
					FusedItemsList.Add (item);
				}
			}
			if (i == 0) 
			{
				FirstItemToSacrifice = item;
			}

		}

		// A fresh fill makes a new selected card. Otherwise the card survived
		// ClearTrainingItemsList(false) and is reused.
		if (clearFuseState) 
		{
			selectedPlayer = Instantiate (_itemPrefab) as TrainingPlayerDetailsUIController;
			selectedPlayer.gameObject.SetActive (true);
			selectedPlayer.transform.parent = SelectedPlayerContainer.transform;
			selectedPlayer.Initialize (playerToTrain, TrainingPlayerDetailsUIController.State.SelectedToEvolve, "squad_setup_box_color1",false,true);
			selectedPlayer.transform.localPosition = Vector3.zero;
			selectedPlayer.transform.localScale = Vector3.one;
		}

		float availableScrollSpace = Mathf.Abs (TrainingBottomMask.localPosition.y - TrainingTopMask.localPosition.y);
		float totalScrollSpace = entityList.Count * DistanceBetweenItems + 4.5f;

		TrainingScrollableArea.ContentLength = availableScrollSpace > totalScrollSpace ? 
			0f : Mathf.Abs (availableScrollSpace - totalScrollSpace);

		CurrentListType = ListType.TrainingList;
		TrainingGroundOnScroll ();
	}

	/// <summary>
	/// The training branch passes clearFuseState false, so re-sorting keeps the sacrifices already
	/// chosen.
	/// </summary>
	private void RefreshCurrentItems()
	{
		if (CurrentListType == ListType.WholeList) 
		{
			FillItemsList();
		} 
		else if (CurrentListType == ListType.TrainingList) 
		{
			FillTrainingItemsList (selectedPlayer.entity,false);
		}
	}

	private void UpdateSelectedPlayer()
	{
		selectedPlayer.UpdatePlayerToEvolve (playerToEvolve);
	}

	private List<PlayerEntity> playersToFuse = new List<PlayerEntity>();
	private List<TrainingPlayerDetailsUIController> FusedItemsList = new List<TrainingPlayerDetailsUIController>();
	/// <summary>
	/// Toggles a sacrifice. Adding is refused once MaxLevelAfetrEvolveReached is true; removing is
	/// always allowed. The list is then assigned by reference, so playerToEvolve and this
	/// controller share one list object.
	/// </summary>
	private void UpdateFuseList(TrainingPlayerDetailsUIController player)
	{
		if (!playersToFuse.Contains (player.entity)) 
		{
			// We need to add the player only if i still need to 
			// buy new xp
			if(!playerToEvolve.MaxLevelAfetrEvolveReached)
			{
				playersToFuse.Add (player.entity);
				SetPlayerFuseState (player, true);
			}
			else
			{
				Debug.LogError("Max evolve level reached");
			}
		} else 
		{
			playersToFuse.Remove (player.entity);
			SetPlayerFuseState (player, false);
		}
		playerToEvolve.fusedPlayersList = playersToFuse;
		UpdateSelectedPlayer ();
	}

	/// <summary>
	/// A same-card bonus takes priority over a same-position bonus; clearing the mark shows no
	/// bonus.
	/// </summary>
	private void SetPlayerFuseState(TrainingPlayerDetailsUIController player, bool isInFuseState)
	{
		player.SetFuseState (isInFuseState);
		if (isInFuseState) 
		{
			if (EvolveManager.IsTheSameCard (playerToEvolve.playerEntity, player.entity)) 
			{
				player.ShowFuseBonusSameCard ();
			} 
			else if(EvolveManager.IsTheSamePlayerPosition(playerToEvolve.playerEntity, player.entity))
			{
				player.ShowFuseBonusSamePosition ();
			}
		}
	}

	public void PlayerSelectedToTrain(TrainingPlayerDetailsUIController player)
	{
		playerToEvolve = new PlayerToEvolve (player.entity);
		FillTrainingItemsList (player.entity);
		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowTrainingGroundPlayerToTrain, true);
	}

	public void PlayerSelectedToFuse(TrainingPlayerDetailsUIController player)
	{
		if (CurrentListType == ListType.TrainingList) 
		{
			UpdateFuseList (player);
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.TrainingGroundPressOnPlayerToSacrifice, true);
		}
	}

	public void CancelEvolve()
	{
		FillItemsList ();
	}

	// should use a callback since the price can change 
	// based on previous selected player stars
	public void BuyTraining(System.Action<bool> resultCallback)
	{
		int price = playerToEvolve.EvolvePrice;
		lastTrainingPrice = price;
		BuyTrainingResultCallback = resultCallback;
		// check if enough soft and take it
		if (price <= ParametersManager.Instance.SoftCurrency) {
			ParametersManager.Instance.DecreaseSoftCurrency (lastTrainingPrice);
			OnBuyTrainingSuccess ();
			VaultManager.Instance.ItemBought ("TRAIN PLAYER", playerToEvolve.playerEntity.ID.ToString (), 0, lastTrainingPrice, ParametersManager.Instance.TotalItemsSC == 0, false, playerToEvolve.playerBeforeEvolve.CurrentStars, string.Empty);
			FlurryUnityManager.Instance.ItemBought ("TRAIN PLAYER");
			AppsFlyerUnityManager.Instance.SendPurchaseEvent ("purchase_TRAIN_PLAYER", lastTrainingPrice.ToString (), CurrencyType.soft.GetAppsFlyerName ());
			SwrveManager.Instance.ReportPurchase ("TRAIN PLAYER", lastTrainingPrice, CurrencyType.soft.GetAnalyticsName(),1);
			ParametersManager.Instance.IncreaseTotalItemsSC ();
		} else {
			//show no enough soft popup
			PopupsManager.Instance.ShowNoEnoughCoinsPopup(price, "TRAIN PLAYER", () => {
				// callback
				OnBuyTrainingSuccess ();
				VaultManager.Instance.ItemBought ("TRAIN PLAYER", playerToEvolve.playerEntity.ID.ToString (), 0, lastTrainingPrice, ParametersManager.Instance.TotalItemsSC == 0, false, playerToEvolve.playerBeforeEvolve.CurrentStars, string.Empty);
			}, OnBuyTrainingFail, true);
		}
	}

	private List<int> XpGrantedByPlayers;
	private Action<bool> BuyTrainingResultCallback;
	private int lastTrainingPrice;
	/// <summary>
	/// Order matters. XP is computed before EvolvePlayer changes the entity, and the fused-only
	/// list is built before the evolve so the animation has the right rows.
	/// </summary>
	private void OnBuyTrainingSuccess()
	{
		if (BuyTrainingResultCallback != null) 
		{
			BuyTrainingResultCallback (true);
		}
		// the state of the player changes, so i need to grab xp number
		// before performing an evolve
		XpGrantedByPlayers = new List<int>();
		// XpGrantedByPlayers follows the order of fusedPlayersList;
		// TrainingAnimationMovePlayersFinished reads it by row index.
		for (int i = 0; i < playerToEvolve.fusedPlayersList.Count; i++) {
			XpGrantedByPlayers.Add(EvolveManager.XPGrantedFromFusedPlayer(playerToEvolve.playerEntity, playerToEvolve.fusedPlayersList[i]));
		}

		// need to do it before the destroy, so i know which players
		// have gone into actions. this is required to properly display
		// them
		FillTrainingItemsList (selectedPlayer.entity, false, true);

		playerToEvolve.EvolvePlayer ();
		StartEvolveAnimation ();

		TutorialManager.Instance.SaveEvolvedPlayerID (playerToEvolve.playerEntity.ID);
	}

	private void OnBuyTrainingFail()
	{
		if (BuyTrainingResultCallback != null) 
		{
			BuyTrainingResultCallback (false);
		}
	}

	/// <summary>
	/// Each fused row starts 0.2 s after the previous one and moves for 0.5 s. With 3 rows the
	/// moves end at 0.5, 0.7 and 0.9 s, and the selected card punches as each arrives. One value
	/// tween per row runs for 3*0.2+0.5 = 1.1 s. With no fused rows nothing is scheduled, so
	/// PlayEvolveAnimation is not reached.
	/// </summary>
	private void StartEvolveAnimation()
	{
		selectedPlayer.HideShadowProgress ();

		TrainingTopMask.gameObject.SetActive (false);
		Vector3 destPos = new Vector3 (selectedPlayer.transform.position.x, selectedPlayer.transform.position.y, 15);
		for (int i = 0; i < FusedItemsList.Count; i++) 
		{
			FusedItemsList[i].gameObject.SetActive (true);

			Hashtable tParams = iTween.Hash("from", 0f, "to", 1f, "time", FusedItemsList.Count * 0.2f + 0.5f, "onupdatetarget", this.gameObject, "onupdate", "TrainingGroundOnFuseAnimation");
			iTween.ValueTo(this.gameObject, tParams);

			Hashtable tParams2 = iTween.Hash("islocal", false, "position", destPos, "easetype", iTween.EaseType.easeInSine.ToString(), 
			                                 "time", 0.5f, "delay", i * 0.2f, "oncomplete", "TrainingAnimationMovePlayersFinished", "oncompletetarget", this.gameObject, 
			                                 "oncompleteparams", i);
			iTween.MoveTo ( FusedItemsList[i].gameObject, tParams2);


			Hashtable tParams3 = iTween.Hash ("amount", new Vector3 (0.2f, 0.2f, 0.2f), "delay", (i * 0.2f) + 0.5f, "time", 0.5f);
			iTween.PunchScale (selectedPlayer.gameObject, tParams3);
		}
	}

	/// <summary>
	/// Ignores the value and runs the normal scroll pass; the float parameter fits a value
	/// callback.
	/// </summary>
	private void DeactivateInvisible(float value)
	{
		TrainingGroundOnScroll ();
	}

	/// <summary>
	/// Adds that row's XP to the progress bar; only the last index waits 0.5 s and then starts the
	/// evolve step.
	/// </summary>
	private void TrainingAnimationMovePlayersFinished(int index)
	{
		selectedPlayer.UpdateProgressBar (XpGrantedByPlayers [index]);
		if (index == FusedItemsList.Count - 1) 
		{
			Utils.WaitForSecondsUtils(this, 0.5f, () => {
				PlayEvolveAnimation ();
			});
		}
		PlayOsmosisParticles ();
	}

	private void PlayOsmosisParticles()
	{
		foreach (ParticleSystem particles in OsmosisParticles) 
		{
			particles.Play ();
		}
	}

	/// <summary>
	/// The star-up animation plays only when stars went up; otherwise the popup returns to the
	/// whole list through Initialize.
	/// </summary>
	private void PlayEvolveAnimation()
	{
		PlayerEntity playerBeforeEvolve = playerToEvolve.playerBeforeEvolve;
		PlayerEntity playerAfter = playerToEvolve.playerEntity;
		if (playerBeforeEvolve.CurrentStars < playerAfter.CurrentStars) 
		{
			CurrentListType = ListType.EvolveAnimation;
			evolveAnimationController.StartEvolveAnimation (playerBeforeEvolve, playerAfter);

			AchievementsManager.Instance.HandleAchievementsAfterPlayerEvolution(playerBeforeEvolve.CurrentStars, playerAfter.CurrentStars);

		} 
		else 
		{
			Initialize ();
		}

	}

    public void EvolveAnimationFinished()
    {
		TutorialManager.Instance.NotifyTutorialStep (TutorialStepCondition.EndTrainingEvolvePlayerAnimation, true);
    }

	/// <summary>
	/// Waits half a second after closing before opening the squad screen.
	/// </summary>
	public void GoToEditSquadButtonClick()
	{
        ClosePopupButtonAction();

        Utils.WaitForSecondsUtils(this, 0.5f, () =>
        {
            MapMenuManager.Instance.SquadButtonClick();
        });
	}

	public void GoToTrainingButtonClick()
	{
		Initialize ();
	}

	/// <summary>
	/// Ignored while a post is in progress or after this evolve was shared; without a Facebook
	/// login it shows the connect popup instead.
	/// </summary>
	public void ShareOnFacebookButtonClick()
    {
        if (FacebookUnityManager.Instance.PostMessageInProgress)
            return;

        if (!alreadyShared)
        {
            if (!FacebookUnityManager.Instance.IsLoggedIn)
            {
                PopupsManager.Instance.ShowConnectToFBPopup();
            }
            else
            {
                FacebookMessageController.PostMessageEvolve(playerToEvolve.playerEntity.Name, playerToEvolve.playerEntity.CurrentStars);
                VaultManager.Instance.SocialEvent("Share", FacebookUnityManager.Instance.User.FBId, "N/a");
                FlurryUnityManager.Instance.SocialEvent("Share");
            }
        }
	}

	/// <summary>
	/// Greys the button and its child sprites to half brightness and disables its tk2dUIItem so it
	/// cannot be pressed again.
	/// </summary>
	private void DisableShareButton()
	{
		tk2dBaseSprite[] spritesArray = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite> ();
		foreach (tk2dBaseSprite child in spritesArray) 
		{
			child.color = new Color( 0.5f, 0.5f, 0.5f, 1f);
		}
		ShareButton.GetComponent<tk2dBaseSprite>().color = new Color( 0.5f, 0.5f, 0.5f, 1f);

		ShareButtonText.text = Localization.instance.Get("ID_BUTTON_RESULT_SHARED_ALREADY");
		ShareButtonText.color = new Color( 0.5f, 0.5f, 0.5f, 1f);

		ShareButton.GetComponent<tk2dUIItem>().enabled = false;

		alreadyShared = true;
	}

	private void EnableShareButton()
	{
		tk2dBaseSprite[] spritesArray = ShareButton.transform.GetComponentsInChildren<tk2dBaseSprite> ();
		foreach (tk2dBaseSprite child in spritesArray) 
		{
			child.color = Color.white;
		}
		ShareButton.GetComponent<tk2dBaseSprite>().color = Color.white;

		ShareButtonText.text = Localization.instance.Get("ID_TRAINING_SHARE_BTN");
		ShareButtonText.color = Color.white;

		ShareButton.GetComponent<tk2dUIItem>().enabled = true;

		alreadyShared = false;
	}

	/// <summary>
	/// Cycles through the first four TrainingSortType values: 3 becomes 4, and 4 % 4 wraps it to 0.
	/// </summary>
	public void SortClick()
	{
		CurrentSortType = CurrentSortType + 1;
		CurrentSortType = (TrainingSortType)((int)CurrentSortType % 4);
		RefreshCurrentItems ();
	}

	/// <summary>
	/// Goalkeepers (7) plus one is 8, and 8 % 8 wraps to All. This always rebuilds the whole list.
	/// </summary>
	public void FilterClick()
	{
		CurrentFilterType = CurrentFilterType + 1;
		CurrentFilterType = (FilterType)((int)CurrentFilterType % 8);
		FillItemsList ();
	}

	/// <summary>
	/// Any value without a case, including Count, gives an empty string.
	/// </summary>
	static public string filterTypeToName(FilterType type)
	{
		switch(type)
		{
		case FilterType.All:
			return Localization.instance.Get ("ID_FILTER_ALL");
		case FilterType.IsInActiveTeam:
			return Localization.instance.Get ("ID_FILTER_IS_IN_ACTIVE_TEAM");
		case FilterType.IsInAnyFormation:
			return Localization.instance.Get ("ID_FILTER_IS_IN_ANY_FORMATION");
		case FilterType.Strikers:
			return Localization.instance.Get ("ID_FILTER_STRIKERS");
		case FilterType.MidfieldOff:
			return Localization.instance.Get ("ID_FILTER_MIDFIELD_OFFENSIVE");
		case FilterType.MidfieldDef:
			return Localization.instance.Get ("ID_FILTER_MIDFIELD_DEFENSIVE");
		case FilterType.Defenders:
			return Localization.instance.Get ("ID_FILTER_DEFENDERS");
		case FilterType.Goalkeepers:
			return Localization.instance.Get ("ID_FILTER_GOALKEEPERS");
		}
		return string.Empty;
	}

	public void TutorialHideCloseButton()
	{
		CloseButton.SetActive (false);
	}

	public void TutorialShowCloseButton()
	{
		CloseButton.SetActive (true);
	}
}
