/*
 * Slide-in list of players who can fill a chosen pitch slot. Callers set
 * SelectedPitchPositionPlayer, PitchDepth, NumberOfPlayersOnLane and SelectedPlayerEntity, then
 * call Show, which builds the rows through Initialize and tweens the panel from y = -65 to 0; Hide
 * tweens it back and hideComplete tears the rows down. SwapPlayer writes the chosen player into
 * the formation and rebuilds the squad screen once the panel has closed. As rows scroll in and out
 * of view, clothing sprite collections are reloaded or unloaded by a key built from type, variant
 * and evolution level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SquadSwapPlayersController : MonoBehaviour
{
    [HideInInspector]
    public SwapPlayerDetailsUIController SwapPlayerDetailsUIPrefab;
    [HideInInspector]
    public RemovePlayerUIController RemovePlayerUIPrefab;
    /// <summary>
    /// Start replaces this value with 9.85, so any Inspector value is overwritten when the object
    /// starts.
    /// </summary>
    public float DistanceBetweenItems = 12.05f;
    public bool IsVisible;
    public tk2dUIScrollableArea ScrollableArea;
    public GameObject Content;
    public DeactivateInvisibleChildren ListDeactivator;
    public tk2dUIMask TopMask;
    public tk2dUIMask BottomMask;
    public PlayerEntity SelectedPlayerEntity;
    public SquadController SquadController_;
    public int SelectedPitchPositionPlayer;
    public int NumberOfPlayersOnLane;
    public int PitchDepth;
    public tk2dTextMesh ButtonSortLabel;
    public SquadSortType CurrentSortType;
    public List<SwapPlayerDetailsUIController> SquadList;
    public GameObject PromoObject;
    public GameObject GradientObject;

	void Start () 
	{
        DistanceBetweenItems = 9.85f;
	}
	
	void Update () 
	{
		
	}
	
	/// <summary>
	/// -65 is the hidden position, the same y that Hide tweens to.
	/// </summary>
	public void Reset()
	{
		TopMask.gameObject.SetActive(false);
        BottomMask.gameObject.SetActive(false);
        IsVisible = false;
		transform.localPosition = new Vector3(0.0f, -65.0f, 0.0f);
		foreach(Transform t in Content.transform)
		{
			GameObject.Destroy(t.gameObject);
		}
	}

    public void UnselectAllItems()
    {
        foreach (Transform t in Content.transform)
        {
            if (t.GetComponent<SwapPlayerDetailsUIController>() != null)
            {
                t.GetComponent<SwapPlayerDetailsUIController>().UnselectItem();
            }
        }
    }

    public void Initialize()
    {
        Reset();
        int count = 0;
        // A remove-player row is offered only when the lane has more than one player; it takes row
        // 0 and pushes the player rows down by one step.
        if (NumberOfPlayersOnLane > 1)
        {
            RemovePlayerUIController rpc = Instantiate(RemovePlayerUIPrefab) as RemovePlayerUIController;
            rpc.transform.parent = Content.transform;
            rpc.Initialize(SelectedPitchPositionPlayer, PitchDepth, this);
            rpc.transform.localPosition = new Vector3(0.0f, -DistanceBetweenItems * count++, 0.0f);
        }
        
        List<PlayerEntity> squadCopy = new List<PlayerEntity>();
        // Only inventory players whose value for this lane's key stat is above zero are listed.
        for (int i = 0; i < FormationManager.Instance.GetSelectedInventory.Count; i++)
        {
            PlayerEntity e = FormationManager.Instance.GetSelectedInventory[i];
            if(e.Stats[GameGlobals.PitchPositionToBestValuableStat((PitchPosition)SelectedPitchPositionPlayer)] > 0)
                squadCopy.Add(e);
        }
        
        if (ButtonSortLabel.text != GameGlobals.SquadSortTypeToName(CurrentSortType))ButtonSortLabel.text = GameGlobals.SquadSortTypeToName(CurrentSortType);
        
        GameGlobals.sortSquadEntitiesList(squadCopy, CurrentSortType, SelectedPitchPositionPlayer);
        
        SquadList = new List<SwapPlayerDetailsUIController>();
        for (int i = 0; i < squadCopy.Count; i++)
        {
            PlayerEntity e = squadCopy[i];
            SwapPlayerDetailsUIController pc = Instantiate(SwapPlayerDetailsUIPrefab) as SwapPlayerDetailsUIController;
            pc.transform.parent = Content.transform;
            // Even rows use color2 and odd rows color1, so the list alternates.
            string colorSpriteName = (i%2) == 0 ? "squad_setup_box_color2" : "squad_setup_box_color1";
            pc.Initialize(e, SelectedPitchPositionPlayer, PitchDepth, NumberOfPlayersOnLane, this, colorSpriteName);
            pc.transform.localPosition = new Vector3(0.0f, -DistanceBetweenItems * count++, 0.0f);
            SquadList.Add(pc);
        }

        // Scrolling covers only what doesn't fit: e.g. a 50-unit mask with six rows at 9.85 gives
        // 6 * 9.85 + 4.5 = 63.6, so ContentLength is 13.6; when the mask is taller it is 0.
        float maskHeight = Mathf.Abs(BottomMask.gameObject.transform.localPosition.y - TopMask.gameObject.transform.localPosition.y);
        float contentHeight = (SquadList.Count + (NumberOfPlayersOnLane > 1 ? 1 : 0)) * DistanceBetweenItems + 4.5f;
        ScrollableArea.ContentLength = maskHeight > contentHeight ? 0 : Mathf.Abs(maskHeight - contentHeight);

        // The promo replaces the gradient when fewer than two candidates are listed and the
        // new-players building is unlocked.
        if (SquadList.Count < 2 && !MapMenuManager.Instance.NewPlayersBuilding.IsLocked)
        {
            PromoObject.SetActive(true);
            GradientObject.SetActive(false);
        }
        else
        {
            PromoObject.SetActive(false);
            GradientObject.SetActive(true);
        }
        
        // Runs the scroll handling once for the freshly built rows.
        SwapPlayersOnScroll();
    }

    public void Show(System.Action callback = null, bool instant = false)
    {
        SquadController_.ToggleSwapItemSelected(false);
        SquadController_.ShowMainScreen(false);
        
        Initialize();
       
        TopMask.gameObject.SetActive(true);
        BottomMask.gameObject.SetActive(true);
        IsVisible = true;
        
        // Instant mode jumps to y = 0 and runs the callback at once; otherwise iTween moves the
        // panel over 0.35 s and calls showComplete by name with the callback, or with a no-op
        // action when none is given.
        if(instant)
        {
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 0.0f, gameObject.transform.localPosition.z);
            if (callback != null) callback();
        }
        else
        {
            iTween.MoveTo(gameObject, iTween.Hash("time", 0.35f,
                                                            "isLocal", true,
                                                            "y", 0.0f,
                                                            "oncomplete", "showComplete",
                                                            "oncompleteparams", callback == null ? new System.Action(() => { return; }) : callback
                                                            ));

            HUDManager.Instance.HideTopHUDWithAnimation();
        }

        // The tutorial is notified in both paths, before any animation finishes.
        TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowSquadManagementSwapPlayers, true);
    }
	
	/// <summary>
	/// Name must match the "oncomplete" string passed to iTween in Show.
	/// </summary>
	void showComplete(System.Action callback)
	{
        if (callback != null) callback();
	}
	
	public void SortClick()
	{
		// Steps through six sort types and wraps, e.g. value 5 becomes 6 % 6 = 0; the list is then
		// rebuilt instantly.
		CurrentSortType = CurrentSortType + 1;
		CurrentSortType = (SquadSortType)((int)CurrentSortType % 6);
		
		Show(null, true);
	}
	
	public void Close()
	{
		Hide();
	}
	
    /// <summary>
    /// A call with no arguments binds to this overload, since C# prefers it over the one with an
    /// omitted optional parameter.
    /// </summary>
    public void Hide()
    {
        Hide(null);
    }

    public void Hide(System.Action callback = null)
    {       
        // Main screen, scroll position and field are restored at once; rows are removed only after
        // the 0.35 s tween, in hideComplete.
        SquadController_.ShowMainScreen(true);
        ScrollableArea.Value = 0f;
        SquadController_.FieldController.Initialize();
		iTween.MoveTo(gameObject, iTween.Hash("time", 0.35f,
		                                                "isLocal", true,
		                                                "y", -65.0f,
		                                                "oncomplete", "hideComplete",
		                                                "oncompleteparams", callback == null ? new System.Action(() => { return; }) : callback
		                                                ));
        
        HUDManager.Instance.ShowTopHUDWithAnimation();
        SquadController_.ToggleSwapItemSelected(true);
    }
	
	/// <summary>
	/// Collections are unloaded while the rows still exist, the callback runs next, and only then
	/// does Reset destroy the rows and move the panel to y = -65.
	/// </summary>
	void hideComplete(System.Action callback)
	{
		UnloadAllCollectionData(ScrollableArea);
		TopMask.gameObject.SetActive(false);        
        BottomMask.gameObject.SetActive(false);
        IsVisible = false;
        if (callback != null) callback();
		Reset();
        SquadController_.ButtomContentPickBestPlayer.SetActive(false);
        SquadController_.BottomContent.SetActive(true);
	}
	
	public void SwapPlayer(int pitchDepth, int pitchPosition, int id, bool selectNewPlayerAtTheEnd = false)
	{
		// The slot index reduces to 4 * pitchDepth + pitchPosition, e.g. depth 1 in lane 2 gives
		// 6.
		FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, 5 * pitchDepth + pitchPosition - pitchDepth, id);
        FormationManager.Instance.ReinitializeFormationManager();
		SquadController_.FieldController.Initialize();
		Hide(
				() =>
		{			

			// After closing, if the details panel was open it is hidden first, then the squad
			// screen is rebuilt, and details reopen for the same lane and depth only if the lane
			// still has a player at that depth.
			if(SquadController_.PlayerDetails.IsVisible)
			{  
				SquadController_.HidePlayerDetails(
						                    () => 
					{
						SquadController_.Initialize(); 
						if(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)pitchPosition)].Count > pitchDepth)
						{
							SquadController_.ShowPlayerDetails(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)pitchPosition)][pitchDepth], pitchPosition, pitchDepth, FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)pitchPosition)].Count);
						}																		
					}
					);
				
				SquadController_.BottomContent.SetActive(false);				
			}                
			else
			{
				SquadController_.Initialize(); 
			}
		}
		);		
	}
	
	public void GoToScoutingBtnClicked()
	{
		// Closes the list and the squad screen, then opens the new-players screen after a 0.5 s
		// wait run on MapMenuManager.
		Hide(
			() =>
		{
			SquadController_.CloseButtonClick();			
			Utils.WaitForSecondsUtils(MapMenuManager.Instance, 0.5f, () =>
			{
				MapMenuManager.Instance.NewPlayersButtonClick();
			});
		}
		);
	}
	
	public void SwapPlayersOnScroll()
	{
		// Collections are reconsidered only when the deactivator reports a positive count.
		if(ListDeactivator.OnScrollSwapPlayers() > 0)
		{
			UnloadUnusedCollectionData(ScrollableArea);
		}
	}
	
	public void UnloadUnusedCollectionData(tk2dUIScrollableArea scrollableArea)
	{		
		// First pass: keys of the details panel's player and of every visible row are gathered;
		// rows hidden later must not unload a collection one of these still uses.
		List<string> sharedCollectionNamesInList = new List<string>();
		if(SquadController_.PlayerDetails != null && SquadController_.PlayerDetails.entity != null)
        {
			// The key joins PlayerType's text with the variant and evolution level, e.g. variant 2
			// and level 3 end the key in "23".
			string collectionName = SquadController_.PlayerDetails.entity.PlayerType + SquadController_.PlayerDetails.entity.Variant.ToString() + SquadController_.PlayerDetails.entity.EvolutionLevel.ToString();
			sharedCollectionNamesInList.Add(collectionName);
		}
		
		foreach(Transform t in scrollableArea.contentContainer.transform)
		{
			if(t.gameObject.activeSelf)
			{
				SwapPlayerDetailsUIController playerPortrait = t.GetComponent<SwapPlayerDetailsUIController>();
				if(playerPortrait != null)
				{
					var e = playerPortrait.entity;
					if(e != null)
					{
						string collectionName = e.PlayerType + e.Variant.ToString() + e.EvolutionLevel.ToString();
						sharedCollectionNamesInList.Add(collectionName);
					}
				}
			}
		}
		
		// Second pass: each row is handled once per change, since justEnabled and justDisabled are
		// cleared here. Newly shown rows reload clothes for the skeleton of their gender if it has
		// none; newly hidden rows unload both skeletons unless their key is still in use.
		foreach(Transform t in scrollableArea.contentContainer.transform)
		{			
			SwapPlayerDetailsUIController playerPortrait = t.GetComponent<SwapPlayerDetailsUIController>();
			if(playerPortrait != null)
			{
                if (t.gameObject.activeSelf)
				{
					if(playerPortrait.justEnabled)
					{
						if(playerPortrait.entity != null)
						{
							if(playerPortrait.entity.Gender == GenderType.Male && playerPortrait.SkeletonMale.clothesCollectionData == null)
							{
								playerPortrait.SkeletonMale.ReloadClothesCollectionData(playerPortrait.entity);
							}
                            else if (playerPortrait.entity.Gender == GenderType.Female && playerPortrait.SkeletonFemale.clothesCollectionData == null)
							{
								playerPortrait.SkeletonFemale.ReloadClothesCollectionData(playerPortrait.entity);
							}
						}
						
						playerPortrait.justEnabled = false;
					}
				}
				else
				{
					if(playerPortrait.justDisabled)
					{
						if(playerPortrait.entity != null)
						{
							string collectionName = playerPortrait.entity.PlayerType + playerPortrait.entity.Variant.ToString() + playerPortrait.entity.EvolutionLevel.ToString();
							
							if(!sharedCollectionNamesInList.Contains(collectionName))
							{
								playerPortrait.SkeletonMale.UnloadClothesCollectionData();
								playerPortrait.SkeletonFemale.UnloadClothesCollectionData();
							}
						}
						
						playerPortrait.justDisabled = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears clothing data of every row except rows matching SelectedPlayerEntity by type, variant
	/// and CurrentStars, then reinitializes the field.
	/// </summary>
	public void UnloadAllCollectionData(tk2dUIScrollableArea scrollableArea)
	{
		foreach(Transform t in scrollableArea.contentContainer.transform)
		{			
			SwapPlayerDetailsUIController playerPortrait = t.GetComponent<SwapPlayerDetailsUIController>();
			if(playerPortrait != null)
			{
				if(playerPortrait.entity != null)
				{
					bool isSameColectionSprite = (SelectedPlayerEntity != null && playerPortrait.entity.PlayerType == SelectedPlayerEntity.PlayerType && 
													playerPortrait.entity.Variant == SelectedPlayerEntity.Variant &&
													playerPortrait.entity.CurrentStars == SelectedPlayerEntity.CurrentStars);
					if(!isSameColectionSprite)
					{
						playerPortrait.SkeletonMale.UnloadClothesCollectionData();
						playerPortrait.SkeletonFemale.UnloadClothesCollectionData();
					}
				}
			}
		}
		SquadController_.FieldController.Initialize();
	}
}
