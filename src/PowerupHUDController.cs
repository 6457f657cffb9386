/*
 * Drives the power-up bar shown in menus and matches. The first Awake takes the scene-wide
 * instance. Start binds each entry of powerUpButtons to the PowerUpType with the same index, and
 * reparents two extra objects under their buttons: the magic-skill icon under slot 2 and the
 * extra-time sprite under slot 1. Presses go through UsePowerUpButtonPressed, which opens the shop
 * or a locked popup outside gameplay and spends the power-up otherwise. The extra-time animation
 * tweens the reparented sprite along a two-point world path with iTween and reports back through a
 * stored callback.
 */
using UnityEngine;
using System.Collections;

public class PowerupHUDController : MonoBehaviour
{
    public GameObject MagicSkillObject;
    public GameObject buttonsContainer;
	public tk2dBaseSprite fromOrb;
	public tk2dBaseSprite toOrb;
    
	public tk2dBaseSprite MagicSkillIcon;
	public tk2dBaseSprite MagicSkillIcon2;

    //Extra time + animation
    public tk2dBaseSprite ExtraTimePlusSprite;


//----------------------------------------------TUTORIAL-------------------------------------------

    public GameObject TutorialMask_Boost1;
    public GameObject TutorialMask_Boost2;
    public GameObject TutorialMask_Boost3;
    public GameObject TutorialMask_Boost4;
    public GameObject TutorialMask_Boost5;

//----------------------------------------------TUTORIAL-------------------------------------------
    public PowerupHUDButtonController[] powerUpButtons = new PowerupHUDButtonController[6];

    #region Instance

