/*
 * Runs the PvP popup with two tabs, weekly cup and ladders, and exposes a scene-wide instance
 * taken from the first Awake. Show clears both ladder lists and animates the popup in, then
 * initialises the ladders controller and opens the ladders tab. Hide clears the lists again, sets
 * the current screen back to the map and notifies the tutorial before the popup animates out.
 * TabClick raises the chosen tab, swaps its sprites and content, and records the index in both a
 * static and an instance field.
 */
using UnityEngine;
using System;
using Facebook.MiniJSON;

public class PvpPopupController : MonoBehaviour
{
	public PopupController Popup;
	
    public tk2dBaseSprite WeeklyCupTabSprite;
    public tk2dBaseSprite LaddersTabSprite;

    /// <summary>
    /// Static, so the last clicked tab can be read without going through the instance.
    /// </summary>
    public static int currentlySelectedTab;
    public GameObject Tab00;
    public GameObject Tab01;

	/// <summary>
	/// -1 means no tab has been chosen yet; Show resets it to -1 before the popup opens.
	/// </summary>
	int selectedTab = -1;

	public GameObject WeeklyCupContent;
	public GameObject LaddersContent;

	public LaddersPopupController LaddersController;
    public WeeklyCupPopupController WeeklyCupController;
    
    public PVPTutorialController pvpTutorialController;
	
	bool _IsVisible;
	#region Instance
	
	private static PvpPopupController _instance = null;
	public static PvpPopupController Instance
	{
		get
		{
			return _instance;
		}
	}
	#endregion
	
	
	#region Unity
	void Awake()
	{
		if (_instance != null) return;
		
		_instance = this;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
	
	public bool IsVisible
	{
		get { return _IsVisible; }
		set { _IsVisible = value; }
	}

	

	#endregion
	public void Show(Action callback = null)
	{
        IsVisible = true;
		PopupsManager.Instance.UpdateCurrentScreen("PVP");

		selectedTab = -1;
		WeeklyCupContent.SetActive(false);
		LaddersController.WorldListController.ClearList();
		LaddersController.FriendListController.ClearList();
		
		Popup.Show(()=>
                   {
			
					Initialize();
					// Opening always lands on the ladders tab, so the weekly cup content hidden
					// above stays hidden until tab 0 is clicked.
					TabClick(1);

                    // The tutorial controller may be unassigned; every call to it is null-checked.
                    if(pvpTutorialController!=null) pvpTutorialController.CheckTutorialSteps();

					if(callback!=null)
						callback();
		},false);
	}
	
	public void Hide()
	{
		Hide(null);
	}

	public void Hide(Action callback)
	{
        IsVisible = false;
		LaddersController.WorldListController.ClearList();
		LaddersController.FriendListController.ClearList();
		PopupsManager.Instance.UpdateCurrentScreen("Map");
       
        if (pvpTutorialController != null) pvpTutorialController.OnPopupHide();
		// The wrapper lambda lets a null callback be passed safely, since it is checked before
		// being called.
		Popup.Hide(()=>{ if(callback!=null) callback(); },false);
	}
	
	public void CloseButtonClick()
	{
		HUDManager.Instance.HidePopup();
	}
	
	void Initialize()
	{
		LaddersController.OnShow();
	}

    public void TabClick(int index)
    {
        currentlySelectedTab = index;
		selectedTab = index;
		
		
		switch(index)
		{
			case 0: //WeeklyCup
                // The active tab moves to y 0 and z -0.1, and the other drops to y -0.5 at z 0, so
                // the two tabs always sit at different depths.
                Tab00.transform.localPosition = new Vector3(Tab00.transform.localPosition.x, 0f, -0.1f);
                Tab01.transform.localPosition = new Vector3(Tab01.transform.localPosition.x, -0.5f, 0f);
				WeeklyCupTabSprite.SetSprite("YouthAcademy_0004_Tab_Active");
				LaddersTabSprite.SetSprite("YouthAcademy_0006_Tab_back");
				WeeklyCupContent.SetActive(true);
                LaddersContent.SetActive(false);
                WeeklyCupController.Show();

                if (pvpTutorialController != null) pvpTutorialController.NotifyTutorialStep(PVPTutorialController.PvpTutorialSteps.ShowWeeklyCup);
                        
                
				break;
			
			case 1: //Laddders
                Tab00.transform.localPosition = new Vector3(Tab00.transform.localPosition.x, -0.5f, 0f);
                Tab01.transform.localPosition = new Vector3(Tab01.transform.localPosition.x, 0f, -0.1f);
				WeeklyCupContent.SetActive(false);
                LaddersContent.SetActive(true);
                WeeklyCupTabSprite.SetSprite("YouthAcademy_0006_Tab_back");
                LaddersTabSprite.SetSprite("YouthAcademy_0004_Tab_Active");
				// Any index other than 0 or 1 only updates the two stored tab fields.
				LaddersController.TabClick(1);
				
				
				
				break;
		}
	}

	public void ConnectBtnClicked()
	{
		// Does nothing when the player is already logged in.
		if(!FacebookUnityManager.Instance.IsLoggedIn)
		{
			PopupsManager.Instance.ShowConnectToFBPopup();
		}
	}
}
