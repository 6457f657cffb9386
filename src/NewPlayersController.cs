/*
 * Runs the popup for getting new players through two tabs: a scouting tab that sells and spends
 * bronze, silver and gold passes, and a youth academy tab that unlocks by in-app purchase and then
 * hands out one player per countdown. Show calls Initialize, which reads store price data and
 * shared state from ParametersManager and selects a tab through TabClick. While visible, Update
 * recomputes the countdown every frame, redraws its label and re-initializes when the reward
 * becomes claimable. Both reward paths end in AddNewPlayerCommon, which adds the player to the
 * inventory or first offers to expand the squad when it is full.
 */
using System;
using UnityEngine;

public class NewPlayersController : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	private static NewPlayersController _instance;
	public static NewPlayersController Instance { get { return _instance; } }
	
	public PopupController Popup;

	public GameObject ButtonClaim;
	public GameObject ButtonNextPlayerIn;
	public GameObject BuyAcademy;
	public tk2dTextMesh LabelNextPlayerIn;
	public PlayerCardsController PlayerCards;

	public GameObject Tab00;
	public GameObject Tab01;

	public tk2dSprite ScoutingTabSprite;
	public tk2dBaseSprite NewPlayerTabSprite;

	/// <summary>
	/// Static, so the last chosen tab survives between instances; Initialize reselects it.
	/// </summary>
	public static int currentlySelectedTab = 1;
	/// <summary>
	/// When not empty, using a scouting pass creates the player with this id instead of a random
	/// one.
	/// </summary>
	public static string ForcePlayerToAdd = string.Empty;

	public GameObject ScoutingContent;
	public GameObject YAContent;
	
	/// <summary>
	/// Stays -1 until Show or TabClick runs, so Update's tab-1 checks fail before then.
	/// </summary>
	private int selectedTab = -1;

	public int CurrentDay = 0;
	public int LastDayClaimed = 0;

	/// <summary>
	/// Last countdown value drawn; -1 from TabClick differs from any real value, which forces a
	/// redraw on the next frame.
	/// </summary>
	private float prevRewardIn = 0f;

	/// <summary>
	/// Makes the half-time re-initialize in Update run once per countdown; Show and a successful
	/// claim reset it.
	/// </summary>
	private bool isReinitializedForComingSoon = false;

	private void Awake()
	{		
		// A second instance returns here without replacing the first.
		if(_instance != null)
		{
			return;
		}
		
		_instance = this;
	}

	private bool _IsVisible = false;
	public bool IsVisible { get { return _IsVisible; } set { _IsVisible = value; } }

	public float NextRewardIn = 0f;

	public tk2dTextMesh UnlockAcademyPricetextMesh;
	/// <summary>
	/// Fallback price text and amount, used when the store list has no academy product.
	/// </summary>
	private string unlockAcademyPriceString = "$2.99";
	private float unlockAcademyPrice = 2.99f;
	private string isoCurrency = "USD";
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IsVisible)
		{
			// Seconds left until the next academy reward; negative once the reward is due.
			setNextRewardIn();

			// While the value stays positive it changes every frame, so the label redraws each
			// frame.
			if(prevRewardIn != NextRewardIn)
			{
				if(NextRewardIn > 0)
				{
					// Once less than half the spawn interval remains on the academy tab, the whole
					// popup is rebuilt a single time.
					if(NextRewardIn < (ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds * 0.5f) && !isReinitializedForComingSoon && selectedTab == 1)
					{
						isReinitializedForComingSoon = true;
						Initialize();
					}

					prevRewardIn = NextRewardIn;

					if(ButtonNextPlayerIn.activeInHierarchy)
					{
						// Above one hour the label shows hours and minutes, e.g. 5000 s gives 01
						// and 23 (5000 % 3600 = 1400, / 60 = 23).
						if(NextRewardIn > 3600)
						{
							int hours = (int)(NextRewardIn/3600);
							int minutes = (int)((NextRewardIn%3600)/60);
							LabelNextPlayerIn.text = string.Format(Localization.instance.Get("ID_PLAYERS_NEXT_PLAYER_IN"), hours.ToString("D2"), minutes.ToString("D2"));
						}
						else
						{
							// Otherwise minutes and seconds, e.g. 125 s gives 02 and 05.
							int minutes = (int)(NextRewardIn/60);
							int seconds = (int)(NextRewardIn%60);
							LabelNextPlayerIn.text = string.Format(Localization.instance.Get("ID_PLAYERS_NEXT_PLAYER_IN"), minutes.ToString("D2"), seconds.ToString("D2"));					
						}
					}
				}
				else
				{
					// prevRewardIn is not updated here, so this runs every frame; the active claim
					// button, which Initialize turns on through TabClick, stops repeated rebuilds.
					if(!ButtonClaim.activeInHierarchy && selectedTab == 1 && ParametersManager.Instance.YouthAcademyActivated)
					{
						Initialize();
					}
				}
			}
		}
	}

	public void Show(Action callback = null, int startingTab = 0)
	{
		// Initialize selects the stored tab; the TabClick below then switches to startingTab.
		Initialize();

		isReinitializedForComingSoon = false;
		IsVisible = true;

		selectedTab = startingTab;
		TabClick(startingTab);

		MainScreen.SetActive(true);

		Popup.Show(() =>
		           		{
			if(callback != null)
			{
				callback();
			}
		});
	}
	
	/// <summary>
	/// The popup closes first; the collection data is unloaded and IsVisible cleared only when the
	/// hide finishes, so Update keeps running until then.
	/// </summary>
	public void Hide()
	{
		newPlayersAnimationController.AnimationObjectHide();
		Popup.Hide(() => 
		           {
			newPlayersAnimationController.newPlayersPlayerController.UnloadAllCollectionData();
			IsVisible = false;
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.HideScoutingPass, true);		
		});
		// The screen name changes to "Map" at once, without waiting for the hide callback.
		PopupsManager.Instance.UpdateCurrentScreen("Map");
	}

	/// <summary>
	/// Rebuilds the popup from shared state: academy day counters, store price, current tab and
	/// pass items.
	/// </summary>
	public void Initialize()
	{
		CurrentDay = ParametersManager.Instance.CurrentYouthAcademyDay;
		LastDayClaimed = ParametersManager.Instance.LastDayClaimedYouthAcademy;
	
		// The list is scanned in full, so if the academy product occurs more than once the last
		// match sets the price.
		for (int i = 0; i < PurchaseManager.Instance.AllProducts.Count; i++) 
		{
			GoogleSkuInfo skuDetail = PurchaseManager.Instance.AllProducts[i];
			if(skuDetail.productId == "com.lanritix.puzzlesoccer.youth_academy")
			{
				string currencyCodeToProcess = skuDetail.priceCurrencyCode;
				string priceToProcess = skuDetail.price;

				switch(currencyCodeToProcess)
				{
				case "$":
				case "£":
					// leave them as they are
					break;
				case "€":
					currencyCodeToProcess = "§";
					break;
				case "₹":
					currencyCodeToProcess = "Rs. ";
					break;
				default:
					currencyCodeToProcess = string.Empty;
					break;
				}
				
				unlockAcademyPriceString = priceToProcess;
				// Store prices come in micros, e.g. 2990000 becomes 2.99.
				unlockAcademyPrice = skuDetail.priceAmountMicros / 1000000f;
				isoCurrency = skuDetail.priceCurrencyCode;
			}
		}
		
		// The store's own formatted price string is shown as is.
		UnlockAcademyPricetextMesh.text = unlockAcademyPriceString;

		TabClick(currentlySelectedTab);
		
		SetScoutingPassItems();

		TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowScoutingPassPopup, true);
	}

	public void BackFromNewPlayerAnimation()
	{
		Initialize();
		MainScreen.SetActive(true);
		newPlayersAnimationController.AnimationObjectHide();
	}

	public NewPlayersScoutingPassItemController[] scoutingPassItems;

	/// <summary>
	/// Requires at least three items and three prices: bronze costs soft currency, silver and gold
	/// cost hard currency.
	/// </summary>
	private void SetScoutingPassItems()
	{
		scoutingPassItems[0].SetItem(Localization.instance.Get("ID_PLAYERS_PASS_BRONZE"), string.Empty, ParametersManager.Instance.ScoutingPassPrices[0], CurrencyType.soft, ScoutingPassType.bronze);
		scoutingPassItems[1].SetItem(Localization.instance.Get("ID_PLAYERS_PASS_SILVER"), string.Empty, ParametersManager.Instance.ScoutingPassPrices[1], CurrencyType.hard, ScoutingPassType.silver);
		scoutingPassItems[2].SetItem(Localization.instance.Get("ID_PLAYERS_PASS_GOLD"), string.Empty, ParametersManager.Instance.ScoutingPassPrices[2], CurrencyType.hard, ScoutingPassType.gold);
	}

	public void CloseButtonClick()
	{
		// Removes the handler from the posted-message event before the popup closes.
		FacebookUnityManager.Instance.OnMessagePostedEvent -= newPlayersAnimationController.DisableShareButton;
		HUDManager.Instance.HidePopup();
	}
	
	/// <summary>
	/// Moves the active tab forward by swapping the y and z local positions of the two tab objects,
	/// then toggles the content for that tab.
	/// </summary>
	public void TabClick(int index)
	{
		currentlySelectedTab = index;
		selectedTab = index;
		// Sets the academy tab to its active or locked sprite; case 0 below swaps it to the back
		// sprite only when the academy is unlocked.
		setupNewPlayersTab();
		
		switch(index)
		{
		case 0:
		{
			Tab00.transform.localPosition = new Vector3(Tab00.transform.localPosition.x, 0.0f, -0.5f);
			Tab01.transform.localPosition = new Vector3(Tab01.transform.localPosition.x, -0.5f, 0.0f);
			
			ScoutingTabSprite.SetSprite("YouthAcademy_0004_Tab_Active");
			if(ParametersManager.Instance.YouthAcademyActivated)
			{
				NewPlayerTabSprite.SetSprite("YouthAcademy_0006_Tab_back");
			}
			
			ScoutingContent.SetActive(true);
			YAContent.SetActive(false);
			
			PopupsManager.Instance.UpdateCurrentScreen("Scouting");
			break;
		}
		
		case 1:
		{
			// The player cards are set up again each time the academy tab opens.
			PlayerCards.Initialize(this);
			
			Tab00.transform.localPosition = new Vector3(Tab00.transform.localPosition.x, -0.5f, 0.0f);
			Tab01.transform.localPosition = new Vector3(Tab01.transform.localPosition.x, 0.0f, -0.5f);
			
			ScoutingContent.SetActive(false);
			YAContent.SetActive(true);
			
			ScoutingTabSprite.SetSprite("YouthAcademy_0006_Tab_back");
			if(ParametersManager.Instance.YouthAcademyActivated)
			{
				BuyAcademy.SetActive(false);

				// Reads the countdown right away so the correct button shows before Update runs.
				setNextRewardIn();
				
				if(NextRewardIn <= 0)
				{
					ButtonClaim.SetActive(true);
					ButtonNextPlayerIn.SetActive(false);
				}
				else
				{
					// Forces Update to redraw the countdown label on the next frame.
					prevRewardIn = -1;
					ButtonClaim.SetActive(false);
					ButtonNextPlayerIn.SetActive(true);
				}
			}
			else
			{
				// Not unlocked yet: only the purchase offer is shown.
				BuyAcademy.SetActive(true);
				ButtonClaim.SetActive(false);
				ButtonNextPlayerIn.SetActive(false);
			}
			
			PopupsManager.Instance.UpdateCurrentScreen("YouthAcademy");
			break;
		}
		}
	}
	
	private void setupNewPlayersTab()
	{
		if(ParametersManager.Instance.YouthAcademyActivated)
		{
			NewPlayerTabSprite.SetSprite("YouthAcademy_0004_Tab_Active");
		}
		else
		{
			NewPlayerTabSprite.SetSprite("YouthAcademy_0005_Tab_locked");
		}
	}
	
	public void ButtonYASignDealClick()
	{
		// The first callback handles the purchase result; the second receives the receipt json and
		// signature, which are only forwarded for reporting.
		PurchaseManager.Instance.BuyDirectly("com.lanritix.puzzlesoccer.youth_academy", (bool result, string transactionID) => {
			if(result)
			{
				PopupsManager.Instance.ShowPurchaseStatusPopup(true, Localization.instance.Get("ID_TALENT_ACADEMY"));
				ParametersManager.Instance.YouthAcademyActivated = true;
				// The next reward date is now, so the first academy player can be claimed at once.
				ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now;
				ParametersManager.Instance.SquadCapacity += ParametersManager.Instance.FreeSlotsWithYouthAcademy;
				Initialize();

				// The first-purchase flag is computed from TotalIAPs before IncreaseTotalIAPs
				// raises it, so these reports must come first.
				VaultManager.Instance.IAP("com.lanritix.puzzlesoccer.youth_academy", transactionID, unlockAcademyPrice, isoCurrency, ParametersManager.Instance.TotalIAPs == 0);
				FlurryUnityManager.Instance.IAP(XpLevelManager.Instance.Level, ParametersManager.Instance.CurrentlyUnlockedMapIndex, ParametersManager.Instance.HardCurrency, EnergyManager.Instance.Energy, "com.lanritix.puzzlesoccer.youth_academy", ParametersManager.Instance.TotalIAPs == 0);
				AdxManager.Instance.SendEvent("iap_youth_academy", unlockAcademyPrice.ToString(), isoCurrency);
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("iap_youth_academy", unlockAcademyPrice.ToString(), isoCurrency);
				
				ParametersManager.Instance.IncreaseTotalIAPs();
				ParametersManager.Instance.LastIAPDate = DateTime.Now;
			}
			else
			{
				PopupsManager.Instance.ShowPurchaseStatusPopup(false);
			}
		},
		(bool result, string json, string signature, string transactionId) => {
			if(result)
			{
				SwrveManager.Instance.ReportIap("com.lanritix.puzzlesoccer.youth_academy", unlockAcademyPrice, isoCurrency, json, signature);
				AppsFlyerUnityManager.Instance.SendIap("com.lanritix.puzzlesoccer.youth_academy", json, signature);
			}
		});
	}

	public void ButtonYAClaimClick()
	{
		YouthAcademyClaim(null);
	}
	
	/// <summary>
	/// The callback is kept in a field and called once: after the reward popup when a reward is
	/// due, otherwise right away.
	/// </summary>
	public void YouthAcademyClaim(Action callback)
	{
		YouthAcademyClaimCallback = callback;

		setNextRewardIn();
		
		if(NextRewardIn <= 0)
		{
			// The day is captured before the counter moves; it picks the star chances, potential,
			// save key and reward name for this claim.
			int wasPlayerCardDay = ParametersManager.Instance.CurrentYouthAcademyDay;
			ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now + TimeSpan.FromSeconds(ParametersManager.Instance.YA_TimeToSpawnNewPlayer_Seconds);
			ParametersManager.Instance.LastDayClaimedYouthAcademy = ParametersManager.Instance.CurrentYouthAcademyDay;
			// The days form a five-step cycle, e.g. day 4 moves to 0, and at the wrap
			// LastDayClaimedYouthAcademy becomes -1.
			int nextCurrentYouthAcademyDay = ParametersManager.Instance.CurrentYouthAcademyDay + 1;// 5 days
			nextCurrentYouthAcademyDay = nextCurrentYouthAcademyDay % 5;
			if(nextCurrentYouthAcademyDay == 0)
			{
				ParametersManager.Instance.LastDayClaimedYouthAcademy = -1;
			}
			ParametersManager.Instance.CurrentYouthAcademyDay = nextCurrentYouthAcademyDay; // =  5 days
			
			// we generate the player
			int stars = Utils.RandomIndexBasingOnFloatArray(SettingsData.YAProbabilities[wasPlayerCardDay]);
			int evolution = SettingsData.YAPotentials[wasPlayerCardDay];
			PlayerEntity entityRewarded = GameGlobals.CreateRandomEntityBasingOnStarsAndEvolution(stars, evolution);
			
			// Adding to the inventory waits until the reward popup closes; the stored callback
			// runs once that has happened.
			ShowNewPlayerPopup(entityRewarded, 0, 0.0f, false, true, () => {
				if(YouthAcademyClaimCallback != null)
				{
					YouthAcademyClaimCallback();
					YouthAcademyClaimCallback = null;
				}
			});

			// Saves the rewarded player under a key for the cycle day it was claimed on.
			SaveLoadManager.Instance.SetString("YouthAcademyPlayerJsonDay" + wasPlayerCardDay, PlayerEntity.CreateJSONFromEntity(entityRewarded));

			isReinitializedForComingSoon = false;
			
			setNextRewardIn();
			// Rebuilds the tab, which now shows the countdown to the next date set above.
			Initialize();

			VaultManager.Instance.ClaimReward("Y" + wasPlayerCardDay);

			// Scheduled notifications are rebuilt only when the manager exists and is initialized,
			// since the reward date changed.
			if(LocalNotificationsManager.Instance != null && LocalNotificationsManager.Instance.Initialized)
			{
				LocalNotificationsManager.Instance.RebuildAllAwaitingLocalNotifications();
			}
		}
		else
		{
			if(YouthAcademyClaimCallback != null)
			{
				YouthAcademyClaimCallback();
				YouthAcademyClaimCallback = null;
			}
		}
	}

	private void setNextRewardIn()
	{
		NextRewardIn = (float)(ParametersManager.Instance.YouthAcademyNextRewardDate - DateTime.Now).TotalSeconds;
	}

	public GameObject MainScreen;
	public NewPlayersAnimationController newPlayersAnimationController;

	public GameObject TutorialMask_CloseButton;
	public GameObject CloseButton;
	public GameObject TutorialTouchBlocker;

	private Action YouthAcademyClaimCallback;

	/// <summary>
	/// Holds the soft-currency item being bought, so the callback from the not-enough-coins popup
	/// can credit the same pass later.
	/// </summary>
	private NewPlayersScoutingPassItemController ScoutingPassBoughtForSoftCurrencyItem = null;
	void ScoutingPassBoughtForSoftCurrencySuccess()
	{
		// Nothing to credit when no soft-currency purchase has started.
		if(ScoutingPassBoughtForSoftCurrencyItem == null)
		{
			return;
		}
		
		AddScoutingCurrency(ScoutingPassBoughtForSoftCurrencyItem.scoutingPassType, 1);
	}

	public void ScoutingPassBuy(NewPlayersScoutingPassItemController item)
	{
		if(item.priceInCurrency == CurrencyType.soft)
		{
			ScoutingPassBoughtForSoftCurrencyItem = item;
			
			// Soft path: with enough coins, the price is taken and one pass credited; otherwise
			// the coins popup gets the success method as its callback.
			if(item.Price <= ParametersManager.Instance.SoftCurrency)
			{
				ParametersManager.Instance.DecreaseSoftCurrency(ScoutingPassBoughtForSoftCurrencyItem.Price);
				
				ScoutingPassBoughtForSoftCurrencySuccess();
				
				// The first-item flag compares TotalItemsSC to zero before IncreaseTotalItemsSC
				// runs.
				VaultManager.Instance.ItemBought(ScoutingPassBoughtForSoftCurrencyItem.GetAnalyticsName(), "N/a", 0, ScoutingPassBoughtForSoftCurrencyItem.Price, ParametersManager.Instance.TotalItemsSC == 0, false);
				FlurryUnityManager.Instance.ItemBought(ScoutingPassBoughtForSoftCurrencyItem.GetAnalyticsName());
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + ScoutingPassBoughtForSoftCurrencyItem.GetAdXAnalyticsName(), ScoutingPassBoughtForSoftCurrencyItem.Price.ToString(), CurrencyType.soft.GetAppsFlyerName());
				SwrveManager.Instance.ReportPurchase(ScoutingPassBoughtForSoftCurrencyItem.GetAnalyticsName(),
				                                     ScoutingPassBoughtForSoftCurrencyItem.Price,
				                                     CurrencyType.soft.GetAnalyticsName(),
				                                     1);
				
				ParametersManager.Instance.IncreaseTotalItemsSC();
			}
			else
			{
				PopupsManager.Instance.ShowNoEnoughCoinsPopup(item.Price, ScoutingPassBoughtForSoftCurrencyItem.GetAnalyticsName(),
				                                              ScoutingPassBoughtForSoftCurrencySuccess);
			}
		}
		else if(item.priceInCurrency == CurrencyType.hard)
		{			
			// Hard path: the shortage popup receives the missing amount, e.g. price 50 with 30
			// held shows 20.
			if(item.Price <= ParametersManager.Instance.HardCurrency)
			{
				ParametersManager.Instance.DecreaseHardCurrency(item.Price);
				
				AddScoutingCurrency(item.scoutingPassType, 1);
				
				VaultManager.Instance.ItemBought(item.GetAnalyticsName(), "N/a", item.Price, 0, false, ParametersManager.Instance.TotalItemsHC == 0);
				FlurryUnityManager.Instance.ItemBought(item.GetAnalyticsName());
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + item.GetAdXAnalyticsName(), item.Price.ToString(), CurrencyType.hard.GetAppsFlyerName());
				SwrveManager.Instance.ReportPurchase(item.GetAnalyticsName(),
				                                     item.Price,
				                                     CurrencyType.hard.GetAnalyticsName(),
				                                     1);
				
				ParametersManager.Instance.IncreaseTotalItemsHC();
			}
			else
			{
				PopupsManager.Instance.ShowNoEnoughMoneyPopup(item.Price - ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
				ParametersManager.Instance.LastNotEnoughHCItem = item.Name;
			}
		}
	}

	/// <summary>
	/// Adds to the counter for the pass type and then refreshes all pass items; a type other than
	/// the three cases changes no counter.
	/// </summary>
	private void AddScoutingCurrency(ScoutingPassType type, int amount)
	{
		switch(type)
		{
		case ScoutingPassType.bronze:
			ParametersManager.Instance.AddScoutingBronzeCurrency(amount);
			break;
		case ScoutingPassType.silver:
			ParametersManager.Instance.AddScoutingSilverCurrency(amount);
			break;
		case ScoutingPassType.gold:
			ParametersManager.Instance.AddScoutingGoldCurrency(amount);
			break;
		}

		UpdateScoutingPassItems();
	}
	
	private void UpdateScoutingPassItems()
	{
		for(int i = 0; i < scoutingPassItems.Length; i++)
		{
			scoutingPassItems[i].UpdateItem();
		}
	}
	
	public void ScoutingPassUse(ScoutingPassType scoutingPassType)
	{
		// Random path: the pass is spent and the animation started inside the continue callback,
		// so both wait until the player is really added, possibly after the expand-club popup.
		if(string.IsNullOrEmpty(ForcePlayerToAdd))
		{
			addNewPlayer((int)scoutingPassType, (player)=>{}, 0.0f, false, false, false, (player)=>
			             {
				ShowNewPlayerAnimation(scoutingPassType, player);
				ContinueWithScoutingPassUse(scoutingPassType);
			}, null);
		}
		else
		{
			// Forced path: the animation starts from the creation callback and the pass is spent
			// right after the add call returns, even if the squad-full popup is still open.
			forceAddNewPlayer(ForcePlayerToAdd, (player) => {
				ShowNewPlayerAnimation(scoutingPassType, player);
			});
			
			ContinueWithScoutingPassUse(scoutingPassType);
		}
	}
	
	private void ContinueWithScoutingPassUse(ScoutingPassType scoutingPassType)
	{
		// Exactly one pass of the used type is spent.
		if(scoutingPassType == ScoutingPassType.bronze)
		{
			ParametersManager.Instance.DecreaseScoutingBronzeCurrency(1);
		}
		
		if(scoutingPassType == ScoutingPassType.silver)
		{
			ParametersManager.Instance.DecreaseScoutingSilverCurrency(1);
		}
		
		if(scoutingPassType == ScoutingPassType.gold)
		{
			ParametersManager.Instance.DecreaseScoutingGoldCurrency(1);
		}
		
		UpdateScoutingPassItems();

		if(scoutingPassType == ScoutingPassType.silver)
		{
			TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.UseScoutingSilverPass, true);
		}
	}

	/// <summary>
	/// The callback gets the entity before it is added to the inventory.
	/// </summary>
	private PlayerEntity forceAddNewPlayer(string id, Action<PlayerEntity> playerEntity, float delayToShowMessage = 0.0f)
	{
		PlayerEntity entity1 = GameGlobals.CreateEntityBasingOnID(id, true);
		playerEntity(entity1);
		
		return AddNewPlayerCommon(entity1, delayToShowMessage);
	}


	/// <summary>
	/// Hides the main screen while the reveal animation plays and reports the player's stars for
	/// achievements.
	/// </summary>
	private void ShowNewPlayerAnimation(ScoutingPassType scoutingPassType, PlayerEntity player)
	{
		MainScreen.SetActive(false);
		newPlayersAnimationController.StartAnimations(scoutingPassType, player);
		
		AchievementsManager.Instance.HandleAchievementsOnScoutingPassUsed(player.CurrentStars);
	}
	
	/// <summary>
	/// The index is cast to a pass rarity to create a random player; the callback sees it before it
	/// is added.
	/// </summary>
	private PlayerEntity addNewPlayer(int idx, Action<PlayerEntity> playerEntity, float delayToShowMessage = 0.0f, bool showPopup = false, bool alternateEvolutionCalculation = false, bool finalChance = false, Action<PlayerEntity> continueCallback = null, Action breakCallback = null)
	{
		PlayerEntity entity1 = GameGlobals.CreateRandomedEntity((ScoutingPassRarity)idx, true);
		playerEntity(entity1);
		
		return AddNewPlayerCommon(entity1, delayToShowMessage, showPopup, alternateEvolutionCalculation, finalChance, continueCallback, breakCallback);
	}

	/// <summary>
	/// Shows the reward first; the player is added when the popup's callback fires, with
	/// finalChance set.
	/// </summary>
	public void ShowNewPlayerPopup(PlayerEntity _entity, int source, float delayToShowMessage = 0.0f, bool showPopupAfter = false, bool alternateEvolutionCalculation = false, Action afterFinishTutorialCallback = null)
	{
		PopupsManager.Instance.ShowPlayerRewardPopup(_entity, source, alternateEvolutionCalculation, () => {
			AddNewPlayerCommon(_entity, delayToShowMessage, showPopupAfter, alternateEvolutionCalculation, true, null, null, afterFinishTutorialCallback);
		});
	}

	/// <summary>
	/// Returns the same entity it was given, whether or not it has been added yet.
	/// </summary>
	public PlayerEntity AddNewPlayerCommon(PlayerEntity _entity, float delayToShowMessage = 0.0f, bool showPopup = false, bool alternateEvolutionCalculation = false, bool finalChance = false, Action<PlayerEntity> continueCallback = null, Action breakCallback = null, Action tutorialCallback = null)
	{
		// Full squad: the expand popup is shown; its confirm callback retries once with
		// finalChance false and no callbacks, then calls continueCallback itself, and
		// tutorialCallback goes to the popup as its other callback.
		if(FormationManager.Instance.GlobalInventory.Count >= ParametersManager.Instance.SquadCapacity)
		{
			PopupsManager.Instance.ShowExpandYourClubPopup(false, finalChance, () => { AddNewPlayerCommon(_entity, delayToShowMessage, showPopup, alternateEvolutionCalculation, false); if(continueCallback != null){continueCallback(_entity);}}, tutorialCallback);
		}
		else
		{
			// Room left: the player is added, then continue and tutorial callbacks run in that
			// order.
			GameGlobals.AddNewPlayerToInventory(_entity);
			
			if(continueCallback != null)
			{
				continueCallback(_entity);
			}
			
			if(tutorialCallback != null)
			{
				tutorialCallback();
			}

			if(showPopup)
			{
				// A delay of zero or less shows the reward popup at once; otherwise it waits that
				// many seconds.
				if(delayToShowMessage <= 0.0f)
				{
					PopupsManager.Instance.ShowPlayerRewardPopup(_entity, 0, alternateEvolutionCalculation);
				}
				else
				{
					Utils.WaitForSecondsUtils(this, delayToShowMessage, () => { PopupsManager.Instance.ShowPlayerRewardPopup(_entity, 0, alternateEvolutionCalculation); });
				}
			}
		}
		
		return _entity;
	}
}
