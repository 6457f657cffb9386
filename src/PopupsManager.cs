/*
 * Opens, fills and closes the game's modal popups from one MonoBehaviour singleton whose popup
 * controllers, text meshes and sprites are public fields. Each Show method writes its labels,
 * stores the caller's callbacks and flags in fields, and then opens its popup. Matching button
 * handlers read those fields later, hide the popup and invoke the stored callbacks, many of them
 * from inside the delegate handed to Hide. Each popup has a single callback slot, so calling Show
 * again before the button is pressed replaces the earlier callback. Purchase paths check and
 * deduct currency through ParametersManager and report each purchase to several analytics
 * managers. The class also keeps a one-step screen history that it reports on every screen change.
 */
using System;
using UnityEngine;

/// <summary>
/// Popup references are never assigned in this class, so they must be set on the component. Only
/// the Swrve, achievements, quit and buy-YA paths check their popup for null before use.
/// </summary>
public class PopupsManager : MonoBehaviour {

    /// <summary>
    /// Filled by the first Awake; reading Instance before any Awake has run returns null.
    /// </summary>
    private static PopupsManager _instance = null;

    public static PopupsManager Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// The first instance to wake keeps the slot. Any later instance returns early and stays alive,
    /// but Instance never points to it.
    /// </summary>
    void Awake() {
        if (_instance != null) {
            return;
        }

        _instance = this;
    }

    /// <summary>
    /// One level of history: UpdateCurrentScreen moves the current name into PreviousScreen, and
    /// GetBackAndUpdateCurrentScreen swaps the two.
    /// </summary>
    public string CurrentScreen = "SplashScreen";
    public string PreviousScreen = "none";

    #region Confirm Purchase Popup
    public PopupController ConfirmPurchase;
    public tk2dTextMesh ConfirmPurchaseLabel;
    public tk2dTextMesh ConfirmPurchasePriceLabel;
    public tk2dTextMesh ConfirmPurchaseBuyLabel;
    public tk2dBaseSprite ConfirmPurchaseCurrencyIcon;
    /// <summary>
    /// Written by ShowConfirmationPopup and read by ConfirmPurchaseButton (true) or
    /// DenyPurchaseButton (false); a later ShowConfirmationPopup overwrites it.
    /// </summary>
    Action<bool> _ConfirmCallback;
    #endregion
    #region Purchased Ok Popup
    /// <summary>
    /// Shared by ShowPurchaseStatusPopup and ShowInformationPopup, which both drive
    /// PurchaseStatusPopup; whichever ran last decides what PurchasedOkButton does.
    /// </summary>
    Action _PurchasedOkButtoncallback;
    #endregion
    #region No Enough Money Popup
    public PopupController NoEnoughMoneyPopup;
    public tk2dUIItem NoEnoughMoneyBtn;
    public tk2dTextMesh NoEnoughMoneyDescription;
    #endregion
    #region No Enough Coins Popup
    public PopupController NoEnoughCoinsPopup;
    public tk2dTextMesh NoEnoughCoins_LabelDiamonds;
    public tk2dTextMesh NoEnoughCoinsLabel;
    #endregion
    #region No Enough PVP Energy Popup
    public PopupController NoEnoughPVPEnergyPopup;
    public tk2dUIItem NoEnoughPVPEnergyBtn;
    #endregion
    #region Requirement Not Met Popup
    public PopupController MatchRequirementsPopup;
    public RequirementsNotMetPopupController MatchRequirementsPopupController;
    #endregion
    #region No Enough Energy Popup
    public PopupController NoEnoughEnergyPopup;
    public tk2dTextMesh NoEnoughEnergyMessageLabel;
    public tk2dTextMesh NoEnoughEnergyButtonPriceLabel;
    public tk2dTextMesh NoEnoughEnergyTimerLabel;
    /// <summary>
    /// Kept so the timer callback can recompute the shortfall on every tick, not just when the
    /// popup opens.
    /// </summary>
    int _requiredEnergy;
    #endregion
    #region Quit Popup
    public PopupController QuitGamePopup;
    #endregion

    #region Buy YA
    public PopupController BuyYAPopup;

    /// <summary>
    /// Set true in ShowBuyYAPopupPopup and cleared in the hide delegate of BuyYAPopupClose; the
    /// public setter lets other code change it too.
    /// </summary>
    bool _IsBuyYAPopupActive = false;
    public bool IsBuyYAPopupActive {
        get { return _IsBuyYAPopupActive; }
        set { _IsBuyYAPopupActive = value; }
    }
    #endregion

    #region Purchase Status Popup
    public PopupController PurchaseStatusPopup;
    public tk2dTextMesh PurchasedMessageTitle;
    public tk2dTextMesh PurchasedMessageLabel;
    #endregion
    #region Receive Energy Popup
    public PopupController ReceiveEnergyPopup;
    public tk2dTextMesh ReceiveEnergyMessageLabel;
    Action OnReceiveEnergyCloseCallback;
    #endregion
    #region Connect to FB Popup
    public PopupController ConnectToFBPopup;
    public GameObject ConnectToFBFirstLoginObject;
    public GameObject ConnectToFBNormalLoginObject;
    public tk2dTextMesh ConnectToFBRewardAmountLabel;
    #endregion
    #region New Player Added
    public PopupController NewPlayerAddedPopup;
    public tk2dTextMesh NewPlayerAddedMessageLabel;
    string playerNameToShare;
    string teamNameToShare;
    int starsAmountToShare;
    public GameObject NewPlayerPopupShareButon;
    #endregion
    #region Requirements Not Met Popup
    public PopupController RequirementsPopup;
    public tk2dTextMesh RequirementsMainLabel;
    public tk2dTextMesh RequirementsButtonLabel;
    public tk2dTextMesh[] RequirementsLabels = new tk2dTextMesh[2];
    public tk2dBaseSprite[] RequirementsIcons = new tk2dBaseSprite[2];
    #endregion
    #region Level Up Popup
    public LevelUpPopupController levelUpPopupController;

    bool _IsLevelUpPopupActive = false;
    public bool IsLevelUpPopupActive {
        get { return _IsLevelUpPopupActive; }
        set { _IsLevelUpPopupActive = value; }
    }
    #endregion
    #region Passive Skill Details Popup
    public PopupController PassiveSkillPopup;

    public tk2dBaseSprite PowerSkillPopupIcon;
    public tk2dTextMesh PowerSkillPopupRequirements;
    public tk2dTextMesh PowerSkillPopupDetails;
    public tk2dTextMesh PowerSkillPopupTitle;
    #endregion
    #region Building Locked Notification
    public PopupController BuildingLockedPopup;
    public tk2dTextMesh BuildingLockedDescriptionLabel;
    public tk2dBaseSprite BuildingIcon;
    #endregion
    #region Daily Reward Popup
    public DailyRewardPopupController DailyRewardPopup;

    bool _IsDailyRewardPopupactive = false;
    public bool IsDailyRewardPopupActive {
        get { return _IsDailyRewardPopupactive; }
        set { _IsDailyRewardPopupactive = value; }
    }
    #endregion
    #region Player Reward Popup
    public PopupController PlayerRewardPopup;
    public PlayerDetailsUIController PlayerRewardDetailUIController;
    public tk2dTextMesh PlayerRewardTitle;
    public tk2dTextMesh PlayerRewardSource;

    bool _IsPlayerRewardPopupactive = false;
    public bool IsPlayerRewardPopupActive {
        get { return _IsPlayerRewardPopupactive; }
        set { _IsPlayerRewardPopupactive = value; }
    }
    #endregion
    #region Expand Your Club Popup
    public PopupController ExpandYourClubPopup;
    public SquadCapacityProgressBarController ExpandYourClubSquadCapacityProgressBar;
    public tk2dTextMesh ExpandYourClubPrice;

    public tk2dTextMesh ExpandYourClubText;