    private static PowerupHUDController _instance = null;
    public static PowerupHUDController Instance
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
        // Only the first instance to wake becomes Instance; later copies still run, but Instance
        // keeps pointing at the first one.
        if (_instance != null) return;
        _instance = this;
    }
	
	private void Start()
	{
        SetPowerupsButtons();
	}
    #endregion

    #region SetPotentialPowerups
    public void SetPowerupsButtons()
    {
        for(int i=0; i<powerUpButtons.Length; i++)
        {
            powerUpButtons[i].SetPowerUp((PowerUpType)i);

            if(i == 2) //Magic Skill
            {
                MagicSkillObject.SetActive(true);
                // Setting transform.parent keeps the world pose, so the local values would change.
                // Rotation and scale are saved before reparenting and written back afterwards,
                // which keeps the icon's own orientation and size under the button while its
                // position snaps to the button's origin.
                var rotation = MagicSkillObject.transform.localRotation;
                var scale = MagicSkillObject.transform.localScale;

                MagicSkillObject.transform.parent = powerUpButtons[i].gameObject.transform;
                MagicSkillObject.transform.localPosition = Vector3.zero;
                MagicSkillObject.transform.localRotation = rotation;
                MagicSkillObject.transform.localScale = scale;

                tk2dBaseSprite[] sprites = MagicSkillObject.transform.GetComponentsInChildren<tk2dBaseSprite>();
                // A locked button dims every sprite in the magic-skill icon to 0.3 in all four
                // channels, including alpha; an unlocked button resets them to opaque white.
                if (powerUpButtons[i].isLocked)
                {
                    foreach (tk2dBaseSprite sprite in sprites)
                    {
                        sprite.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
                    }
                }
                else
                {
                    foreach (tk2dBaseSprite sprite in sprites)
                    {
                        sprite.color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }


            if(i == 1) //ExtraTime
            {
                // The sprite stays hidden until ShowExtraTimePlusAnimation shows it. Parenting it
                // to button 1 makes the later reset to Vector3.zero land on that button.
                ExtraTimePlusSprite.gameObject.SetActive(false);

                ExtraTimePlusSprite.transform.parent = powerUpButtons[i].gameObject.transform;
                ExtraTimePlusSprite.transform.localPosition = Vector3.zero;
            }
        }       
    }
    #endregion
	
	#region Update
    /// <summary>
    /// Refreshes only the quantity labels; lock tinting and the slot children set up by
    /// SetPowerupsButtons are left as they are.
    /// </summary>
    public void UpdatePowerups()
    {
        for(int i=0; i<powerUpButtons.Length; i++)
        {
            powerUpButtons[i].UpdateQuantityLabel();
        }
    }
    #endregion

	#region Buttons
    public void UsePowerUpButtonPressed(int index)
    {
        // In the intro, result and map scenes a press never spends a power-up. It shows the locked
        // popup when the player's level is below unlockLevel and none are owned, and the power-up
        // shop otherwise. Example: unlockLevel 5, level 3 and quantity 0 gives the locked popup,
        // while quantity 1 at the same level opens the shop.
        switch (Application.loadedLevelName)
        {
            case "MatchIntroScene":
            case "ResultScreenScene":
            case "MapScene":
                if (PowerupsManager.Instance.GetPowerUp((PowerUpType)index).unlockLevel > XpLevelManager.Instance.Level && PowerupsManager.Instance.GetPowerUp((PowerUpType)index).quantity <= 0)
                {
                    PopupsManager.Instance.ShowPowerUpLockedPopup(PowerupsManager.Instance.GetPowerUp((PowerUpType)index).unlockLevel);
                }
                else
                {
                    HUDManager.Instance.RegisterPopup(ShopManager.Instance.HideShopPopup);
                    ShopManager.Instance.ShowShopPopup(ShopManager.ShopType.PowerupsShop);
                }
                break;

            default:
                // In any other scene, a press is ignored while the orb board reports its controls
                // as unavailable.
                if (OrbsManager.Instance.IsControlsAvailable)
                {
                    PowerupsManager.Instance.UsePowerup((PowerUpType)index);
                    
                }

                break;
        }
    }
    #endregion


    #region Availability
    public void Hide()
    {
        buttonsContainer.SetActive(false);
    }

    public void Show()
    {
        buttonsContainer.SetActive(true);
    }
	
	public void Disable()
	{
		// Disable and Enable switch every tk2dUIItem under this object, including those inside
		// buttonsContainer, without changing visibility. Hide and Show only toggle the container
		// and leave the items' enabled flags alone.
		foreach (tk2dUIItem item in transform.GetComponentsInChildren<tk2dUIItem>())
        {
			item.enabled = false;
		}
	}
	
	public void Enable()
	{
		foreach (tk2dUIItem item in transform.GetComponentsInChildren<tk2dUIItem>())
        {
			item.enabled = true;
		}
	}
	#endregion

	public void SetupMagicSkillIcon(OrbColor colorFrom, OrbColor colorTo)
	{
		// Sprite names come from the lowercased enum name, e.g. OrbColor.Red selects "red_orb", so
		// the sprite collection needs a matching name for each colour passed in.
		fromOrb.SetSprite(string.Format( "{0}_orb" , colorFrom.ToString().ToLower()));
		toOrb.SetSprite(string.Format( "{0}_orb" , colorTo.ToString().ToLower()));
		// Both orbs are put back at these fixed local positions on every call.
		var fromPosition = new Vector3(0.334023f, -0.7923832f, -0.3f);
		var toPosition = new Vector3(-0.3931f, 0.75621f, -0.35f);
		
		fromOrb.transform.localPosition = fromPosition;
		toOrb.transform.localPosition = toPosition;
	}
	
	public void SetMagicSkillIconsColor(Color color)
	{
		fromOrb.color = color;
		toOrb.color = color;
        MagicSkillIcon.color = color;
        MagicSkillIcon2.color = color;
	}

    //----------------------EXTRA TIME SUPPORT-------------------------
    System.Action ExtraTimeFinishedCallback;

    /// <summary>
    /// A second call before the tween ends replaces the stored callback, so only the latest caller
    /// is notified on completion.
    /// </summary>
    public void ShowExtraTimePlusAnimation(System.Action callback = null)
    {
        ExtraTimeFinishedCallback = callback;

        ExtraTimePlusSprite.gameObject.SetActive(true);
        ExtraTimePlusSprite.transform.localPosition = Vector3.zero;

        
        // The path starts at a fixed world point and ends at the match-progress layer's position
        // with z reduced by 10. With movetopath set, the sprite first travels from the button
        // origin set just above to the path's first point.
        Vector3[] path = new Vector3[] {new Vector3(8.2f, 8.8f, 85f), GameManager.Instance.LayerMatchProgress.transform.position + new Vector3(0f,0f,-10f)};
        // iTween looks up the oncomplete method by name on this gameObject. Renaming
        // ExtraTimePlusAnimationFinished therefore silently breaks the callback without a compile
        // error.
        Hashtable args = iTween.Hash("islocal", false, "path", path, "movetopath", true, "easetype", "linear", "time", 0.6f, "oncompletetarget", gameObject, "oncomplete", "ExtraTimePlusAnimationFinished");

        iTween.MoveTo(ExtraTimePlusSprite.gameObject, args);
    }

    private void ExtraTimePlusAnimationFinished()
    {
        // The sprite is hidden before the callback runs, so a callback that starts a new animation
        // can activate it again normally.
        ExtraTimePlusSprite.gameObject.SetActive(false);
        if (ExtraTimeFinishedCallback != null)
        {
            ExtraTimeFinishedCallback();
        }
    }

}
