/*
 * Lays out the squad pitch as five lanes of portraits taken from the selected formation, choosing
 * per lane whether players go in the center container or in the main and secondary ones. It
 * creates portraits from prefabs, enlarges the last clicked one, and unloads head-cloth sprite
 * collections that the portraits loaded. Clear runs before each layout so old portraits are
 * removed.
 */
using UnityEngine;

public class SquadMiniPortraitsController : MonoBehaviour
{
    [HideInInspector]
    public SquadMiniPortraitController MiniPortraitPrefab;
    public SquadEmptyMiniPortraitController EmptyMiniPortraitPrefab;
    public SquadMiniPortraitsLaneController[] PitchLanes;
    public SquadController squadController;
    private GameObject LastClickedButton;
    /// <summary>
    /// Clicked portraits are drawn at 1.4 times size on x and y; z stays at 1.
    /// </summary>
    private Vector3 buttonClickedScale = new Vector3( 1.4f, 1.4f, 1.0f );

	void Start () 
	{
			
	}
	
	void Update () 
	{
		
	}

    /// <summary>
    /// Only one portrait is enlarged at a time: the previous one is set back to normal scale before
    /// the new one is stored and scaled.
    /// </summary>
    public void DoClick(GameObject clickedObject)
    {
        ResetLastClickedObjectScale();
        LastClickedButton = clickedObject;
        clickedObject.transform.localScale = buttonClickedScale;
    }
    
    public void ResetLastClickedObjectScale()
    {
        if (LastClickedButton != null)
        {
            LastClickedButton.transform.localScale = Vector3.one;
        }
    }
	
	public void Clear()
	{
		for(int i = 0; i < PitchLanes.Length; i++)
		{
			PitchLanes[i].Clear();
		}
	}
	
	public void Initialize ()
	{
		Clear();
		
		int playersCount = 0;
		
		// Counts players over all five lanes; the total decides the layout below.
		for(int i = 0; i < 5; i++)
		{
			playersCount += FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)].Count;
		}
		
		for(int i = 0; i < 5; i++)
		{
			// With five or fewer players in total, lanes 1 to 4 each show their first player in
			// the main container and an empty slot at depth 1 in the secondary one; this reads
			// index 0, so each of those lanes needs at least one player. Lane 0 always goes to the
			// branches below.
			if(playersCount <= 5 && i > 0)
			{
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][0], PitchLanes[i].ContainerMain, i, 0, 1);
				AddEmptyPortraitToContainer(PitchLanes[i].ContainerSecondary, i, 1);
			}
			else if(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)].Count == 1)
			{
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][0], PitchLanes[i].ContainerCenter, i, 0, 1);
			}
			else
			{
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][0], PitchLanes[i].ContainerMain, i, 0, 2);
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][1], PitchLanes[i].ContainerSecondary, i, 1, 2);
			}
		}
	}
	
	/// <summary>
	/// Same as Initialize but without empty slots: every lane gets one centered portrait or two
	/// side by side, whatever the total.
	/// </summary>
	public void InitializeInGame ()
	{
		Clear();
		for(int i = 0; i < 5; i++)
		{
			if(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)].Count == 1)
			{
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][0], PitchLanes[i].ContainerCenter, i, 0, 1);
			}
			else
			{
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][0], PitchLanes[i].ContainerMain, i, 0, 2);
				AddPortraitToContainer(FormationManager.Instance.GetSelectedFormation.Players[((PitchPosition)i)][1], PitchLanes[i].ContainerSecondary, i, 1, 2);
			}
		}
	}
	
	private void AddPortraitToContainer(PlayerEntity entity, GameObject container, int pitchLane, int pitchDepth, int numberOfPlayersOnLane)
	{
		SquadMiniPortraitController portrait = Instantiate(MiniPortraitPrefab) as SquadMiniPortraitController;
		portrait.Initialize(entity, this.squadController, pitchLane, pitchDepth, numberOfPlayersOnLane);
		// Parenting happens after Initialize, then position and scale are reset so the portrait
		// sits at the container's origin at unit size.
		portrait.transform.parent = container.transform;
		portrait.transform.localPosition = Vector3.zero;
		portrait.transform.localScale = Vector3.one;
	}
	
	private void AddEmptyPortraitToContainer(GameObject container, int pitchLane, int pitchDepth)
	{
		SquadEmptyMiniPortraitController portrait = Instantiate(EmptyMiniPortraitPrefab) as SquadEmptyMiniPortraitController;
		portrait.Initialize(this.squadController, pitchLane, pitchDepth);
		portrait.transform.parent = container.transform;
		portrait.transform.localPosition = Vector3.zero;
		portrait.transform.localScale = Vector3.one;
	}

    public void UnloadAllCollectionData()
    {
        // Only the first portrait in each container is unloaded; the true argument makes inactive
        // portraits count too.
        for (int i = 0; i < 5; i++)
        {
            if (PitchLanes[i].ContainerMain.transform.GetComponentsInChildren<SquadMiniPortraitController>(true).Length > 0)
            {
                this.UnloadSquadMiniPortraitControllerCollectionData(PitchLanes[i].ContainerMain.transform.GetComponentsInChildren<SquadMiniPortraitController>(true)[0]);
            }
            if (PitchLanes[i].ContainerCenter.transform.GetComponentsInChildren<SquadMiniPortraitController>(true).Length > 0)
            {
                this.UnloadSquadMiniPortraitControllerCollectionData(PitchLanes[i].ContainerCenter.transform.GetComponentsInChildren<SquadMiniPortraitController>(true)[0]);
            }
            if (PitchLanes[i].ContainerSecondary.transform.GetComponentsInChildren<SquadMiniPortraitController>(true).Length > 0)
            {
                this.UnloadSquadMiniPortraitControllerCollectionData(PitchLanes[i].ContainerSecondary.transform.GetComponentsInChildren<SquadMiniPortraitController>(true)[0]);
            }
        }
    }

    private void UnloadSquadMiniPortraitControllerCollectionData(SquadMiniPortraitController smpc)
    {
        if (smpc == null) return;

        // A head-cloth collection is destroyed only when it differs from the head's collection, so
        // the shared face sprites stay loaded. Both gender sets are checked whatever the player's
        // gender.
        if (smpc.HeadClothes_Man != null &&
            smpc.HeadClothes_Man.Collection != null &&
            smpc.HeadClothes_Man.Collection != smpc.Head_Man.Collection)
        {
            smpc.HeadClothes_Man.Collection.UnloadTextures();
            smpc.HeadClothes_Man.Collection.ResetPlatformData();
            GameObject.DestroyImmediate(smpc.HeadClothes_Man.Collection.gameObject);
        }

        if (smpc.HeadClothes_Woman != null &&
            smpc.HeadClothes_Woman.Collection != null &&
            smpc.HeadClothes_Woman.Collection != smpc.Head_Woman.Collection)
        {
            smpc.HeadClothes_Woman.Collection.UnloadTextures();
            smpc.HeadClothes_Woman.Collection.ResetPlatformData();
            GameObject.DestroyImmediate(smpc.HeadClothes_Woman.Collection.gameObject);
        }
    }
}
