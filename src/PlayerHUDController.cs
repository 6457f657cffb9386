/*
 * Drives one side's match HUD. It writes power numbers into labels, pushes a preview damage value
 * onto the selected orbs, and previews how a move changes stamina on a progress bar, clamping the
 * fraction first. It also shows the passive-skill marker next to whichever of the three attack
 * slots carries the first current player's major stat colour. While the tutorial is unfinished, it
 * moves the tutorial mask container under that slot. The stamina preview writes to the bars of the
 * HUD controllers held by GameManager's players controller, which need not be this instance's own
 * bar.
 */
using UnityEngine;
using System;

public class PlayerHUDController : MonoBehaviour {    
    public bool IsPlayer = false;
    public tk2dTextMesh PowerLabel;
    public tk2dTextMesh SecondaryPowerLabel;
    public tk2dTextMesh ThirdPowerLabel;
    public tk2dBaseSprite PowerSprite;
    public tk2dBaseSprite SecondaryPowerSprite;
    public tk2dBaseSprite ThirdPowerSprite;
    public GameObject AttackContainer;
    public GameObject SecondaryAttackContainer;
    public GameObject ThirdAttackContainer;
    public tk2dTextMesh PowerCalculatedLabel;
    public StaminaBarController StaminaBar;
    public tk2dBaseSprite SkillBarSprite;
    public tk2dBaseSprite SecondarySkillBarSprite;
    public tk2dBaseSprite ThirdSkillBarSprite;
    public tk2dBaseSprite StatShine;
    public tk2dBaseSprite StatSecondaryShine;
    public tk2dBaseSprite StatThirdShine;
    public tk2dBaseSprite StaminaShine;    
    public DamageController DamageControllerObject;

    public GameObject PassiveSkillObjectIcon;
    public GameObject SecondaryPassiveSkillObjectIcon;
    public GameObject ThirdPassiveSkillObjectIcon;
    public PopupController PassiveSkillPopup;
    public tk2dBaseSprite PowerSkillPopupIcon;
    public tk2dTextMesh PowerSkillPopupRequirements;
    public tk2dTextMesh PowerSkillPopupDetails;

    public GameObject TutorialMaskContainer;
    public GameObject TutorialMask;
    public GameObject TutorialMaskStamina;
    public TutorialShineAnimationController TutorialSkillShine;

    private Vector3 initialPosition = Vector3.zero;

    void Start() {
        
    }
    void Update() {
        
    }

    public void SetPower(int value) {
        PowerLabel.text = value.ToString();
    }

    public void SetSecondaryPower(int value) {
        SecondaryPowerLabel.text = value.ToString();
    }

    /// <summary>
    /// Only the last selected orb receives value as its current damage, and every earlier one is
    /// reset to 0; an empty selection sets nothing. With setBar, a non-white selection previews the
    /// opponent's stamina after losing value, and white previews the player's stamina after gaining
    /// it. For example, an opponent at 80 of 100 with value 30 gives (80 - 30) / 100 = 0.5.
    /// </summary>
    public void SetCalculatedPower(int value, OrbColor color = OrbColor.Count, bool setColor = true, bool setBar = false) {
        for (int i = 0; i < OrbsManager.Instance.SelectedOrbs.Count - 1; i++) {
            OrbsManager.Instance.SelectedOrbs[i].SetCurrentDamage(0);
        }
        if (OrbsManager.Instance.SelectedOrbs.Count > 0) {
            OrbsManager.Instance.SelectedOrbs[OrbsManager.Instance.SelectedOrbs.Count - 1].SetCurrentDamage(value);
        }

        if (OrbsManager.Instance.SelectedColor != OrbColor.White && setBar) {
            float stamina = ((float)GameManager.Instance.PlayersController.OpponentCurrentStamina - (float)value) /  GameManager.Instance.PlayersController.OpponentMaxStamina;
            SetGrayStaminaPercent(stamina, true);
        } else if (OrbsManager.Instance.SelectedColor == OrbColor.White && setBar) {
            float stamina = ((float)GameManager.Instance.PlayersController.PlayerCurrentStamina + (float)value) /  GameManager.Instance.PlayersController.PlayerMaxStamina;
            SetGrayStaminaPercent(stamina, false);
        }
    }

