/*
 * Runs the squad management popup: showing and hiding it, switching or buying formation slots
 * ("team configs"), auto-picking a whole team or one player, and opening the player detail and
 * swap panels. Initialize is the shared refresh. It rebuilds tab states from FormationManager,
 * resets the detail panel, reinitializes stats and field, resets the bottom panels and refreshes
 * the slot price and capacity bar. Actions that change a formation call Initialize afterwards.
 * Loaded clothing and collection data is unloaded before formations change and after the popup
 * hides, and the tutorial is notified on show and hide.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SquadController : MonoBehaviour
{
    public PopupController Popup;

    /// <summary>
    /// Button index equals formation index, which is how Initialize and TeamConfigClick compare it
    /// with SelectedFormation and NumberOfFormations.
    /// </summary>
    public TeamConfigButton[] TeamConfigButtons;
    public TeamConfigStatsController StatsController;
    public PlayerDetailsUIController PlayerDetails;
    public SquadMiniPortraitsController FieldController;
    public SquadSwapPlayersController SwapPlayersController;

    public GameObject BottomContent;
    public GameObject ButtomContentPickBestPlayer;
    public GameObject BuyTeamConfigContent;
    public GameObject MainSquadScreen;

    public tk2dTextMesh teamConfigSlotPriceLabel;

    /// <summary>
    /// Indexed by tab index minus one, so entry 0 is the preview for tab 1.
    /// </summary>
    public GameObject[] TeamConfigFormationsBehind;

    public GameObject TutorialMask_AutoPick;
    public TutorialShineAnimationController TutorialShineAutoPick;

    public GameObject TutorialMask_Close;

    public SquadCapacityProgressBarController SquadCapacityProgressBar;

    /// <summary>
    /// The swap candidate currently picked in the swap list; ToggleSwapItemSelected sets it, and
    /// null means none.
    /// </summary>
    public SwapPlayerDetailsUIController SquadSwapPlayerDetailsSelectedItem;

    void Start() { 

    }

    void Update() { }

    public void ShowMainScreen(bool show)
    {
        MainSquadScreen.SetActive(show);
    }

    public void ShowSquad(Action callback = null)
    {
  
        BottomContent.SetActive(true);

        // The detail and swap panels stay off during the popup's show animation and are re-enabled
        // in its completion callback, before the caller's callback runs.
        PlayerDetails.gameObject.SetActive(false);
        SwapPlayersController.gameObject.SetActive(false);
        
        Initialize();

        Popup.Show(() =>
        {
            PlayerDetails.gameObject.SetActive(true);
            SwapPlayersController.gameObject.SetActive(true);

            if (callback != null)
            {
                callback();
            }
        });

        // The tutorial is notified as soon as showing starts, not when the animation ends.
        TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.ShowSquadManagementPopup);
    }

    public void Hide()
    {
        PlayerDetails.gameObject.SetActive(false);
        SwapPlayersController.gameObject.SetActive(false);
        // Collection data is unloaded only after the hide animation completes, so the content
        // stays intact while it animates out.
        Popup.Hide(() =>
        {
            UnloadAllCollectionData();
        });

        
        if (HUDManager.Instance.IsTopHUDVisible == false) {
            HUDManager.Instance.ShowTopHUDWithAnimation();
        }

        TutorialManager.Instance.NotifyTutorialStep(TutorialStepCondition.HideSquadManagementPopup);
    }


    public void Initialize()
    {
        for (int i = 0; i < TeamConfigButtons.Length; ++i)
        {
            // The selected formation wins first; otherwise locked slots are Disabled. Example with
            // 2 formations, selection 1 and 4 buttons: Inactive, Active, Disabled, Disabled.
            TeamConfigButtons[i].SetState(FormationManager.Instance.SelectedFormation == i ? TeamConfigButtonState.Active : 
                FormationManager.Instance.NumberOfFormations <= i? TeamConfigButtonState.Disabled : TeamConfigButtonState.Inactive);
        }

        PlayerDetails.Reset();

        StatsController.Initialize();
        FieldController.Initialize();

        BottomContent.SetActive(true);
        BuyTeamConfigContent.SetActive(false);
        ButtomContentPickBestPlayer.SetActive(false);

        // The price shown is for the next slot, indexed by the current formation count, so
        // TeamConfigSlotPrice must have more entries than NumberOfFormations.
        teamConfigSlotPriceLabel.text = ParametersManager.Instance.TeamConfigSlotPrice[FormationManager.Instance.NumberOfFormations].ToString();

        SquadCapacityProgressBar.SetSquadCapacity();
    }

    /// <summary>
    /// Branches on the clicked tab's state. An Inactive tab switches formation and refreshes. A
    /// Disabled (locked) tab shows the buy panel with a preview of that formation. An Active tab
    /// only closes the buy panel.
    /// </summary>
    public void TeamConfigClick(int index)
    {
        teamConfigSlotPriceLabel.text = ParametersManager.Instance.TeamConfigSlotPrice[FormationManager.Instance.NumberOfFormations].ToString();

        if (TeamConfigButtons[index].State == TeamConfigButtonState.Inactive)
        {
            UnloadAllCollectionData();
            BuyTeamConfigContent.SetActive(false);
            FormationManager.Instance.SelectFormation(index);
            Initialize();
        }
        else if (TeamConfigButtons[index].State == TeamConfigButtonState.Disabled)
        {
            UnloadAllCollectionData();

            BuyTeamConfigContent.SetActive(true);

            for (int i = 0; i < TeamConfigFormationsBehind.Length; ++i)
            {                
                TeamConfigFormationsBehind[i].SetActive(false);
            }
           
            // activate the 3D formation in the back for the desired formation
            TeamConfigFormationsBehind[index - 1].SetActive(true);

            StatsController.Clear();
            FieldController.Clear();

            for (int i = 0; i < TeamConfigButtons.Length; ++i)
            {
                // Both branches that are not Disabled give Inactive, so every unlocked tab,
                // including the selected one, becomes Inactive. Clicking the selected tab then
                // takes the Inactive branch and leaves the buy preview.
                TeamConfigButtons[i].SetState(FormationManager.Instance.SelectedFormation == i ? TeamConfigButtonState.Inactive :
                    FormationManager.Instance.NumberOfFormations <= i ? TeamConfigButtonState.Disabled : TeamConfigButtonState.Inactive);
            }

            // Marks the clicked locked tab as the visible current tab without changing its stored
            // Disabled state.
            TeamConfigButtons[index].SetTabAsActive();
        }
        else if (TeamConfigButtons[index].State == TeamConfigButtonState.Active)
        {
            BuyTeamConfigContent.SetActive(false);
        }
    }

    public void CloseButtonClick() {       
        // Closing also re-checks achievements and sends the current formation to the server.
        HUDManager.Instance.HidePopup();
        AchievementsManager.Instance.HandleAchievementsAfterSquadUpdate();
        NetworkManagerUnity.Instance.UpdateCurrentProfileFormation();
    }

    public void UnloadAllCollectionData()
    {
        FieldController.UnloadAllCollectionData();
        // Skeleton clothes are unloaded only when the detail panel has an entity loaded.
        if (PlayerDetails != null && PlayerDetails.entity != null)
        {
            PlayerDetails.SkeletonMale.UnloadClothesCollectionData();
            PlayerDetails.SkeletonFemale.UnloadClothesCollectionData();
        }
    }

    /// <summary>
    /// Unloads field data but sets the detail skeleton up again from the same entity, choosing the
    /// male or female skeleton by gender; PlayerDetails.entity must not be null.
    /// </summary>
    public void UnloadAllCollectionDataOnSwap()
    {

        FieldController.UnloadAllCollectionData();
        if (PlayerDetails.entity.Gender == GenderType.Male)
        {
            PlayerDetails.SkeletonMale.SetupFromEntity(PlayerDetails.entity, true);
        }
        else
        {       
            PlayerDetails.SkeletonFemale.SetupFromEntity(PlayerDetails.entity, true);
        }

    }

    public void AutoPickBestTeamClick()
    {
        // Unloads before the formation is replaced so the old players' data is not left loaded;
        // the save and reinitialize must both precede Initialize for the UI to show the new team.
        UnloadAllCollectionData();

        string newFormation = FormationManager.Instance.AutoPickBestTeam();

        FormationManager.Instance.SaveFormation(newFormation);
        FormationManager.Instance.ReinitializeFormationManager();

        Initialize();      
    }

    PlayerStats teamconfigBestPitchPosition()
    {


        // PitchPosition.Count acts as "no line found". The loop keeps the last line, in dictionary
        // order, that holds more than one player.
        PitchPosition noPlayersPosition = PitchPosition.Count;

        foreach (KeyValuePair<PitchPosition, List<PlayerEntity>> line in FormationManager.Instance.GetSelectedFormation.Players)
        {
            if (line.Value.Count > 1)
            {
                noPlayersPosition = line.Key;
            }
        }

        if (noPlayersPosition != PitchPosition.Count)
        {
            return GameGlobals.PitchPositionToBestValuableStat(noPlayersPosition);
        }
        else
        {
            // With no such line, the stat follows the selected formation index 0 to 3. Any other
            // index falls through to PlayerStats.Count, for example index 4.
            switch (FormationManager.Instance.SelectedFormation)
            {
                case 0:
                    {
                        {

                            return PlayerStats.Defense;
                        }
                    }
                case 1:
                    {

                        return PlayerStats.MidFieldDefense;
                    }
                case 2:
                    {
                        return PlayerStats.MidFieldOffense;
                    }
                case 3:
                    {
                        return PlayerStats.Offense;
                    }

            }
        }

        return PlayerStats.Count;

    }

  
    public void AutoPickBestPlayerClick()
    {
        // The selected position is used as a PitchPosition and mapped to the stat that ranks
        // players for it.
        int selectedPitchPosition = SwapPlayersController.SelectedPitchPositionPlayer;

        PlayerEntity entity = null;
        int index = 0;

        foreach (KeyValuePair<int, PlayerEntity> swapPlayers in FormationManager.Instance.GlobalInventory)
        {
            // Keeps the highest value of that stat among inventory players whose value is above 0
            // and who are not in the selected formation. The comparison is strict, so on a tie the
            // first player enumerated wins.
            if ((entity == null ||
                swapPlayers.Value.Stats[GameGlobals.PitchPositionToBestValuableStat((PitchPosition)selectedPitchPosition)] > entity.Stats[GameGlobals.PitchPositionToBestValuableStat((PitchPosition)selectedPitchPosition)]) &&
                    swapPlayers.Value.Stats[GameGlobals.PitchPositionToBestValuableStat((PitchPosition)selectedPitchPosition)] > 0)
            {
                if (!PlayerIsInSelectedFormation(swapPlayers.Value))
                {
                    entity = swapPlayers.Value;
                    index = swapPlayers.Key;
                }              
            }
        }

        if (entity != null)
        {
            // The slot index is 5 + position - 1; for example, position 2 writes slot 6. The
            // formation is only changed if a candidate was found.
            FormationManager.Instance.ChangePlayerInFormation(FormationManager.Instance.SelectedFormation, 5 + selectedPitchPosition - 1,  index);
            FormationManager.Instance.ReinitializeFormationManager();
        }

        // The swap panel hides either way, and the screen is refreshed after its animation.
        SwapPlayersController.Hide(() =>
        {
            Initialize();  
        });
    }

    /// <summary>
    /// Compares DataID, so an entity counts as already placed even if the formation holds a
    /// different object with the same data.
    /// </summary>
    private bool PlayerIsInSelectedFormation(PlayerEntity entity) {
        foreach (KeyValuePair<PitchPosition, List<PlayerEntity>> line in FormationManager.Instance.GetSelectedFormation.Players)
        {
            foreach (PlayerEntity item in line.Value) {
                if (item.DataID == entity.DataID) {
                    return true;
                }
            }
        }

        return false;
    }
        
    public void BuyNewTeamConfigSlot()
    {
        int price = ParametersManager.Instance.TeamConfigSlotPrice[FormationManager.Instance.NumberOfFormations];

        // An exactly equal balance is enough to buy.
        if (price <= ParametersManager.Instance.HardCurrency)
        {
            ParametersManager.Instance.DecreaseHardCurrency(price);
            FormationManager.Instance.UnlockNewEmptyConfigFormationSlot();
            // The newly unlocked slot is the last one, so it is selected and then filled by
            // auto-pick.
            FormationManager.Instance.SelectFormation(FormationManager.Instance.NumberOfFormations - 1);
            AutoPickBestTeamClick();

            // Vault Stats
            VaultManager.Instance.ItemBought("TEAM CONFIG UNLOCK", "N/a", price, 0, false, ParametersManager.Instance.TotalItemsHC == 0, 0, string.Empty);
            FlurryUnityManager.Instance.ItemBought("TEAM CONFIG UNLOCK");
            AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_TEAM_CONFIG_UNLOCK", price.ToString(), CurrencyType.hard.GetAppsFlyerName());

            SwrveManager.Instance.ReportPurchase("TEAM CONFIG UNLOCK", price, CurrencyType.hard.GetAnalyticsName(), 1);
            // TotalItemsHC is read for the Vault report before this increment, so the flag passed
            // is true only when no hard-currency item had been counted before this one.
            ParametersManager.Instance.IncreaseTotalItemsHC();
        }
        else
        {
            // Passes the shortfall; for example, a price of 50 with 30 hard currency asks for 20.
            // The time and item name of the failed purchase are also recorded.
            PopupsManager.Instance.ShowNoEnoughMoneyPopup(price - ParametersManager.Instance.HardCurrency);
            ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
            ParametersManager.Instance.LastNotEnoughHCItem = "TEAM CONFIG UNLOCK";
        }
    }

    public void ShowPlayerDetails(PlayerEntity entity, int pitchPosition, int pitchDepth, int numberOfPlayersOnLane)
    {
        // If details are already open they are hidden first, then re-initialized for the new
        // entity and shown in the hide callback; the bottom content is turned off only in this
        // branch.
        if (PlayerDetails.IsVisible)
        {
            BottomContent.SetActive(false);
            PlayerDetails.Hide(() =>
            {
                PlayerDetails.gameObject.SetActive(true);
                PlayerDetails.Initialize(entity, pitchPosition, pitchDepth, numberOfPlayersOnLane, this, false, false);
                PlayerDetails.Show(null);
            });
        }
        else
        {       
            PlayerDetails.gameObject.SetActive(true);
            PlayerDetails.Initialize(entity, pitchPosition, pitchDepth, numberOfPlayersOnLane, this, false, false);
            PlayerDetails.Show(null);
        }
    }

    public void HidePlayerDetails(Action callback = null)
    {
        // Bottom content reappears immediately, while the detail panel's hide animation runs and
        // the caller's callback waits for it.
        BottomContent.SetActive(true);
        PlayerDetails.Hide(callback);
        FieldController.ResetLastClickedObjectScale();       
    }

    public void HidePlayerDetailsClick() {
        HidePlayerDetails(null);
    }

    public void ToggleSwapItemSelected(bool selected, SwapPlayerDetailsUIController swapItem = null) {
        // Called with only false, it also clears the stored swap item through the null default.
        // Selecting shows the swap button instead of cancel, and deselecting does the reverse.
        SquadSwapPlayerDetailsSelectedItem = swapItem;
        if (selected) {
            PlayerDetails.SwapBtnGameObject.SetActive(true);
            PlayerDetails.CancelBtnGameObject.SetActive(false);
        }
        else {
            PlayerDetails.SwapBtnGameObject.SetActive(false);
            PlayerDetails.CancelBtnGameObject.SetActive(true);
        }
    }

    public void SquadCapacityBtnClicked() {
        PopupsManager.Instance.ShowExpandYourClubPopup();
    }
}