    public tk2dTextMesh ExpandYourClubExtraSlots;

    bool _IsExpandYourClubPopupActive = false;
    public bool IsExpandYourClubPopupActive {
        get { return _IsExpandYourClubPopupActive; }
        set { _IsExpandYourClubPopupActive = value; }
    }
    #endregion
    #region Are you sure popup
    //if you click on x in expand your club popup
    public PopupController FinalChancePopup;
    #endregion
    #region Power Up Locked Popup
    public PopupController PowerUpLockedPopup;
    public tk2dTextMesh PowerUpLockedText;
    #endregion
    #region Expand Time Popup
    public PopupController ExpandTimePopup;
    public GameObject ExpandTimeObj1;
    public tk2dTextMesh ExpandTimeLbl1;
    public GameObject ExpandTimeObj2;
    public tk2dTextMesh ExpandTimeLbl2;
    public tk2dTextMesh ExpandTimePrice;
    public GameObject ExpandTimeBuyObject;
    public GameObject ExpandTimeUseObject;
    #endregion
    #region Free Gems Reward Popup
    public PopupController FreeGemsRewardPopup;
    public DailyRewardController FreeGemsRewardController;
   
    #endregion
    #region Disclaimer
    public PopupController DisclaimerPopup;
    public tk2dTextMesh DisclaimerText;
    #endregion
    #region Specific Disclaimers
    public PopupController SpecificDisclaimerPopup;
    /// <summary>
    /// One mesh per paragraph. ShowSpecificDisclaimerPopup needs at least as many entries as the
    /// longest array it receives, which is seven for the terms of use.
    /// </summary>
    public tk2dTextMesh[] SpecificDisclaimerText;
    public tk2dUIScrollableArea SpecificDisclaimerSrollableArea;
    #endregion
    #region Generic Confirmation Popup
    public PopupController GenericConfirmationPopup;
    public tk2dTextMesh GenericConfirmationPopupTitle_Label;
    public tk2dTextMesh GenericConfirmationPopupBody_Label;
    public tk2dTextMesh GenericConfirmationPopupBack_Label;
    public tk2dTextMesh GenericConfirmationPopupConfirm_Label;
    public GameObject GenericConfirmationConfirmBtn;
    public GameObject GenericConfirmationCancelBtn;
    #endregion
    #region Camera background
    public SpriteAlphaAnimator Overlay;
    #endregion
    #region Achievements
    public AchievementsMenu AchievementsMenu;
    #endregion
    #region Swrve
    public PopupController SwrvePopup;
    #endregion
    #region Purchase In Progress
    public PopupController PurchaseInProgressPopup;
    public tk2dTextMesh PurchaseInProgressBodyLabel;
    #endregion

    /// <summary>
    /// Uses the UnityEngine.Object bool conversion, which is also false for a destroyed object, not
    /// only for null.
    /// </summary>
    public void ShowSwrve() {
        if (SwrvePopup) {
            SwrvePopup.Show();
        }
    }

    public void HideSwrve() {
        if (SwrvePopup) {
            SwrvePopup.Hide();
        }
    }

    #region Achievement
    public void ShowAchievements() {
        if (AchievementsMenu) {
            AchievementsMenu.Show();
        }
    }
    #endregion

    #region Quit Game
    /// <summary>
    /// Points the back button at quit while the popup is up, so a second back press exits. If no
    /// QuitGamePopup is assigned, the game quits at once.
    /// </summary>
    public void ShowQuitGamePopup() {
        BackButtonManager.Instance.OnBackButton = ConfirmQuitGamePopup;

        if (QuitGamePopup != null) {
            QuitGamePopup.Show();
        } else {
            ConfirmQuitGamePopup();
        }
    }

    /// <summary>
    /// Sets the back-button route to null rather than restoring whatever handler was there before
    /// ShowQuitGamePopup.
    /// </summary>
    public void CancelQuitGamePopup() {
        BackButtonManager.Instance.OnBackButton = null;

        if (QuitGamePopup != null) {
            QuitGamePopup.Hide();
        }
    }

    public void ConfirmQuitGamePopup() {
        Application.Quit();
    }

    #endregion

    public void HideAchievements() {
        if (AchievementsMenu) {
            AchievementsMenu.Hide();
        }
    }

    /// <summary>
    /// When GameManager exists, "Map" is replaced by "Match" plus the current map ID, so map 12
    /// becomes "Match12". The old CurrentScreen always moves into PreviousScreen before
    /// VaultManager is told about the view.
    /// </summary>
    public void UpdateCurrentScreen(string name) {
        if (name == "Map") {
            if (GameManager.Instance != null) {
                name = "Match" + SharedManager.Instance.CurrentMapData.ID.ToString();
            }
        }

        PreviousScreen = CurrentScreen;
        CurrentScreen = name;

        VaultManager.Instance.ScreenView();
    }

    /// <summary>
    /// Swaps instead of popping a stack. With CurrentScreen "Shop" and PreviousScreen "Home", one
    /// call gives "Home"/"Shop" and a second call restores "Shop"/"Home".
    /// </summary>
    public void GetBackAndUpdateCurrentScreen() {
        string tempPrevScreen = PreviousScreen;

        PreviousScreen = CurrentScreen;
        CurrentScreen = tempPrevScreen;
        VaultManager.Instance.ScreenView();
    }

    #region Level Up Popup
    public void ShowLevelUpPopup(Action collectCallback = null) {
        levelUpPopupController.ShowLevelUpPopup(collectCallback);
    }

    /// <summary>
    /// The checks run in a fixed order. A post already in progress makes the click do nothing. A
    /// logged-out user gets the connect popup instead of a post. Only after both checks is the
    /// level posted and the share reported to both analytics managers.
    /// </summary>
    public void LevelUpShareButton() {
        if (FacebookUnityManager.Instance.PostMessageInProgress) {
            return;
        }

        if (!FacebookUnityManager.Instance.IsLoggedIn) {
            ShowConnectToFBPopup();
            return;
        }

        FacebookMessageController.PostMessageLevelUp(XpLevelManager.Instance.Level.ToString());

        VaultManager.Instance.SocialEvent("Share", FacebookUnityManager.Instance.User.FBId, "N/a");
        FlurryUnityManager.Instance.SocialEvent("Share");
    }
    #endregion

    #region Purchase and Buy and Retry
    /// <summary>
    /// The currency type picks the price prefix and the icon. Only real money gets "$"; soft shows
    /// the gold sprite, hard shows the diamond sprite, and any other type hides the icon. A null or
    /// empty confirmationButtonLabel falls back to the localized buy label.
    /// </summary>
    public void ShowConfirmationPopup(string text, string price, CurrencyType currencyType, Action<bool> confirmCallback = null, string confirmationButtonLabel = null) {
        ConfirmPurchaseLabel.text = string.Format(Localization.instance.Get("ID_LABEL_PURCHASE_QUESTION"), text);
        if (currencyType == CurrencyType.realMoney) {
            ConfirmPurchasePriceLabel.text = "$";
        } else {
            ConfirmPurchasePriceLabel.text = string.Empty;
        }
        // The price text is appended after the prefix, so realMoney with "0.99" shows "$0.99" and
        // soft with "500" shows "500".
        ConfirmPurchasePriceLabel.text += price.ToString();
        if (string.IsNullOrEmpty(confirmationButtonLabel)) {
            ConfirmPurchaseBuyLabel.text = Localization.instance.Get("ID_BUTTON_BUY");
        } else {
            ConfirmPurchaseBuyLabel.text = confirmationButtonLabel;
        }
        
        ConfirmPurchaseCurrencyIcon.gameObject.SetActive(true);
        if (currencyType == CurrencyType.soft) {
            ConfirmPurchaseCurrencyIcon.SetSprite("MatchResult_Icon_gold");
        } else if (currencyType == CurrencyType.hard) {
            ConfirmPurchaseCurrencyIcon.SetSprite("diamond_icon");
        } else {
            ConfirmPurchaseCurrencyIcon.gameObject.SetActive(false);
        }


        _ConfirmCallback = confirmCallback;
        ConfirmPurchase.Show();
    }

