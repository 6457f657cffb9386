/*
 * Drives one HUD powerup button. SetPowerUp records the type and icon, while quantity and unlock
 * level are read live from PowerupsManager on every access. CheckLockedState decides the locked
 * flag, the lock sprite and the icon tint. UpdateQuantityLabel refreshes the count, and
 * SetButonState dims or brightens the icon unless the button is locked. Init assigns the two
 * colours, so it must run before any tint is applied; SetPowerUp calls it first.
 */
using UnityEngine;

public class PowerupHUDButtonController : MonoBehaviour
{
    public tk2dSprite icon;
    public GameObject quantityParent;
    public tk2dTextMesh quantityLabel;
    //what happens is when powerup is not available (no more powerups,unlock level) to display in what way it will no longer be available
    public tk2dBaseSprite lockSprite;

    private PowerUpType powerUpType;

    private Color ActiveColor;
    private Color InActiveColor;

    public bool isLocked;

    public bool powerupReadyToUse = true;

    /// <summary>
    /// Re-queried on every read, so the label and lock check reflect the manager's current count.
    /// </summary>
    private int quantity { get { return PowerupsManager.Instance.GetPowerUp(powerUpType).quantity; } }

    private int unlockLevel { get { return PowerupsManager.Instance.GetPowerUp(powerUpType).unlockLevel; } }

    // Use this for initialization
    void Start()
    {

    }

    void Init()
    {
        ActiveColor = new Color(1, 1, 1, 1);
        InActiveColor = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        powerupReadyToUse = true;
       
    }

    public void SetPowerUp(PowerUpType _powerUpType)
    {
        Init();

        if (powerupReadyToUse )
            
        {
            powerUpType = _powerUpType;

            if (_powerUpType == PowerUpType.MagicSkill)
            {
                // MagicSkill hides this icon's renderer; its icon colours are set through
                // PowerupHUDController in SetButonState.
                icon.renderer.enabled = false;
            }
            else
            {
                icon.SetSprite(_powerUpType.ToString());
            }

            UpdateQuantityLabel();
        }

        CheckLockedState();
    }

    public void UpdateQuantityLabel()
    {
        CheckLockedState();

        quantityLabel.text = quantity.ToString();
        quantityParent.SetActive(!isLocked);
    }

    private void CheckLockedState(bool colorChange = true)
    {
        bool _isLocked = false;

        // in case player has 0 powerups and its level is not high enough to get powerup
        if (unlockLevel > XpLevelManager.Instance.Level && quantity <= 0) 
        {
            _isLocked = true;
            lockSprite.gameObject.SetActive(true);
            if (colorChange)
            {
                icon.color = InActiveColor;
           }

        }

        else
        {
            if (colorChange)
            {
                // The tint is left unchanged for Whistle when the pitch position is 0 or a free
                // kick is available, and for RedCard at pitch position 5.
                if (!(powerUpType == PowerUpType.Whistle && GameManager.Instance != null && (GameManager.Instance.CurrentPitchPosition == 0 || GameManager.Instance.PitchAnimationController.IsFreeKickAvailable))
                    && !(powerUpType == PowerUpType.RedCard && GameManager.Instance != null && GameManager.Instance.CurrentPitchPosition == 5))
                {
                    icon.color = ActiveColor;
                }
            }
            lockSprite.gameObject.SetActive(false);
            _isLocked = false;
        }
        isLocked = _isLocked;
    }

    public void SetButonState(bool isAvailable)
    {
        // Passing false keeps the lock check from overwriting the tint chosen below. A locked
        // button ignores isAvailable.
        CheckLockedState(false);

        if (isLocked)
            return;
        powerupReadyToUse = isAvailable;

        icon.color = isAvailable ? ActiveColor : InActiveColor;

        if (powerUpType == PowerUpType.MagicSkill)
        {
            PowerupHUDController.Instance.SetMagicSkillIconsColor(isAvailable ? ActiveColor : InActiveColor);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
