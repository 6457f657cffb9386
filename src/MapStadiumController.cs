/*
 * Drives one stadium on the map. `Init` replaces its graphic instance with a fresh copy of the
 * given prefab, tints it and stores the map data index as `ID`. It then picks active, done or
 * locked by comparing `ParametersManager.LastUnlockedStadiumIndex` with `ID − 1`, routes clicks on
 * both the graphic and its dot to `ButtonAction`, and places the graphic at an offset from the
 * dot. `ButtonAction` either shows a locked popup or loads the level, opponents and AI powers for
 * `ID` into `SharedManager` and starts a game. Avatar calls and the fireworks call pass through to
 * the graphic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapStadiumController : MonoBehaviour
{
    public DotPathEditTool dotPathEditTool;
    public MapStadiumPrefabController GraphicController;

    /// <summary>
    /// Map data index from `Init`. It selects state, level data and per-stadium position overrides.
    /// </summary>
    public int ID;

    private tk2dUIItem UIItem;
    private tk2dUIItem DotUIItem;

    /// <summary>
    /// Selects the row of the offset table (0, 1 or 2). `ButtonAction` also passes it to
    /// `GameManager.TemporaryCurrentStadiumIndex`.
    /// </summary>
    public int StadiumType;
    public GameObject SendMessageTarget;

    public bool isFlippedStadium;

    public int DotOnPathIndex;

    public tk2dBaseSprite DotSprite;

    public MapStadiumPositionType stadiumPositionType;

    public bool IsLocked;

    public bool TutorialStadiumIsLocked;

    private void Start()
    {
		// The tutorial lock is cleared at `Start`. `ButtonAction` reads it together with the
		// tutorial state.
		TutorialStadiumIsLocked = false;
	}

	/// <summary>
	/// Both the stadium graphic and the dot forward clicks by message to `ButtonAction` on this
	/// object. It must run after a new `GraphicController` exists, since `Init` destroys the old
	/// one.
	/// </summary>
	private void PrepareButton()
    {
        UIItem = GraphicController.GetComponent<tk2dUIItem>();
        UIItem.sendMessageTarget = gameObject;
        UIItem.SendMessageOnClickMethodName = "ButtonAction";

        DotUIItem = DotSprite.GetComponent<tk2dUIItem>();
        DotUIItem.sendMessageTarget = gameObject;
        DotUIItem.SendMessageOnClickMethodName = "ButtonAction";
    }

    public void Init(MapStadiumPrefabController prefab, Color stadiumColor, int stadiumType, int MapDataIndex)
    {
        // Calling `Init` again replaces the existing graphic rather than adding a second one.
        if (GraphicController != null)
        {
            DestroyImmediate(GraphicController.gameObject);
        }

        GraphicController = Instantiate(prefab) as MapStadiumPrefabController;
        GraphicController.transform.parent = transform;
        GraphicController.transform.localScale = Vector3.one;

        GraphicController.SetStadiumColor(stadiumColor);
        GraphicController.StadiumController = this;
        ID = MapDataIndex;

        // Example with `LastUnlockedStadiumIndex` 4: ID 5 is active, IDs up to 4 are done, and IDs
        // from 6 up are locked. The three comparisons cover every value.
        if (ParametersManager.Instance.LastUnlockedStadiumIndex == ID - 1)
        {
            SetStadiumState(StadiumState.active);
        }
        else if (ParametersManager.Instance.LastUnlockedStadiumIndex > ID - 1)
        {
            SetStadiumState(StadiumState.done);
        }
        else if (ParametersManager.Instance.LastUnlockedStadiumIndex < ID - 1)
        {         
            SetStadiumState(StadiumState.locked);
        }

        

        StadiumType = stadiumType;

        PrepareButton();

        // Placed last because `stadiumLocalPosition` reads `StadiumType`, which is assigned above.
        GraphicController.transform.localPosition = stadiumLocalPosition;
    }

    /// <summary>
    /// Builds one to three placeholder friend entries (`Random.Range` with int bounds excludes 4)
    /// and shows them as avatars.
    /// </summary>
    private void TempAvatars()
    {

        List<FBFriend> avatars = new List<FBFriend>();

        int random = UnityEngine.Random.Range(1, 4);
        for (int i = 0; i < random; i++)
        {
            var avatar = new FBFriend("aa", "name", "name", "name", "url", true);
            avatars.Add(avatar);
        }

        ShowFriendAvatars(avatars);
    }

    public void HideAvatars()
    {
        GraphicController.AvatarsContainerController.RemoveAvatars();
    }

    public void ShowFriendAvatars(List<FBFriend> list)
    {
        GraphicController.AvatarsContainerController.Init(list, isFlippedStadium);
    }

    public void ShowUserAvatar()
    {
        GraphicController.AvatarsContainerController.ShowUserAvatar();
    }

    /// <summary>
    /// Offset from a table keyed by flip, `stadiumPositionType` and `StadiumType`. An unmatched
    /// type leaves zero. The flipped table mirrors some x values but not all. Certain IDs then
    /// override x or x and y. The result is added to the dot's local position. Example: not
    /// flipped, right, type 1, dot at (10, 2, 0) gives (17.8, 3.1, 0).
    /// </summary>
    private Vector3 stadiumLocalPosition
    {
        get
        {
            Vector3 result = Vector3.zero;


            if (!isFlippedStadium) // Not flipped
            {
                switch (stadiumPositionType)
                {
                    case MapStadiumPositionType.top:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(0, 4, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(0, 4.7f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(2.2f, 6, 0);
                        }
                        break;
                    case MapStadiumPositionType.bottom:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(0, -4, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(-1.3f, -5.2f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(-2.5f, -5.8f, 0);
                        }
                        break;
                    case MapStadiumPositionType.left:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(-6, 0, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(-7.6f, 0, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(-8.8f, 0, 0);
                        }
                        break;
                    case MapStadiumPositionType.right:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(6, 0, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(7.8f, 1.1f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(7.5f, 1.1f, 0);
                        }
                        break;
                }
            }
            else // Flipped
            {
                switch (stadiumPositionType)
                {
                    case MapStadiumPositionType.top:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(0, 4, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(0, 4.7f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(-2.2f, 6, 0);
                        }
                        break;

                    case MapStadiumPositionType.bottom:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(0, -4, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(1.3f, -5.2f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(2.5f, -6.2f, 0);
                        }
                        break;

                    case MapStadiumPositionType.left:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(-6, 0, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(-7.8f, 1.3f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(-7.8f, 1f, 0);
                        }
                        break;

                    case MapStadiumPositionType.right:
                        if (StadiumType == 0)
                        {
                            result = new Vector3(6, 0, 0);
                        }
                        if (StadiumType == 1)
                        {
                            result = new Vector3(7.7f, -0.2f, 0);
                        }
                        if (StadiumType == 2)
                        {
                            result = new Vector3(8.8f, -0.3f, 0);
                        }
                        break;
                }
            }
			// Per-stadium overrides replace only the listed components; z stays from the table.
			if(ID == 18){
				result = new Vector3(-2.63f,result.y,result.z);
			}
			if(ID == 25){   
				result = new Vector3(-2.92f,result.y,result.z);
			}
			if(ID == 45){ 
				result = new Vector3(2.73f,5.39f,result.z);
			}
			if(ID == 51){ 
				result = new Vector3(1.94f,5.23f,result.z);  
			}
			if(ID == 77){
				result = new Vector3(-2.94f,5.16f,result.z);  
			}
            return result + DotSprite.transform.localPosition;
        }
    }

    /// <summary>
    /// During the tutorial, a tutorial-locked stadium with ID at or below
    /// `CurrentlyUnlockedMapIndex` ignores clicks silently. A tutorial-locked stadium above that
    /// index falls through to the locked popup below.
    /// </summary>
    public void ButtonAction()
    {
        if (!TutorialManager.Instance.TutorialIsCompleted && TutorialStadiumIsLocked && ID < ParametersManager.Instance.CurrentlyUnlockedMapIndex + 1)
        {
            return;
        }
        
        if (IsLocked || (!TutorialManager.Instance.TutorialIsCompleted && TutorialStadiumIsLocked))
        {
            AudioManager.Instance.PlaySFX(SoundEffects.MenusBuilding);
            PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_STADIUM_LOCKED_DESC"), Localization.instance.Get("ID_STADIUM_LOCKED_TITLE"), null);
        }
        else
        {
            // `SharedManager` is filled with this ID's level, formation and AI powers before the
            // game-start call.
            QAAndDebugManager.Instance.CurrentStadiumIndex = ID;
            GameManager.TemporaryCurrentStadiumIndex = StadiumType;

            SharedManager.Instance.CurrentMapData = MapsData.GetLevel(ID );
            SharedManager.Instance.CurrentOpponentsFormation = OpponentsData.GetOpponentsFormation(ID);
            SharedManager.Instance.AIGKPowerPerLevel = OpponentsData.GetAIGKPowerPerLevel(ID);
            SharedManager.Instance.AIPowerPerLevel = OpponentsData.GetAIPowerPerLevel(ID);
            
            GameGlobals.StartGameUsingSharedFormation(true);
        }
    }

    public void UnlockStadiumAnimation()
    {
        // The stadium becomes clickable at once, while the graphic's unlock sequence plays and
        // later sets it active.
        IsLocked = false;
        GraphicController.PlayStadiumUnlockedAnimation();
        MapMenuManager.Instance.UnlockStadiumAnimation();
        AudioManager.Instance.PlaySFX(SoundEffects.MenusBuildingUnlock);
    }

    public void PlayFireworksAnimation(Action callback)
    {
        GraphicController.PlayFireworksAnimation(callback);
    }

    /// <summary>
    /// Each state sets the dot sprite, the graphic's lock look and `IsLocked` together. Any other
    /// value changes nothing.
    /// </summary>
    public void SetStadiumState(StadiumState state)
    {
        switch (state)
        {
            case  StadiumState.active:
                    DotSprite.SetSprite("dotBig_active");
                    GraphicController.SetStadiumLockState(false);
                    IsLocked = false;
                
                break;
            
            case StadiumState.done:
                    GraphicController.SetStadiumLockState(false);
                    DotSprite.SetSprite("dotBig_done");
                    IsLocked = false;

                break;

            case StadiumState.locked:
                    GraphicController.SetStadiumLockState(true);
                    DotSprite.SetSprite("dotBig_inactive");
                    IsLocked = true;
                break;
        }
    }

    private void Update()
    {
    }
}