    /// <summary>
    /// Each call adds one VisitMoneyShopButton subscription, and VisitMoneyShopButton and
    /// NoEnoughMoneyClose each remove one. Show and close calls therefore have to pair up to keep a
    /// single handler.
    /// </summary>
    public void ShowNoEnoughMoneyPopup(int missingGems) {
        NoEnoughMoneyDescription.text = string.Format(Localization.instance.Get("ID_POPUP_NOT_ENOUGH_GEMS_DESC"), missingGems);
        NoEnoughMoneyBtn.OnClick += VisitMoneyShopButton;
        NoEnoughMoneyPopup.Show();
    }

    public void ShowBuyYAPopupPopup() {
        if (BuyYAPopup != null) {
            IsBuyYAPopupActive = true;
            BuyYAPopup.Show();
        }
    }

    /// <summary>
    /// Uses the same subscribe-on-show pattern as the money popup; VisitPVPEnergyShopButton and
    /// NoEnoughPVPEnergyClose each remove the handler.
    /// </summary>
    public void ShowNoEnoughPVPEnergyPopup() {
        NoEnoughPVPEnergyBtn.OnClick += VisitPVPEnergyShopButton;
        NoEnoughPVPEnergyPopup.Show();
    }

    /// <summary>
    /// Draws the timer once right away, then installs UpdateNotEnoughEnergyTimer as EnergyManager's
    /// timer callback by plain assignment, which replaces any earlier callback. The price shown is
    /// for energy package 0, the same package that BuyEnergyAndStartGameButton buys.
    /// </summary>
    public void ShowNotEnoughEnergyPopup(int requiredEnergy) {
        _requiredEnergy = requiredEnergy;

        NoEnoughEnergyButtonPriceLabel.text = ShopEnergyManager.Instance.GetPackagePrice(0).ToString();
        UpdateNotEnoughEnergyTimer();
        EnergyManager.Instance.OnEnergyTimerChange = UpdateNotEnoughEnergyTimer;

        NoEnoughEnergyPopup.Show();
    }

    /// <summary>
    /// While the player has less energy than required, the seconds to the next point are split into
    /// zero-padded minutes and seconds: 125 gives 125/60 = 2 and 125%60 = 5, shown as "02:05" after
    /// the localized refill prefix. Once energy reaches the requirement, the upper-cased
    /// full-refill text is shown instead.
    /// </summary>
    private void UpdateNotEnoughEnergyTimer() {
        string energyTimer = string.Empty;
        if (_requiredEnergy > EnergyManager.Instance.Energy) {
            int neededEnergy = (_requiredEnergy - EnergyManager.Instance.Energy);
            // The int cast truncates any fraction, so 59.9 seconds shows as 00:59.
            int time = (int)EnergyManager.Instance.GetTimeToNextEnergy();
            int minutes = time / 60;
            int seconds = time % 60;
            energyTimer = Localization.instance.Get("ID_SHOP_FREE_REFILL_IN") + string.Format(" {0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
            SetEnergyPopupText(neededEnergy.ToString());
        } else {
            energyTimer = Localization.instance.Get("ID_SHOP_FREE_REFILL_FULL").ToUpper();
            SetEnergyPopupText("0");
        }

        NoEnoughEnergyTimerLabel.text = energyTimer;
    }

    private void SetEnergyPopupText(string wantedEnergy) {
    }

    /// <summary>
    /// Both the title and the description switch on purchaseSucceed; itemName appears only in the
    /// success description.
    /// </summary>
    public void ShowPurchaseStatusPopup(bool purchaseSucceed, string itemName = "", Action OkButtonClickCallback = null) {

        PurchasedMessageTitle.text = purchaseSucceed ? Localization.instance.Get("ID_LABEL_PURCHASE_SUCCESS") : Localization.instance.Get("ID_LABEL_PURCHASE_FAILED");
        PurchasedMessageLabel.text = purchaseSucceed ? string.Format(Localization.instance.Get("ID_LABEL_PURCHASE_SUCCESS_DESCRIPTION"), itemName) : Localization.instance.Get("ID_LABEL_PURCHASE_FAILED_DESCRIPTION");

        // The stored delegate hides the popup and then runs the caller's action. PurchasedOkButton
        // calls Hide once more after running it.
        _PurchasedOkButtoncallback = delegate() { PurchaseStatusPopup.Hide(); if (OkButtonClickCallback != null) { OkButtonClickCallback(); } };
        PurchaseStatusPopup.Show();
    }

    /// <summary>
    /// The body label is rewritten on both show and hide, and restorePopup selects the
    /// restore-specific key.
    /// </summary>
    public void ShowPurchaseInProgress(bool show, bool restorePopup = false) {
        string description= restorePopup ? "ID_PURCHASE_IN_PROGRESS_RESTORE" : "ID_PURCHASE_IN_PROGRESS";
        PurchaseInProgressBodyLabel.text = Localization.Localize(description);
        if(show) {
            PurchaseInProgressPopup.Show(null, true);
        }else {
            PurchaseInProgressPopup.Hide(null, true);
        }
    }

    /// <summary>
    /// Reuses PurchaseStatusPopup and its title and label meshes for arbitrary text, so it
    /// overwrites the same OK callback that ShowPurchaseStatusPopup uses.
    /// </summary>
    public void ShowInformationPopup(string text, string title = "", Action OkButtonClickCallback = null) {


        PurchasedMessageTitle.text = title;
        PurchasedMessageLabel.text = text;

        _PurchasedOkButtoncallback = delegate () { PurchaseStatusPopup.Hide(); if (OkButtonClickCallback != null) { OkButtonClickCallback(); } };
        PurchaseStatusPopup.Show();
    }
    #endregion

    #region Generic Confirmation Popup
    /// <summary>
    /// Both actions are replaced on every ShowConfirmationGenericPopup call. The private handlers
    /// further down only forward to them, so they do nothing until the first show.
    /// </summary>
    public Action OnGenericConfirmationPopupCancel;
    public Action OnGenericConfirmationPopupConfirm;
    #endregion

    /// <summary>
    /// Both delegates hide the popup first and then pass true (confirm) or false (cancel) to the
    /// single callback. The delegates are assigned right after Show within the same call, before
    /// any button press can be handled.
    /// </summary>
    public void ShowConfirmationGenericPopup(string title, string body, string cancelButton, string confirmButton, Action<bool> confirmCallback = null, bool switchOptions = false) {
        GenericConfirmationPopupBack_Label.text = cancelButton;
        GenericConfirmationPopupConfirm_Label.text = confirmButton;
        GenericConfirmationPopupBody_Label.text = body;
        GenericConfirmationPopupTitle_Label.text = title;

        GenericConfirmationPopup.Show();

        OnGenericConfirmationPopupConfirm = delegate () {
            GenericConfirmationPopup.Hide();
            if (confirmCallback != null) {
                confirmCallback(true);
            }
        };

        OnGenericConfirmationPopupCancel = delegate () {
            GenericConfirmationPopup.Hide();

            if (confirmCallback != null) {
                confirmCallback(false);
            }
        };

        Vector3 tempPos;

        // By default the confirm button sits at x 10.2 and cancel at x -0.3; switchOptions swaps
        // the two values. Only x changes, so y and z keep their scene values.
        if (!switchOptions) {
            tempPos = GenericConfirmationConfirmBtn.transform.localPosition;
            tempPos.x = 10.2f;
            GenericConfirmationConfirmBtn.transform.localPosition = tempPos;
            tempPos = GenericConfirmationCancelBtn.transform.localPosition;
            tempPos.x = -0.3f;
            GenericConfirmationCancelBtn.transform.localPosition = tempPos;
        }else {
            tempPos = GenericConfirmationConfirmBtn.transform.localPosition;
            tempPos.x = -0.3f;
            GenericConfirmationConfirmBtn.transform.localPosition = tempPos;
            tempPos = GenericConfirmationCancelBtn.transform.localPosition;
            tempPos.x = 10.2f;
            GenericConfirmationCancelBtn.transform.localPosition = tempPos;
        }
    }

    #region Daily Reward Popup
    /// <summary>
    /// The flag is set before the popup opens and is cleared only in the completion delegate of
    /// HideDailyRewardPopup.
    /// </summary>
    public void ShowDailyRewardPopup(int day, Action OnExitCallback) {
        IsDailyRewardPopupActive = true;
        DailyRewardPopup.Show(day, OnExitCallback);
    }

    /// <summary>
    /// Only forwards to the controller's ClaimReward and leaves IsDailyRewardPopupActive untouched.
    /// </summary>
    public void CloseDailyRewardPopup() {
        DailyRewardPopup.ClaimReward();
    }

    public void HideDailyRewardPopup() {
        DailyRewardPopup.HidePopup(delegate () {
            IsDailyRewardPopupActive = false;
        });
    }
    #endregion

    /// <summary>
    /// Forwards the generic popup's cancel press to OnGenericConfirmationPopupCancel, doing nothing
    /// until ShowConfirmationGenericPopup has assigned it.
    /// </summary>
    void genericConfirmationPopupCancel() {
        if (OnGenericConfirmationPopupCancel != null) {
            OnGenericConfirmationPopupCancel();
        }
    }

    void genericConfirmationPopupConfirm() {
        if (OnGenericConfirmationPopupConfirm != null) {
            OnGenericConfirmationPopupConfirm();
        }
    }

    #region Not met requirements popup
    public void ShowRequirementsPopup() {

        Debug.LogError("TODO: requirements popup");

        RequirementsPopup.Show();
    }

    #endregion

    #region New Player Added Popup
    /// <summary>
    /// Re-enables the share button on every show, because NewPlayerAddedShareButton disables it.
    /// The three share fields are stored here and read only by the share button.
    /// </summary>
    public void ShowNewPlayerAddedPopup(string text, string playerName, string teamName, int starsAmount) {
        NewPlayerPopupShareButon.SetActive(true);
        NewPlayerAddedMessageLabel.text = text;
        NewPlayerAddedPopup.Show();
        playerNameToShare = playerName;
        teamNameToShare = teamName;
        starsAmountToShare = starsAmount;
    }

    public void NewPlayerAddedCloseButton() {
        NewPlayerAddedPopup.Hide();
    }

    /// <summary>
    /// Disables the button before posting, so each showing of the popup allows one share.
    /// </summary>
    public void NewPlayerAddedShareButton() {
        NewPlayerPopupShareButon.SetActive(false);
        FacebookMessageController.PostMessagePlayerReveal(playerNameToShare, teamNameToShare, starsAmountToShare);
    }
    #endregion

    #region Buttons
    #region ConfirmPurchase
    /// <summary>
    /// The answer is delivered through the Hide delegate, not at the moment of the click. With no
    /// callback stored, the button only hides the popup.
    /// </summary>
    public void ConfirmPurchaseButton() {
        ConfirmPurchase.Hide(delegate () {
            if (_ConfirmCallback != null) {
                _ConfirmCallback(true);
            }
        });
    }

    public void DenyPurchaseButton() {
        ConfirmPurchase.Hide(delegate () {
            if (_ConfirmCallback != null) {
                _ConfirmCallback(false);
            }
        });
    }
    #endregion
    #region NoEnoughMoney
    /// <summary>
    /// Removes its own subscription first, so the next ShowNoEnoughMoneyPopup does not stack a
    /// second handler. The shop's close action is registered with the HUD before the money shop
    /// opens.
    /// </summary>
    public void VisitMoneyShopButton() {
        NoEnoughMoneyBtn.OnClick -= VisitMoneyShopButton;
        NoEnoughMoneyPopup.Hide();

        HUDManager.Instance.RegisterPopup(HUDManager.Instance.CloseShopPopup);
        ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.MoneyShop);
    }

