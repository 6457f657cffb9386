/*
 * Drives the top HUD: it shows rank, XP progress, both energy counters and both currencies,
 * pulling values from the other singleton managers, and routes the HUD's button clicks to shops,
 * menus and popups. The first instance fills every label in Awake and subscribes to the currency
 * change events, so those managers must already exist by then. Energy and PVP energy are pushed in
 * from outside through SetEnergy and SetPVPEnergy. Popups are tracked one at a time through
 * LastPopupAction: RegisterPopup runs the previous close action before storing the next, so
 * opening any tracked popup closes the one before it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUDManager : MonoBehaviour {
    
    #region singleton_logic
    private static HUDManager _instance = null;

    public static HUDManager Instance {
        get { return _instance; }
    }

    void Awake() {


        // Only the first instance fills the HUD and subscribes; a later one returns without
        // touching the labels or events.
        if (_instance != null) {

            return;

        }

        _instance = this;
        _instance.FillHUD ();

        _instance.SetOnParametersChangeActions ();

    }
    #endregion

    public bool IsTopHUDVisible = true;

    public tk2dTextMesh RankLabel;
    public tk2dUIProgressBar XpProgressBar;
    public TutorialShineAnimationController TutorialGlowOnXPBar;

    public tk2dTextMesh SoftCurrencyLabel;

    public tk2dTextMesh HardCurrencyLabel;

    public tk2dTextMesh EnergyLabel;
    public tk2dTextMesh EnergyLabelFull;
    public tk2dUIProgressBar EnergyProgressBar;

    public tk2dUIProgressBar PvpEnergyProgressBar;
    public tk2dTextMesh PVPEnergyLabel;
    public tk2dTextMesh PVPEnergyLabelFull;
    public PopupController HUDMenu;
    public tk2dSlicedSprite MenuButtonSprite;

    public GameObject HUDTopContainer;

    public Texture tex;

    public tk2dBaseSprite XPBarGlow;
    public tk2dBaseSprite SoftCurrencyGlow;
    public tk2dBaseSprite HardCurrencyGlow;
    public tk2dBaseSprite VsGlow;
    public tk2dBaseSprite EnergyGlow;

    public tk2dBaseSprite energyProgressBarFill;
    public tk2dBaseSprite energyProgressBarFillEmpty;
    public tk2dSlicedSprite energySlicedBG;
    public tk2dBaseSprite energyPlus;

    public tk2dBaseSprite energyPvpProgressBarFill;
    public tk2dBaseSprite energyPvpProgressBarFillEmpty;
    public tk2dSlicedSprite energyPvpSlicedBG;
    public tk2dBaseSprite energyPvpPlus;

    public CreditsManager Credits;

    /// <summary>
    /// Close action of the popup currently open, run and replaced by RegisterPopup; null when none
    /// is tracked.
    /// </summary>
    public Action LastPopupAction;

    void OnLevelWasLoaded(int level){

        // Cleared on scene load without being invoked, so a popup from the previous scene is not
        // closed by the next RegisterPopup.
        LastPopupAction = null;

        XPBarGlow.gameObject.SetActive(false);
        SoftCurrencyGlow.gameObject.SetActive(false);
        HardCurrencyGlow.gameObject.SetActive(false);
        VsGlow.gameObject.SetActive(false);
    }

    #region Unity functions
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
    #endregion

    void ChangeHUDSize(){



    }
	
    public void FillHUD() {


        // Reads every displayed value from its manager once; later changes arrive through the
        // setters, and for currencies through the events wired in SetOnParametersChangeActions.
        SetXpProgress();
        SetLevel(XpLevelManager.Instance.Level);
        SetEnergy(EnergyManager.Instance.Energy);
        SetPVPEnergy(PvpEnergyManager.Instance.PVPEnergy);
        SetSoftCurrency(ParametersManager.Instance.SoftCurrency);
        SetHardCurrency(ParametersManager.Instance.HardCurrency);


    }

    private void SetOnParametersChangeActions() {
        // These are static events, so the handlers are attached to the class rather than to one
        // ParametersManager object; each handler rereads the value from the current Instance.
        ParametersManager.HardCurrencyOnChange += OnHardCurrencyChange;
        ParametersManager.SoftCurrencyOnChange += OnSoftCurrencyChange;
    }

    private void OnHardCurrencyChange() {
        SetHardCurrency(ParametersManager.Instance.HardCurrency);
    }

    private void OnSoftCurrencyChange() {
        SetSoftCurrency(ParametersManager.Instance.SoftCurrency);
    }
        

    public void SetXpProgress(){
        XpProgressBar.Value = XpLevelManager.Instance.Progress;
    }


    public void SetLevel(int level) {
        RankLabel.text = level.ToString();
    }

    public void SetEnergy(int energy) {

        // Once energy is increased the plus icon is hidden and the bar is enlarged to 1.8 scale
        // with a 164 by 90 background; the block only sets fixed values, so running it again
        // changes nothing further.
        if (EnergyManager.Instance.IsEnergyIncreased ()) {

            energyPlus.gameObject.SetActive(false);

            energyProgressBarFill.scale = new Vector3 (1.8f, 1.8f, 1.8f);
            energyProgressBarFillEmpty.scale = new Vector3(1.8f, 1.8f, 1.8f);

            energySlicedBG.dimensions = new Vector2(164, 90);
        }

        EnergyLabel.text = String.Format (energy.ToString ());

        // The timer and the bar read EnergyManager directly, not the energy argument.
        SetTimeToNextEnergy();
        UpdateEnergyBar();
    }

    void UpdateEnergyBar(){
        // Float division gives the fill fraction, e.g. 3 of 10 energy sets 0.3; MaximumEnergy must
        // be nonzero.
        EnergyProgressBar.Value = (float)EnergyManager.Instance.Energy / (float)EnergyManager.Instance.MaximumEnergy;

    }

 
    
    public void SetTimeToNextEnergy() {
        // At or above the maximum no refill is pending, so the timer text is blanked.
        if (EnergyManager.Instance.Energy >= EnergyManager.Instance.MaximumEnergy) {
            EnergyLabelFull.text = string.Empty;
        } else {
            // The cast applies to the returned time before dividing, so whole seconds are split:
            // 125 gives 2 and 5, shown as 02:05 through the D2 formats.
            int minutes = (int) EnergyManager.Instance.GetTimeToNextEnergy() / 60;
            int seconds = (int) EnergyManager.Instance.GetTimeToNextEnergy() % 60;
            EnergyLabelFull.text = string.Format( "{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
        }
    }

    public void SetPVPEnergy(int energy) {

        if (PvpEnergyManager.Instance.IsPVPEnergyIncreased ()) {

            energyPvpPlus.gameObject.SetActive(false);

            energyPvpProgressBarFill.scale = new Vector3 (1.8f, 1.8f, 1.8f);
            energyPvpProgressBarFillEmpty.scale = new Vector3(1.8f, 1.8f, 1.8f);

            // Same resize as the energy bar, but with a 157 by 57 background.
            energyPvpSlicedBG.dimensions = new Vector2(157, 57);
        }
        // Shows current over maximum, e.g. 3/5.
        PVPEnergyLabel.text = string.Format("{0}/{1}",energy.ToString(),PvpEnergyManager.Instance.MaxPVPEnergy);

        // The first branch does nothing and the second switches the label off whenever it is
        // active, so this method can hide PVPEnergyLabelFull but never shows it.
        if (energy>=PvpEnergyManager.Instance.MaxPVPEnergy && !PVPEnergyLabelFull.gameObject.activeSelf)
		{
			
		}else if (PVPEnergyLabelFull.gameObject.activeSelf){
            PVPEnergyLabelFull.gameObject.SetActive(false);
        }

        UpdatePvpEnergyBar();
    }

    void UpdatePvpEnergyBar(){
        // Same fraction as UpdateEnergyBar, read from PvpEnergyManager rather than from the
        // argument.
        PvpEnergyProgressBar.Value = (float)PvpEnergyManager.Instance.PVPEnergy / (float)PvpEnergyManager.Instance.MaxPVPEnergy;

    }

    public void SetSoftCurrency(int currency) {
       
        SoftCurrencyLabel.text = currency.ToString();
        
    }

    public void SetHardCurrency(int currency) {
        
        HardCurrencyLabel.text = currency.ToString();
        
    }

    public void MenuClick() {
        // Registering first runs the previous popup's close action, so whatever was open closes
        // before the menu appears.
        RegisterPopup (() => this.HideMenu ());

        HUDMenu.Show();
    }

    public void HardCurrencyShopClick() {
        // The tutorial can lock the top bar shop buttons; while locked the click does nothing and
        // no popup is registered.
        if (!TutorialManager.Instance.TopBarButtonsAvailable) {
            return;
        }
        RegisterPopup (this.CloseShopPopup);

        ShopManager.Instance.ShowShopPopup (ShopManager.ShopType.MoneyShop);
    }

    public void EnergyClick() {

        if (!TutorialManager.Instance.TopBarButtonsAvailable) {
            return;
        }
        RegisterPopup (this.CloseShopPopup);

        ShopManager.Instance.ShowShopPopup (ShopManager.ShopType.EnergyShop);

    }

    public void SquadButtonClick() {
        // HidePopup runs in every case, so the previous popup closes even when the current scene
        // manager is not a MapMenuManager and nothing new opens.
        HidePopup ();
        if (GameGlobals.CurrentManager is MapMenuManager) {
            ((MapMenuManager)GameGlobals.CurrentManager).Squad.ShowSquad();
        }
    }

    public void NewPlayersButtonClick() {
        HidePopup ();
        if (GameGlobals.CurrentManager is MapMenuManager) {
            ((MapMenuManager)GameGlobals.CurrentManager).NewPlayers.Show();
        }
    }

    public void MatchesButtonClick() {
        HidePopup ();
        // The tracked popup is closed before the scene change.
        SceneChangeManager.LoadLevel ("MapScene");
    }

    public void ScoutingButtonClick() {
        // The scouting and store buttons are not gated by the tutorial flag, unlike the currency
        // and energy buttons.
        RegisterPopup (this.CloseShopPopup);

        ShopManager.Instance.ShowShopPopup (ShopManager.ShopType.ScoutingPass);
    }

    public void StoreButtonClick() {
        
        RegisterPopup( this.CloseShopPopup);

        ShopManager.Instance.ShowShopPopup (ShopManager.ShopType.BundleShop);

    }

    public void OptionsButtonClick() {

        // Each of these popups registers its own manager's close action, so a later RegisterPopup
        // closes it through that manager.
        RegisterPopup (OptionsMenuManager.Instance.ClosePopupButtonAction);

        OptionsMenuManager.Instance.ShowOptionsPopup ();
    }

    public void NewsButtonClick() {

        RegisterPopup (NewsManager.Instance.Hide);
       
        NewsManager.Instance.Show ();
    }
    public void PrizesButtonCLick(){
		HidePopup ();
		Debug.LogError("TODO: Prizes button");
		// Starts a match against a randomly fetched PVP formation as soon as it arrives, with
		// false as the second StartGame argument.
		NetworkManagerUnity.Instance.GetRandomPVPFormation((Formation formation) => {
			GameGlobals.StartGame(Formation.CreateJSONFromFormation(formation.Players), false);
		});
	}

    public void HideMenu(bool immediately = false, Action callback = null) {

        // Animated hides run the callback after HUDMenu finishes; an immediate hide passes no
        // callback, so callback is not invoked on that path.
        if (!immediately) {
            HUDMenu.Hide(()=>{

                if(callback!=null){
                    callback();
                }
                
            });
        } else {
            
            HUDMenu.Hide(null, true);
        }
    }

    public void TBDButtonClick() {
       
        HidePopup ();
        
        // Unlike PrizesButtonCLick, the match starts only after the menu's hide animation has
        // completed.
        NetworkManagerUnity.Instance.GetRandomPVPFormation((Formation formation)=>{

            HUDMenu.Hide(()=> {
                
				GameGlobals.StartGame(Formation.CreateJSONFromFormation(formation.Players), false);
			});

		});

    }

    public void FacebookDuelPopup() {

        // Without a logged-in user or a loaded friend list no popup is shown.
        if (FacebookUnityManager.Instance.User == null || FacebookUnityManager.Instance.User.friendList == null) {
            return;
        }

        // Only friends with the app installed are offered; the list can be empty and is still
        // passed to the popup.
        List<FBFriend> friendListWithAppInstalled = new List<FBFriend> ();

        for (int i = 0; i < FacebookUnityManager.Instance.User.friendList.Count; i++) {
            if (FacebookUnityManager.Instance.User.friendList [i].appInstalled) {
                friendListWithAppInstalled.Add (FacebookUnityManager.Instance.User.friendList [i]);
            }
        }

        FacebookDuelPopupController.Instance.SetFriendList (friendListWithAppInstalled);

        FacebookDuelPopupController.Instance.ShowPopup ();
    }

    public void CreditsButtonLCick() {
        RegisterPopup (CreditsMenuManager.Instance.ClosePopupButtonAction);
        CreditsMenuManager.Instance.ShowCreditsPopup ();
    }

    public void HelpButtonClick() {
        RegisterPopup (HelpManager.Instance.ClosePopupButtonAction);
        HelpManager.Instance.ShowHelpPopup ();

    }
    #region private_functions
    private void CloseMenuClick() {
        HideMenu ();
    }
   
    public void CloseShopPopup(){
        ShopManager.Instance.HideShopPopup ();
    }
    public void ShowHUDTopContainer(bool show) {
        // The menu button is toggled along with the container so both appear and disappear
        // together.
        HUDTopContainer.SetActive(show);
        MenuButtonSprite.gameObject.SetActive(show);
    }

    public void HidePopup() {
        // Passing null closes the tracked popup and leaves nothing tracked.
        RegisterPopup (null);

    }

    public void RegisterPopup(Action ClosePopupAction) {
        
        // Example: with the menu open (HideMenu stored), pressing the store button runs HideMenu
        // here, then CloseShopPopup is stored for the next call.
        if (LastPopupAction!=null) {
            LastPopupAction();
            
            if (GameGlobals.IsDebugBuild) {
                Debug.Log("last popup action ");
            }
        }      
        // The new action is stored even when null, which is how HidePopup clears tracking.
        LastPopupAction = ClosePopupAction;
    }
    #endregion

    public void HideTopHUDWithAnimation() {

        // The flag changes at once, before the 0.35 second tween ends; the container slides to
        // local y 10 here and ShowTopHUDWithAnimation returns it to 0.
        IsTopHUDVisible = false;
        iTween.MoveTo(HUDTopContainer, iTween.Hash("time", 0.35f, "isLocal", true, "y", 10.0f));

    }

    public void ShowTopHUDWithAnimation() {
        IsTopHUDVisible = true;
        iTween.MoveTo(HUDTopContainer, iTween.Hash("time", 0.35f, "isLocal", true, "y", 0.0f));
    }
}