    /// <summary>
    /// forAI picks the opponent's bar, otherwise the player's. Positive fractions below 0.15 are
    /// raised to 0.15. Values above 1 are capped, so a player at 40 of 100 gaining 70 gives 1.1,
    /// shown as 1. Zero and negative values pass through unchanged.
    /// </summary>
    public void SetGrayStaminaPercent(float percent, bool forAI = true) {
        tk2dUIProgressBar bar = forAI ? GameManager.Instance.PlayersController.CurrentOpponentHUDController.StaminaBar.ProgressBar : GameManager.Instance.PlayersController.CurrentPlayerHUDController.StaminaBar.ProgressBar;
        if (percent < 0.15f && percent > 0f) {
            percent = 0.15f;
        } 
        if (percent > 1f) {
            percent = 1f;
        }
        bar.Value = percent;
    }

    public void SetupPassiveSkillDetailsPopup (PlayerEntity entity) {
        // All three markers are hidden first, so at most one ends up shown.
        PassiveSkillObjectIcon.gameObject.SetActive(false);
        SecondaryPassiveSkillObjectIcon.gameObject.SetActive(false);
        ThirdPassiveSkillObjectIcon.gameObject.SetActive(false);

        // None and Count both mean no skill, so no marker is shown. The slot colours are compared
        // in the order primary, secondary, third against CurrentPlayers[0] rather than against
        // entity. The first match wins, and no match leaves all three hidden.
        if (entity.Skill != PlayerSkillType.None && entity.Skill !=  PlayerSkillType.Count) {
            if (GameManager.Instance.PlayersController.PlayerOrbColor == GameManager.Instance.PlayersController.CurrentPlayers[0].Entity.MajorStat.Orb) {
                PassiveSkillObjectIcon.gameObject.SetActive(true);  
                SetTutorialMaskContainerPosition(AttackContainer.transform);

            } else if (GameManager.Instance.PlayersController.PlayerSecondaryOrbColor == GameManager.Instance.PlayersController.CurrentPlayers[0].Entity.MajorStat.Orb) {
                SecondaryPassiveSkillObjectIcon.gameObject.SetActive(true);   
                SetTutorialMaskContainerPosition(SecondaryAttackContainer.transform);

            } else if (GameManager.Instance.PlayersController.PlayerThirdOrbColor == GameManager.Instance.PlayersController.CurrentPlayers[0].Entity.MajorStat.Orb) {   
                ThirdPassiveSkillObjectIcon.gameObject.SetActive(true);    
                SetTutorialMaskContainerPosition(ThirdAttackContainer.transform);

            }
        }
    }

    public void HidePassiveSkillDetails () {
        PassiveSkillObjectIcon.gameObject.SetActive(false);
        SecondaryPassiveSkillObjectIcon.gameObject.SetActive(false);
        ThirdPassiveSkillObjectIcon.gameObject.SetActive(false);
    }

    private void SetTutorialMaskContainerPosition(Transform parent) {
        // Does nothing once the tutorial is completed or when no container is assigned. Resetting
        // the local position after reparenting places the container at the attack slot's origin.
        if (TutorialMaskContainer != null && !TutorialManager.Instance.TutorialIsCompleted) {
            TutorialMaskContainer.transform.parent = parent;
            TutorialMaskContainer.transform.localPosition = Vector3.zero;
        }
    }

    public void ShowPassiveSkillDetailsPopup() {
        // The markers are refreshed for the first current player before the popups manager opens
        // the popup for that same entity.
        SetupPassiveSkillDetailsPopup(GameManager.Instance.PlayersController.CurrentPlayers[0].Entity);
        PopupsManager.Instance.ShowPassiveSkillDetailsPopup(GameManager.Instance.PlayersController.CurrentPlayers[0].Entity);
    }

    public void HidePassiveSkillDetailsPopup() {
        // The popup object is deactivated only inside the callback handed to Hide, so it stays
        // active until the hide completes.
        PassiveSkillPopup.Hide(delegate() {
            PassiveSkillPopup.gameObject.SetActive(false);
        }, false);
    }

    public void ShowTutorialMask(){
        TutorialMask.SetActive(true);
    }

    public void HideTutorialMask(){
        TutorialMask.SetActive(false);
    }

    public void ShowTutorialMaskStamina() {
        TutorialMaskStamina.SetActive(true);
    }

    public void HideTutorialMaskStamina() {
        TutorialMaskStamina.SetActive(false);
    }
}