    public void VisitPVPEnergyShopButton() {
        NoEnoughPVPEnergyBtn.OnClick -= VisitPVPEnergyShopButton;
        NoEnoughPVPEnergyPopup.Hide();

        HUDManager.Instance.RegisterPopup(HUDManager.Instance.CloseShopPopup);
        ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.EnergyShop);
    }
    #endregion

    /// <summary>
    /// A popup counts as open whenever the HUD's LastPopupAction is non-null. With no HUDManager,
    /// as in the gameplay scene, the answer is false. The popups held by this class are not checked
    /// directly.
    /// </summary>
    public bool IsAnyPopupActive() {
        //gameplay scene, for example
        if (HUDManager.Instance == null) {
            return false;
        }

        if (HUDManager.Instance.LastPopupAction != null) {
            return true;
        }

        return false;
    }

    #region NotEnoughEnergy
    /// <summary>
    /// Hides this popup and leaves the rest to the HUD's energy click handling.
    /// </summary>
    public void VisitEnergyShopButton() {
        NoEnoughEnergyPopup.Hide();
        HUDManager.Instance.EnergyClick();        
    }

    /// <summary>
    /// Buys energy package 0 without a confirmation step. The popup hides on both success and
    /// failure. On success, EnergyManager confirms spending Constants.MatchEnergyPrice, and only
    /// its callback loads GameplayScene.
    /// </summary>
    public void BuyEnergyAndStartGameButton() {
        ShopEnergyManager.Instance.BuyEnergyWithoutConfirmation(0, delegate (bool succes) {
            NoEnoughEnergyPopup.Hide();
            if (succes) {
                EnergyManager.Instance.EnergyUseConfirmationPopup(Constants.MatchEnergyPrice, delegate () {
                    SceneChangeManager.LoadLevel("GameplayScene");
                });
            }
        });
    }
    #endregion
    #region Building Locked Notification
    /// <param name="buildingSpriteName">Sprite name for the building locked icon in the HUD.</param>
    /// <param name="description">Locked building description to be displayed in the HUD.</param>
    public void ShowBuildingLockedPopup(string buildingSpriteName = null, string description = null) {
        // A null description falls back to the localized default, while an empty string is shown
        // as it is. A null sprite name leaves the previous icon in place.
        BuildingLockedDescriptionLabel.text = description == null ? Localization.instance.Get("ID_BUILDING_LOCKED_DESC") : description;
        if (buildingSpriteName != null) {
            BuildingIcon.SetSprite(buildingSpriteName);
        }
        BuildingLockedPopup.Show();
    }
    public void BuildingLockedOkButton() {
        BuildingLockedPopup.Hide();
    }
    #endregion
    #region Requirement Not Met Popup
    public void GoToSquadButton() {
        RequirementsPopup.Hide();
    }

    public void RequirementsPopupClose() {
        RequirementsPopup.Hide();
    }
    #endregion;

    /// <summary>
    /// Removes the handler added by ShowNoEnoughMoneyPopup before hiding.
    /// </summary>
    public void NoEnoughMoneyClose() {
        NoEnoughMoneyBtn.OnClick -= VisitMoneyShopButton;
        NoEnoughMoneyPopup.Hide();
    }
    /// <summary>
    /// IsBuyYAPopupActive stays true until the hide delegate runs.
    /// </summary>
    public void BuyYAPopupClose() {
        BuyYAPopup.Hide(delegate () {
            IsBuyYAPopupActive = false;
        });
    }

    public void NoEnoughPVPEnergyClose() {
        NoEnoughPVPEnergyBtn.OnClick -= VisitPVPEnergyShopButton;
        NoEnoughPVPEnergyPopup.Hide();
    }

    public void NotEnoughEnergyClose() {
        NoEnoughEnergyPopup.Hide();
    }

    /// <summary>
    /// The stored callback already hides PurchaseStatusPopup, so the Hide below is a second call.
    /// With no callback stored, that Hide alone closes the popup.
    /// </summary>
    public void PurchasedOkButton() {
        if (_PurchasedOkButtoncallback != null) {
            _PurchasedOkButtoncallback();
        }

        PurchaseStatusPopup.Hide();
    }

    /// <summary>
    /// Registers NewPlayers.Hide with the HUD so the HUD can close that view. It then closes the
    /// buy popup and opens NewPlayers with argument 1 and a delegate that selects tab 1.
    /// </summary>
    public void GoToYABtnClicked() {
        HUDManager.Instance.RegisterPopup(MapMenuManager.Instance.NewPlayers.Hide);

        BuyYAPopupClose();
        MapMenuManager.Instance.NewPlayers.Show(delegate () {
            MapMenuManager.Instance.NewPlayers.TabClick(1);
        }, 1);

    }

    /// <summary>
    /// Builds the message from up to two localized parts, with "#$#" in each replaced by its
    /// amount. A zero or negative amount drops that part.
    /// </summary>
    public void ShowReceiveEnergyPopup(int energy, int socialCurrency, Action closePopupCallback = null) {
        OnReceiveEnergyCloseCallback = closePopupCallback;

        string message = string.Empty;
        string energyMessage = string.Empty;
        string socialCurrencyMessage = string.Empty;

        if (energy > 0) {
            energyMessage = Localization.Localize("ID_LABEL_ENERGY_GIFT");
            energyMessage = energyMessage.Replace("#$#", energy.ToString());
        }
        if (socialCurrency > 0) {
            socialCurrencyMessage = Localization.Localize("ID_LABEL_SOCIAL_CURRENCY_GIFT");
            socialCurrencyMessage = socialCurrencyMessage.Replace("#$#", socialCurrency.ToString());
        }

        if (!string.IsNullOrEmpty(energyMessage)) {
            message += energyMessage;
        }
        // The blank-line separator follows the energy part even when no currency part comes after
        // it. Energy 5 with currency 0 gives the energy text plus two trailing newlines, and
        // energy 0 with currency 3 gives only the currency text.
        if (!string.IsNullOrEmpty(message)) {
            message += "\n\n";
        }
        if (!string.IsNullOrEmpty(socialCurrencyMessage)) {
            message += socialCurrencyMessage;
        }

        ReceiveEnergyMessageLabel.text = message;
        ReceiveEnergyPopup.Show();
    }

    /// <summary>
    /// The stored callback runs immediately after Hide is called, not inside a hide delegate.
    /// </summary>
    public void CloseReceiveEnergyPopup() {
        ReceiveEnergyPopup.Hide();

        if (OnReceiveEnergyCloseCallback != null) {
            OnReceiveEnergyCloseCallback();
        }
    }

    #region Connect to FB
    /// <summary>
    /// Content is filled right after Show by RefreshFBPopupContent.
    /// </summary>
    public void ShowConnectToFBPopup() {
        ConnectToFBPopup.Show();
        RefreshFBPopupContent();
    }

    public void RefreshFBPopupContent() {
        ConnectToFBRewardAmountLabel.text = ParametersManager.Instance.GemsRewardForFacebookLogin.ToString();
        // Exactly one of the two objects is active, chosen by IsFirstFacebookLogin.
        ConnectToFBFirstLoginObject.SetActive(ParametersManager.Instance.IsFirstFacebookLogin);
        ConnectToFBNormalLoginObject.SetActive(!ParametersManager.Instance.IsFirstFacebookLogin);
    }

    public void HideConnectToFacebookPopup() {
        ConnectToFBPopup.Hide();
    }

    /// <summary>
    /// Always hides the popup, and starts a login only when the player is not already logged in.
    /// </summary>
    public void ConnectToFBButtoneReceiver() {
        HideConnectToFacebookPopup();
        if (!FacebookUnityManager.Instance.IsLoggedIn) {
            FacebookUnityManager.Instance.Login();
        }
    }
    #endregion
    #endregion

    #region No Enough Coins Popup
    /// <summary>
    /// Pending conversion written by ShowNoEnoughCoinsPopup and consumed by
    /// NotEnoughCoinsBuyButton; a new show overwrites all four fields.
    /// </summary>
    int NotEnoughCoins_gemAmount;
    int NotEnoughCoins_coinAmount;
    Action NotEnoughCoins_BuyForGemsSuccessCallback;
    Action NotEnoughCoins_BuyForGemsFailCallback;

    /// <summary>
    /// The shortfall is measured against the soft currency owned when the popup opens. The success
    /// delegate runs the caller's action, reports the conversion and increments the soft-currency
    /// item count.
    /// </summary>
    public void ShowNoEnoughCoinsPopup(int coinsAmount, string ConvertSource, Action OnBuyForGemsSuccessCallback, Action OnBuyForGemsFailCallback = null, bool training = false) {
        int missingCoins = coinsAmount - ParametersManager.Instance.SoftCurrency;
        // Float division and then rounding up: 250 coins needed with 100 owned and a ratio of 20
        // gives 150 missing and ceil(7.5) = 8 gems.
        int gems = (int)Math.Ceiling((float)missingCoins / (float)ParametersManager.Instance.GemCoinConversionRatio);

        NoEnoughCoins_LabelDiamonds.text = gems.ToString();

        NoEnoughCoinsLabel.text = string.Format(Localization.instance.Get("ID_POPUP_NOT_ENOUGH_COINS_DESC"), missingCoins);

        NotEnoughCoins_gemAmount = gems;
        // coinsAmount - missingCoins equals the coins owned at show time (100 in the example), and
        // NotEnoughCoinsBuyButton deducts this amount.
        NotEnoughCoins_coinAmount = coinsAmount - missingCoins;
        NotEnoughCoins_BuyForGemsSuccessCallback = delegate () {
            if (OnBuyForGemsSuccessCallback != null) {
                OnBuyForGemsSuccessCallback();
            }

            // training skips only the VaultManager report; the other analytics calls and the
            // counter increment still run.
            if(!training) {
                VaultManager.Instance.ItemBought("CURRENCY CONVERSION", "N/a", gems, 0, ParametersManager.Instance.TotalItemsSC == 0, false, 0, ConvertSource);
            }

            FlurryUnityManager.Instance.ItemBought("CURRENCY CONVERSION");
            AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_CURRENCY_CONVERSION", gems.ToString(), CurrencyType.hard.GetAppsFlyerName());
            SwrveManager.Instance.ReportPurchase("CURRENCY CONVERSION", gems, CurrencyType.hard.GetAnalyticsName(), 1);

            ParametersManager.Instance.IncreaseTotalItemsSC();
        };
        NotEnoughCoins_BuyForGemsFailCallback = OnBuyForGemsFailCallback;

        NoEnoughCoinsPopup.Show();
    }

    public void NotEnoughCoinsCloseButton() {
        NoEnoughCoinsPopup.Hide();
    }

    /// <summary>
    /// Affordability is checked against hard currency at click time. On success, the gems and the
    /// stored coin amount are deducted, the success delegate runs, and the popup hides. On failure,
    /// the fail callback runs and the hide delegate opens the gems popup for the shortfall, so 8
    /// needed with 3 owned asks for 5.
    /// </summary>
    public void NotEnoughCoinsBuyButton() {
        if (NotEnoughCoins_gemAmount <= ParametersManager.Instance.HardCurrency) {
            ParametersManager.Instance.DecreaseHardCurrency(NotEnoughCoins_gemAmount);
            ParametersManager.Instance.DecreaseSoftCurrency(NotEnoughCoins_coinAmount);

            if (NotEnoughCoins_BuyForGemsSuccessCallback != null) {
                NotEnoughCoins_BuyForGemsSuccessCallback();
            }

            NoEnoughCoinsPopup.Hide();
        } else {
            if (NotEnoughCoins_BuyForGemsFailCallback != null) {
                NotEnoughCoins_BuyForGemsFailCallback();
            }

            NoEnoughCoinsPopup.Hide(delegate () {
                PopupsManager.Instance.ShowNoEnoughMoneyPopup(NotEnoughCoins_gemAmount - ParametersManager.Instance.HardCurrency);
            });
        }
    }
    #endregion

    #region Match Requirements
    /// <summary>
    /// Show runs before Init, so the controller fills its content after the popup has been asked to
    /// show.
    /// </summary>
    public void ShowMatchRequirementsPopup() {
        MatchRequirementsPopup.Show();
        MatchRequirementsPopupController.Init();
    }
    #endregion

    #region Passive Skill Details Popup
    /// <summary>
    /// Skill types None and Count both take the else branch, which deactivates the popup object.
    /// Otherwise the sprite name is the lowercased orb name plus "_orb", and the requirement reads
    /// "x", the calculated match count and a localized suffix.
    /// </summary>
    public void SetupPassiveSkillDetailsPopup(PlayerEntity entity) {
        if (entity.Skill != PlayerSkillType.None && entity.Skill != PlayerSkillType.Count) {
            PlayerSkill playerSkill = PlayerSkillManager.Instance.GetPlayerSkill(entity.Skill);
            PowerSkillPopupIcon.SetSprite(string.Format("{0}_orb", entity.MajorStat.Orb.ToString().ToLower()));
            PowerSkillPopupRequirements.text = string.Format("x{0} {1}", playerSkill.RequiredMatchCalculated(entity), Localization.instance.Get("ID_POWER_SKILL_REQUIRED"));
            PowerSkillPopupDetails.text = GameGlobals.TypeToSkillDescription(playerSkill.SkillType);
            PowerSkillPopupTitle.text = GameGlobals.TypeToSkillName(playerSkill.SkillType);
        } else {
            PassiveSkillPopup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tutorial is notified before setup. The object is then activated and shown in every case,
    /// including when setup has just deactivated it.
    /// </summary>
    public void ShowPassiveSkillDetailsPopup(PlayerEntity entity) {
        TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowPlayerSkillPopup);

        SetupPassiveSkillDetailsPopup(entity);

        PassiveSkillPopup.gameObject.SetActive(true);
        PassiveSkillPopup.Show();

    }

    /// <summary>
    /// Both the deactivation and the tutorial close step wait for the hide delegate.
    /// </summary>
    public void HidePassiveSkillDetailsPopup() {
        PassiveSkillPopup.Hide(delegate () {
            PassiveSkillPopup.gameObject.SetActive(false);

            TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ClosePlayerSkillPopup);
        });
    }
    #endregion

    #region Player Reward Popup
    Action afterClaimingYACallback;
    /// <summary>
    /// source chooses the label keys: 0 uses DAILY and YA, 1 uses NEW and SCOUTING, 2 uses NEW and
    /// MATCH. Any other value leaves both labels as they were. callback is stored for
    /// HidePlayerRewardPopup.
    /// </summary>
    public void ShowPlayerRewardPopup(PlayerEntity entity, int source, bool alternateEvolutionCalculation = false, Action callback = null, Action closeCallback = null) {

        afterClaimingYACallback = callback;

        Debug.Log("source: " + source);
        if (source == 0) {
            PlayerRewardTitle.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_DAILY");
            PlayerRewardSource.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_YA");
        } else if (source == 1) {
            PlayerRewardTitle.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_NEW");
            PlayerRewardSource.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_SCOUTING");
        } else if (source == 2) {
            PlayerRewardTitle.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_NEW");
            PlayerRewardSource.text = Localization.instance.Get("ID_PLAYER_REWARD_POPUP_MATCH");
        }

        PlayerRewardDetailUIController.Initialize(entity, (int)entity.PlayerType, 0, 0, null, alternateEvolutionCalculation, true);
        PlayerRewardPopup.gameObject.SetActive(true);
        IsPlayerRewardPopupActive = true;
        PlayerRewardPopup.Show();
    }

    /// <summary>
    /// Inside the hide delegate, the object is deactivated, the stored callback runs, and the flag
    /// is cleared last.
    /// </summary>
    public void HidePlayerRewardPopup() {
        PlayerRewardPopup.Hide(delegate () {
            PlayerRewardPopup.gameObject.SetActive(false);

            if (afterClaimingYACallback != null) {
                afterClaimingYACallback();
            }

            IsPlayerRewardPopupActive = false;
        });
    }
    #endregion

    #region Expand Your Club Popup
    /// <summary>
    /// finalChance reroutes the close button to FinalChancePopup. afterBuyingCallback runs after a
    /// successful expansion purchase. The tutorial callback runs on the next hide and is then
    /// cleared.
    /// </summary>
    bool finalChance = false;
    Action afterBuyingCallback;
    Action tutorialExpandYourClubCallback;
    /// <summary>
    /// The MAX text is used when the inventory is at or above SquadCapacity, unless forceGeneric is
    /// set. With capacity 30, 30 players shows MAX and 29 shows NOT_MAX.
    /// </summary>
    public void ShowExpandYourClubPopup(bool forceGeneric = false, bool finalChanceAwaiting = false, Action callback = null, Action tutorialCallback = null) {
        finalChance = finalChanceAwaiting;

        afterBuyingCallback = callback;
        tutorialExpandYourClubCallback = tutorialCallback;

        ExpandYourClubSquadCapacityProgressBar.SetSquadCapacity();

        ExpandYourClubExtraSlots.text = ParametersManager.Instance.SlotsPerExpansion.ToString();
        ExpandYourClubPrice.text = ParametersManager.Instance.SquadExpansionPrice.ToString();

        if (FormationManager.Instance.GlobalInventory.Count >= ParametersManager.Instance.SquadCapacity && !forceGeneric) {
            ExpandYourClubText.text = Localization.instance.Get("ID_EXPAND_YOUR_SQUAD_TEXT_MAX");
        } else {
            ExpandYourClubText.text = Localization.instance.Get("ID_EXPAND_YOUR_SQUAD_TEXT_NOT_MAX");
        }

        ExpandYourClubPopup.gameObject.SetActive(true);
        IsExpandYourClubPopupActive = true;
        ExpandYourClubPopup.Show();
    }

    public void CloseExpandYourClubPopup() {


        // With finalChance set, closing opens the final-chance popup on top and leaves this popup
        // open. ProceedHideFinalChancePopup closes both, and ReturnFinalChancePopup closes only
        // the top one.
        if (finalChance) {
            ShowFinalChancePopup();
        } else {
            HideExpandYourClubPopup();
        }
    }

    /// <summary>
    /// The tutorial callback is nulled after it runs, so it fires only on the first hide after each
    /// show that supplied one.
    /// </summary>
    void HideExpandYourClubPopup() {
        ExpandYourClubPopup.Hide(delegate () {
            ExpandYourClubPopup.gameObject.SetActive(false);
            IsExpandYourClubPopupActive = false;

            if (tutorialExpandYourClubCallback != null) {
                tutorialExpandYourClubCallback();
                tutorialExpandYourClubCallback = null;
            }
        });

    }

    public void ShowFinalChancePopup() {
        FinalChancePopup.gameObject.SetActive(true);
        FinalChancePopup.Show();
    }

    public void ReturnFinalChancePopup() {
        FinalChancePopup.Hide(delegate () {
            FinalChancePopup.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Starts hiding both popups together; the club popup's hide does not wait for the final-chance
    /// hide to finish.
    /// </summary>
    public void ProceedHideFinalChancePopup() {
        FinalChancePopup.Hide(delegate () {
            FinalChancePopup.gameObject.SetActive(false);
        });
        HideExpandYourClubPopup();
    }

    /// <summary>
    /// Has the same body as ReturnFinalChancePopup and closes only the final-chance popup.
    /// </summary>
    public void FinalChanceProceedPopup() {
        FinalChancePopup.Hide(delegate () {
            FinalChancePopup.gameObject.SetActive(false);       
        });
    }
    #endregion

    #region Power Up Locked Popup
    /// <summary>
    /// level fills the {0} placeholder of the localized description.
    /// </summary>
    public void ShowPowerUpLockedPopup(int level) {

        PowerUpLockedText.text = string.Format(Localization.instance.Get("ID_POWER_UP_LOCKED_DESC"), level);

        PowerUpLockedPopup.gameObject.SetActive(true);
        PowerUpLockedPopup.Show();
    }

    public void HidePowerUpLockedPopup() {

        PowerUpLockedPopup.Hide(delegate () {
            PowerUpLockedPopup.gameObject.SetActive(false);
        });
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Price and balance are read at click time. On success, the gems are deducted and
    /// SlotsPerExpansion is added to capacity (30 plus 5 gives 35), the map menu's bar is refreshed
    /// when that menu exists, then this popup's bar. Analytics is reported, the hard-currency item
    /// count is bumped, the caller's callback runs, and the popup hides. On failure, the gems popup
    /// asks for the shortfall and the time and item of the failure are recorded.
    /// </summary>
    public void BuySquadExpansionBtnClicked() {
        if (ParametersManager.Instance.SquadExpansionPrice <= ParametersManager.Instance.HardCurrency) {
            ParametersManager.Instance.DecreaseHardCurrency(ParametersManager.Instance.SquadExpansionPrice);
            ParametersManager.Instance.SquadCapacity += ParametersManager.Instance.SlotsPerExpansion;
            if (MapMenuManager.Instance != null) {
                MapMenuManager.Instance.Squad.SquadCapacityProgressBar.SetSquadCapacity();
            }
            ExpandYourClubSquadCapacityProgressBar.SetSquadCapacity();

            // TotalItems == 0 is evaluated before IncreaseTotalItemsHC further down, so it
            // reflects the count from before this purchase.
            VaultManager.Instance.ItemBought("SQUAD EXPANSION", "N/a", ParametersManager.Instance.SquadExpansionPrice, 0, false, ParametersManager.Instance.TotalItems == 0);
            FlurryUnityManager.Instance.ItemBought("SQUAD EXPANSION");
            AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_SQUAD_EXPANSION", ParametersManager.Instance.SquadExpansionPrice.ToString(), CurrencyType.hard.GetAppsFlyerName());
            SwrveManager.Instance.ReportPurchase("SQUAD EXPANSION", ParametersManager.Instance.SquadExpansionPrice, CurrencyType.hard.GetAnalyticsName(), 1);

            ParametersManager.Instance.IncreaseTotalItemsHC();

            if (afterBuyingCallback != null) afterBuyingCallback();
            HideExpandYourClubPopup();
        } else {
            PopupsManager.Instance.ShowNoEnoughMoneyPopup(ParametersManager.Instance.SquadExpansionPrice - ParametersManager.Instance.HardCurrency);

            ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
            ParametersManager.Instance.LastNotEnoughHCItem = "Squad Expansion";
        }
    }
    #endregion
  

    #region Expand Time Popup
    /// <summary>
    /// The buy action runs after the popup hides when extra time is used or bought; the give-up
    /// action runs when it is closed. expandingInProgress blocks repeat buy clicks and button
    /// refreshes once a use or purchase has started.
    /// </summary>
    Action ExtraTimeGiveUpAction;
    Action ExtraTimeBuyAction;
    bool expandingInProgress = false;
    /// <summary>
    /// With objAmount 1, the first row moves to y -0.5 and the second row is hidden. Any other
    /// count, 0 included, places the rows at y 0.5 and -1.5 and shows both. The in-progress guard
    /// is reset on every show, before the buttons are refreshed.
    /// </summary>
    public void ShowExpandTimePopup(int objAmount, Action boughtAction, Action giveUpAction, string objective1 = "", string objective2 = "") {
        ExtraTimeGiveUpAction = giveUpAction;
        ExtraTimeBuyAction = boughtAction;

        ExpandTimePrice.text = PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime).price.ToString();

        ExpandTimeLbl1.text = objective1;
        ExpandTimeLbl2.text = objective2;

        if (objAmount == 1) {
            Vector3 tempPos = ExpandTimeObj1.transform.localPosition;
            tempPos.y = -0.5f;
            ExpandTimeObj1.transform.localPosition = tempPos;
            ExpandTimeObj2.SetActive(false);
        } else {
            Vector3 tempPos = ExpandTimeObj1.transform.localPosition;
            tempPos.y = 0.5f;
            ExpandTimeObj1.transform.localPosition = tempPos;
            tempPos = ExpandTimeObj2.transform.localPosition;
            tempPos.y = -1.5f;
            ExpandTimeObj2.transform.localPosition = tempPos;
            ExpandTimeObj2.SetActive(true);
        }
        expandingInProgress = false;
        RefreshExpandTimeButton();
        ExpandTimePopup.gameObject.SetActive(true);
        ExpandTimePopup.Show();
    }

    /// <summary>
    /// Shows the use button when at least one extra-time powerup is owned and the buy button
    /// otherwise. It does nothing while expandingInProgress is set, so the layout stays as it was
    /// when the click was accepted.
    /// </summary>
    public void RefreshExpandTimeButton() {
        if (expandingInProgress) {
            return;
        }
        PowerUp extraTime = PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime);

        if (extraTime.quantity > 0) {
            ExpandTimeUseObject.SetActive(true);
            ExpandTimeBuyObject.SetActive(false);
        } else {
            ExpandTimeUseObject.SetActive(false);
            ExpandTimeBuyObject.SetActive(true);
        }
    }
    /// <summary>
    /// The optional callback runs inside the hide delegate, after the object is deactivated.
    /// </summary>
    public void HideExpandTimePopup(Action callback = null) {
        ExpandTimePopup.Hide(delegate () {
            ExpandTimePopup.gameObject.SetActive(false);
            if (callback != null) {
                callback();
            }
        });
    }

    public void ExpandTimeCloseBtnClicked() {
        HideExpandTimePopup(ExtraTimeGiveUpAction);
    }

    /// <summary>
    /// An owned powerup is used without spending anything. An affordable one is paid for, bought,
    /// reported and counted, and in both of these cases the popup hides and the buy action runs.
    /// Otherwise the gems popup opens for the shortfall.
    /// </summary>
    public void ExpandTimeBuyBtnClicked() {
        if (expandingInProgress) {
            return;
        }
        PowerUp extraTime = PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime);
        if (extraTime.quantity > 0) {
            expandingInProgress = true;
            HideExpandTimePopup(ExtraTimeBuyAction);
        } else if (extraTime.price <= ParametersManager.Instance.HardCurrency) {
            expandingInProgress = true;
            ParametersManager.Instance.DecreaseHardCurrency(extraTime.price);
            extraTime.Buy(1);
            
            VaultManager.Instance.ItemBought(extraTime.type.GetAnalyticsName(), "N/a", extraTime.price, 0, false, ParametersManager.Instance.TotalItems == 0);
            FlurryUnityManager.Instance.ItemBought(extraTime.type.GetAnalyticsName());
            AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + extraTime.type.GetAdXAnalyticsName(), ParametersManager.Instance.SquadExpansionPrice.ToString(), CurrencyType.hard.GetAppsFlyerName());
            SwrveManager.Instance.ReportPurchase(extraTime.type.GetAnalyticsName(), extraTime.price, CurrencyType.hard.GetAnalyticsName(), 1);

            ParametersManager.Instance.IncreaseTotalItemsHC();

            if (GameManager.Instance != null) {
                // Counted only when GameManager.Instance exists.
                PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime).boughtDuringCurrentMatch++;
            }

            HideExpandTimePopup(ExtraTimeBuyAction);

        } else {
            // expandingInProgress stays false on this path, so the button works again after the
            // gems popup.
            ShowNoEnoughMoneyPopup(extraTime.price - ParametersManager.Instance.HardCurrency);
        }

    }

    #endregion

    #region Free Gems Reward Popup
    /// <summary>
    /// Resets the claim guard for this showing. objAmount sets both the controller's reward and the
    /// {0} in the description.
    /// </summary>
    public void ShowFreeGemsRewardPopup(int objAmount) {
        claimFreeGemsRewardInProgress = false;

        FreeGemsRewardController.SetReward(objAmount, EnumRewards.Diamonds);
        FreeGemsRewardController.rewardAmountTextmesh.text = string.Format(Localization.instance.Get("ID_FREE_GEMS_REWARDS_DESC"), objAmount);
        FreeGemsRewardPopup.gameObject.SetActive(true);
        FreeGemsRewardPopup.Show();
    }

    bool claimFreeGemsRewardInProgress = false;
    /// <summary>
    /// The guard turns repeat clicks into no-ops. The popup hides after a 2-second wait through
    /// Utils.WaitForSecondsUtils, run on this component.
    /// </summary>
    public void ClaimFreeGemsRewardBtnClicked() {
        if (claimFreeGemsRewardInProgress == false) {
            claimFreeGemsRewardInProgress = true;
            FreeGemsRewardController.StartAnimation();
            Utils.WaitForSecondsUtils(this, 2.0f, delegate () {
                HideFreeGemsRewardPopup();
            });
        }
    }

    /// <summary>
    /// The gems are added before hiding, and the amount comes from FreeGemsWatchAdGemReward,
    /// independent of the objAmount passed to ShowFreeGemsRewardPopup. The HUD is refilled in the
    /// hide delegate.
    /// </summary>
    public void HideFreeGemsRewardPopup() {
        GameGlobals.AddReward(EnumRewards.Diamonds, ParametersManager.Instance.FreeGemsWatchAdGemReward);
        FreeGemsRewardPopup.Hide(delegate () {
            FreeGemsRewardPopup.gameObject.SetActive(false);
            HUDManager.Instance.FillHUD();
        });
    }
    #endregion

    #region Disclaimer
    Action disclaimerAccepted;
    /// <summary>
    /// Stores the callback that HideDisclaimerPopup runs once the popup has hidden.
    /// </summary>
    public void ShowDisclaimerPopup(Action callback) {
        disclaimerAccepted = callback;

        DisclaimerPopup.gameObject.SetActive(true);
        DisclaimerText.text = Localization.instance.Get("ID_DISCLAIMER_DESC_ANDROID");
        DisclaimerPopup.Show();
    }

    /// <summary>
    /// WasDisclaimerAccepted is set immediately, not inside the hide delegate.
    /// </summary>
    public void HideDisclaimerPopup() {
        ParametersManager.Instance.WasDisclaimerAccepted = true;
        DisclaimerPopup.Hide(delegate () {
            DisclaimerPopup.gameObject.SetActive(false);

            if (disclaimerAccepted != null) {
                disclaimerAccepted();
            }
        });
    }
    #region Disclaimer Buttons
    /// <summary>
    /// Each button passes its localized paragraphs in order: two for privacy, seven for the terms
    /// of use, four for the EULA.
    /// </summary>
    public void PrivacyBtnClicked() {
        ShowSpecificDisclaimerPopup(new string[] { Localization.instance.Get("ID_DISCLAIMER_PRIVACY"), Localization.instance.Get("ID_DISCLAIMER_PRIVACY_2") });
    }

    public void TOUBtnClicked() {
        ShowSpecificDisclaimerPopup(new string[] { Localization.instance.Get("ID_DISCLAIMER_TOU"), Localization.instance.Get("ID_DISCLAIMER_TOU_2"),
            Localization.instance.Get("ID_DISCLAIMER_TOU_3"), Localization.instance.Get("ID_DISCLAIMER_TOU_4"), Localization.instance.Get("ID_DISCLAIMER_TOU_5"), Localization.instance.Get("ID_DISCLAIMER_TOU_6"), Localization.instance.Get("ID_DISCLAIMER_TOU_7") });

    }


    public void EULABtnClicked() {
        ShowSpecificDisclaimerPopup(new string[] { Localization.instance.Get("ID_DISCLAIMER_EULA"), Localization.instance.Get("ID_DISCLAIMER_EULA_2"), Localization.instance.Get("ID_DISCLAIMER_EULA_3"), Localization.instance.Get("ID_DISCLAIMER_EULA_4") });
    }
    #endregion
    #endregion

    #region Specific Disclaimers
    /// <summary>
    /// Works in two phases; text must not have more entries than SpecificDisclaimerText. Before
    /// Show, meshes beyond text.Length are cleared, each paragraph is written, and the scroll
    /// returns to the top. In the Show delegate, the used meshes are reactivated and stacked, and
    /// the scroll length becomes the measured content minus 30.
    /// </summary>
    public void ShowSpecificDisclaimerPopup(string[] text) {
        for (int i = text.Length; i < SpecificDisclaimerText.Length; i++) {
            SpecificDisclaimerText[i].text = string.Empty;
        }

        for (int i = 0; i < text.Length; i++) {
            SpecificDisclaimerText[i].text = text[i];
        }

        SpecificDisclaimerSrollableArea.Value = 0f;
        SpecificDisclaimerPopup.gameObject.SetActive(true);

        // Starts at index 1, so mesh 0 stays active at its scene position and anchors the
        // stacking; every other mesh is hidden and reset to y 0 until the show finishes.
        for (int i = 1; i < SpecificDisclaimerText.Length; i++) {

            SpecificDisclaimerText[i].gameObject.SetActive(false);

            Vector3 tempPos = SpecificDisclaimerText[i].gameObject.transform.localPosition;
            tempPos.y = 0f;
            SpecificDisclaimerText[i].gameObject.transform.localPosition = tempPos;
        }

        SpecificDisclaimerPopup.Show(delegate () {

            for (int i = 0; i < text.Length; i++) {
                SpecificDisclaimerText[i].gameObject.SetActive(true);
                SpecificDisclaimerText[i].text = text[i];

            }

            for (int i = 1; i < text.Length; i++) {

                Vector3 tempPos = SpecificDisclaimerText[i].gameObject.transform.localPosition;
                // Each mesh sits below the previous one by the estimated height of the previous
                // paragraph, measured with mesh i's settings. Mesh 0 at y 0 followed by a 12-unit
                // paragraph puts mesh 1 at -12, and a 20-unit second paragraph puts mesh 2 at -32.
                tempPos.y = SpecificDisclaimerText[i - 1].gameObject.transform.localPosition.y - SpecificDisclaimerText[i].GetEstimatedMeshBoundsForString(text[i - 1]).size.y;
                SpecificDisclaimerText[i].gameObject.transform.localPosition = tempPos;
            }

            SpecificDisclaimerSrollableArea.ContentLength = SpecificDisclaimerSrollableArea.MeasureContentLength() - 30f;
        });
    }

    /// <summary>
    /// All meshes are cleared at once, and the popup object is deactivated in the hide delegate.
    /// </summary>
    public void HideSpecificDisclaimerPopup() {
        for (int i = 0; i < SpecificDisclaimerText.Length; i++) {
            SpecificDisclaimerText[i].text = string.Empty;

        }

        SpecificDisclaimerPopup.Hide(delegate () {
            SpecificDisclaimerPopup.gameObject.SetActive(false);
        });
    }
    #endregion
}
