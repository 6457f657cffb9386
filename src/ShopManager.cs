/*
 * Controls the shop popup and its tab strip. Start fills the default tab list and records each tab
 * button's original slot position. SetShopCards shows the requested tabs, packed into those slots
 * in enum order. ShowShopPopup opens the popup and, once Show completes, selects the requested
 * card, which may refresh its content. SelectTab blocks further tab changes until the chosen tab's
 * state-change callback runs. HideShopPopup clears the selection and restores the screen name and
 * weather for the current scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class ShopManager : MonoBehaviour {
	/// <summary>
	/// count is the number of real shop types and serves as the loop bound; the values cast to int
	/// index tabsButtons in SetShopCards.
	/// </summary>
	public enum ShopType
	{
		MoneyShop,
		PowerupsShop,
		EnergyShop,
		ScoutingPass,
		BundleShop,
		count
	}
	public PopupController ShopPopup;

	public ShopTabController[]	tabsButtons = new ShopTabController[5];

	/// <summary>
	/// Holds the local positions captured in Start; slot k is given to the k-th visible tab.
	/// </summary>
	private Vector3[] tabButtonPosition;

	/// <summary>
	/// Overwritten in Start with every ShopType, so values set in the inspector are discarded.
	/// </summary>
	public List<ShopType> defaultShopTabsList = new List<ShopType> ();

	public GameObject TutorialMask_BoostTab;
	public GameObject TutorialMask_CloseButton;

	/// <summary>
	/// False while a tab transition is pending; SelectTab ignores calls until the selected tab's
	/// callback sets it back.
	/// </summary>
	bool canChangetabs = true;

	/// <summary>
	/// -1 means no tab is selected, so any SelectTab call proceeds.
	/// </summary>
	int selectedTabID = -1;

	private static ShopManager _instance = null;
	public static ShopManager Instance {
		get {
			return _instance;
		}
	}

	void Awake() {
		if (ShopManager._instance != null) {
			return;
		}
		
		ShopManager._instance = this;
	}


	private bool _IsVisible;

	public bool IsVisible {
		get {
			return _IsVisible;
		}
		set {
			_IsVisible = value;
		}
	}



	void Start(){


		FillDefaultShopTabs ();
		SetDefaultTabsPositions();
	}



	void FillDefaultShopTabs (){
		defaultShopTabsList = new List<ShopType>();

		for (int i = 0; i < (int)ShopType.count; i++) {
			defaultShopTabsList.Add ((ShopType)i);
		}
	}


	void SetDefaultTabsPositions(){
		tabButtonPosition = new Vector3[tabsButtons.Length];

		for (int i = 0; i < tabsButtons.Length; i++) {
			tabButtonPosition[i] = tabsButtons[i].transform.localPosition;
		}

	}

	/// <summary>
	/// Adds MoneyShop to the caller's list itself, so the list passed in is modified. Example:
	/// {EnergyShop, BundleShop} becomes Money in slot 0, Energy in slot 1 and Bundle in slot 2.
	/// tabsButtons needs at least ShopType.count entries.
	/// </summary>
	public void SetShopCards(List<ShopType> cardList){

		int activeButtonCount = 0;

		if(!cardList.Contains(ShopType.MoneyShop)){
			cardList.Add(ShopType.MoneyShop);
		}

		for (int i = 0; i < (int)ShopType.count; i++) {
			if(cardList.Contains((ShopType)i)){
				tabsButtons[i].gameObject.SetActive(true);
				tabsButtons[i].gameObject.transform.localPosition = tabButtonPosition[activeButtonCount];
				activeButtonCount++;
			}
			else{
				tabsButtons[i].gameObject.SetActive(false);
			}
		}


	}



	/// <summary>
	/// Needs Start to have run first, because SetShopCards reads the positions it captures.
	/// </summary>
	public void ShowShopPopup(ShopType ActiveShop, Action callback = null, List<ShopType> shopTabs = null){
		PopupsManager.Instance.UpdateCurrentScreen ("Store");

		if (shopTabs == null) {
			shopTabs = defaultShopTabsList;
		}
		SetShopCards (shopTabs);

		ShowPopup (ActiveShop, callback);
	}

	void ShowPopup (ShopType ActiveShop, Action callback = null) {

		TutorialManager.Instance.NotifyTutorialStep (TutorialStepCondition.ShowShop, true);

		IsVisible = true;

		// The caller's callback and then the card selection run as the completion action passed to
		// Show, not immediately.
		ShopPopup.Show(()=>{
			if (callback != null)
				callback ();

			switch (ActiveShop) {
			case ShopType.BundleShop:
				BundlesShopCard();
				break;
			case ShopType.EnergyShop:
				EnergyShopCard();
				break;
			case ShopType.MoneyShop:
				MoneyShopCard();
				break;
			case ShopType.PowerupsShop:
				PowerUpsShopCard();
				break;
			case ShopType.ScoutingPass:
				ScoutingPassShopCard();
				break;
			default:
				break;
			}
			
			
		}, false);
		
		// Weather is turned off while the shop is open; HideShopPopup turns it back on only in
		// GameplayScene.
		if (WeatherManager.Instance != null) {
			WeatherManager.Instance.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// HideAllTabs resets the selection, so reopening on the same card selects it again; IsVisible
	/// is cleared only in Hide's completion action.
	/// </summary>
	public void HideShopPopup () {
		TutorialManager.Instance.NotifyTutorialStep (TutorialStepCondition.HideShopPopup, true);
		HideAllTabs ();

		ShopPopup.Hide(()=>{
			IsVisible = false;
			
		}, false);


		// The screen name follows the game mode; a regular match on map ID 3 is reported as
		// "Match3".
		if(Application.loadedLevelName == "GameplayScene")
		{
			HUDManager.Instance.ShowHUDTopContainer(false);
			if (SharedManager.Instance.IsCurrentGameTournament) {
				PopupsManager.Instance.UpdateCurrentScreen ("TournamentMatch");
			} else if (SharedManager.Instance.IsCurrentGamePVP) {
				PopupsManager.Instance.UpdateCurrentScreen ("PVPMatch");
			} else {
				PopupsManager.Instance.UpdateCurrentScreen ("Match" + SharedManager.Instance.CurrentMapData.ID.ToString ());
			}

			if (WeatherManager.Instance != null) {
				WeatherManager.Instance.gameObject.SetActive(true);
			}
		}
		else
		{
			PopupsManager.Instance.GetBackAndUpdateCurrentScreen();
		}
	}

	public void BackToMenu()
	{
		SceneChangeManager.LoadLevel("MapScene", false, false, null, null);
	}

	public	void	MoneyShopCard ()
	{
		SelectTab(2);
		ShopMoneyManager.Instance.InitPackages();
	}

	// Card
	public	void	EnergyShopCard ()
	{
		SelectTab(0);

		ShopEnergyManager.Instance.RefreshEnergyItems();
	}

	// Card
	public	void	ScoutingPassShopCard () {
		SelectTab(1);
	}

	// Card
	public	void	PowerUpsShopCard () {
		SelectTab(4);
		TutorialManager.Instance.NotifyTutorialStep (TutorialStepCondition.ShowShopBoostTab, true);
	}

	// Card
	public	void	BundlesShopCard () {
		SelectTab(3);
	}

	/// <summary>
	/// Ignored while a transition is pending or when the tab is already selected. Otherwise every
	/// other tab is switched off, and only the chosen tab's callback unlocks tabs and stores the
	/// selection. If tabID matches no button, no callback is set and tabs stay locked.
	/// </summary>
	private void	SelectTab(int tabID) {
		if(GameGlobals.IsDebugBuild)
		{
			Debug.Log(" Select tab " + tabID);
		}
		if(!canChangetabs || selectedTabID == tabID){
			return;
		}

		canChangetabs = false;
		for(int i =0 ; i < tabsButtons.Length; i++){
			if(tabID == i){
				tabsButtons[i].ChangeTabState(true, () =>{
					canChangetabs = true;
					selectedTabID = tabID;
				});
			}
			else{
				tabsButtons[i].ChangeTabState(false, null);
			}
		}
	}

	/// <summary>
	/// Only resets selectedTabID; canChangetabs is left as it is.
	/// </summary>
	private void	HideAllTabs() {
		for(int i =0 ; i < tabsButtons.Length; i++){
			tabsButtons[i].ChangeTabState(false, null);
		}
		selectedTabID = -1;


	}


}
