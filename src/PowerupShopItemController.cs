/*
 * Shows one power-up entry in the shop and gates its purchase by player level. SetItem fills the
 * labels, icon and background and stores the ID and type. Lock state compares PowerupsManager's
 * unlock level with XpLevelManager's level, both in SetItem and whenever the object is re-enabled.
 * BuyButtonAction then either buys by ID or shows the locked popup.
 */
using UnityEngine;

public class PowerupShopItemController : MonoBehaviour
{
    public tk2dSlicedSprite Background;
    public tk2dTextMesh NameLabel;
	public tk2dTextMesh DescriptionLabel;
	public tk2dTextMesh PriceLabel;
	public int ID = 0;
	public PowerUpType powerUpType;
	public string PowerUpName = null;
	public int Price = 0;
	public tk2dSprite icon;
    public tk2dBaseSprite lockSprite;


	/// <summary>
	/// Read from PowerupsManager on every use, so each lock check sees the current unlock level for
	/// powerUpType.
	/// </summary>
	private int unlockLevel
	{
		get
        {
			return PowerupsManager.Instance.GetPowerUp(powerUpType).unlockLevel;
		}
	}

    //------------------------TUTORIALS---------------------------------
    public GameObject BuyButton;
    public GameObject BuyButtonTutorial;
    public GameObject TutorialMask_Buy;

    public bool isLocked = false;

	
	#region Unity
    private void Start()
    {
		
    }

    private void OnEnable()
    {
        CheckLockedState();
    }
    public void ShowTutorialBuyButton(bool show)
    {
        BuyButton.SetActive(!show);
        BuyButtonTutorial.SetActive(show);
    }
	#endregion

	public void UpdateDescription(string description)
	{
		DescriptionLabel.text = description;
	}
	
	public void SetItem(int id, string name, string description, int price, PowerUpType type, PackageColor color = PackageColor.PackageColorBlue)
    {
		var blue = new Color(1f,1f,1f,1f);
		var grey = new Color(0.3f,0.3f,0.3f,0.3f);

		ID = id;
		NameLabel.text = name;
		
        PowerUpName = name;
		DescriptionLabel.text = description;
		PriceLabel.text = price.ToString();
		this.Price = price;
		powerUpType = type;
        icon.SetSprite("Shop_powerup_" + type.ToString());
        // The background name is the PackageColor's numeric value padded to two digits, e.g. a
        // value of 3 selects "tab_03".
        Background.SetSprite(string.Format("tab_{0}",((int)color).ToString("D2")));

        CheckLockedState();
	}

    private void CheckLockedState()
    {
        bool b = false;

        // An item is locked only when the level is strictly below the unlock level, so level 5
        // with unlockLevel 5 is open. Locked icons are darkened but stay fully opaque.
        if (unlockLevel > XpLevelManager.Instance.Level)
        {
            b = true;
            lockSprite.gameObject.SetActive(true);
            icon.color = new Color(0.3f, 0.3f, 0.3f, 1);
        }
        else
        {
            icon.color = new Color(1, 1, 1, 1);
            lockSprite.gameObject.SetActive(false);
            b = false;
        }

        isLocked = b;
    }

    /// <summary>
    /// isLocked holds the result of the last CheckLockedState. A level gained while the item stays
    /// enabled shows up only after OnEnable or SetItem runs again.
    /// </summary>
    private void BuyButtonAction()
    {
        if (!isLocked)
        {
            ShopPowerupsManager.Instance.BuyPowerup(ID);
        }
        else
        {
            PopupsManager.Instance.ShowPowerUpLockedPopup(unlockLevel);
        }
    }
    private void Update()
    {

    }
}
