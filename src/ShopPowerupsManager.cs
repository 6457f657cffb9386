/*
 * Builds the hard-currency power-up shop list and handles buying from it. Start loads the item
 * prefab, creates one row per power-up, stacks the rows downward and sizes the scroll area.
 * OnBoostPriceChanged repeats the same three steps in the same order, because the layout and the
 * scroll length both read the freshly rebuilt PowerupsList. Purchases look up a row by ID or
 * power-up type, check the player's hard currency, grant one unit of the power-up, and report the
 * sale to the analytics managers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopPowerupsManager : MonoBehaviour 
{
    #region instance getter

    private static ShopPowerupsManager _instance;
    public static ShopPowerupsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion
    private PowerupShopItemController _itemPrefab;
    public tk2dUIScrollableArea PowerupsScrollableArea;

    private float _itemHeight;
    public Transform ItemsContainer;
    public Transform BottomMask;
    public Transform TopMask;

    /// <summary>
    /// ID of the row that is given away at no cost. The default of -1 matches no row, since
    /// FillItems assigns IDs 0 to 4.
    /// </summary>
    public static int FreeBoost = -1;

    public List<PowerupShopItemController> PowerupsList = new List<PowerupShopItemController>();
    
    private float _StartYPosition = 21f;
    private float _itemOffset = 6f;

    void Awake()
    {
        // The first instance to wake keeps the static slot, and later ones are ignored.
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

	// Use this for initialization
    void Start()
    {
        Init();
    }

    private void Init()
    {
        _itemPrefab = Resources.Load<PowerupShopItemController>(string.Format("Prefabs/ShopsPackages/PowerupShopItem"));
        
        // Row height in local units, taken from the prefab's background size, drives both the row
        // spacing and the content length.
        _itemHeight = (_itemPrefab.Background.dimensions * 0.03125f).y;

        FillItems();

        SortItems();
        CalculateContentLength();
    }

    public void OnBoostPriceChanged()
    {
        FillItems();
        SortItems();
        CalculateContentLength();
    }

    private void FillItems()
    {
        // Destroys the rows from any earlier fill so that a rebuild does not leave duplicate rows
        // behind.
        foreach (PowerupShopItemController item in PowerupsList)
        {
            Destroy(item.gameObject);
        }

        PowerupsList.Clear();

        // Each PowerUpType value from 0 to 4 gets one row, and its colour is the next PackageColor
        // value (i + 1).
        for (int i = 0; i < 5; i++)
        {
            PowerUp p = PowerupsManager.Instance.GetPowerUp((PowerUpType)i);
            SetItem(i, p.name, p.description, p.price, p.type, (PackageColor)(i + 1));
        }
    }

    private void SetItem(int id,string name, string description, int price, PowerUpType type, PackageColor color)
    {
        PowerupShopItemController item = CreatePackage();
        item.SetItem(id, name, description, price, type, color);
        PowerupsList.Add(item);
    }

    private PowerupShopItemController CreatePackage()
    {
        PowerupShopItemController powerupShopItemController = Instantiate(_itemPrefab) as PowerupShopItemController;
        powerupShopItemController.transform.parent = ItemsContainer;
        powerupShopItemController.transform.position = Vector3.zero;
        powerupShopItemController.transform.localScale = Vector3.one;

        return powerupShopItemController;
    }

    private void SortItems()
    {
        float yPos = _StartYPosition;

        // Rows go top-down from y = 21. For example, with a height of 10 and an offset of 6, they
        // sit at 21, 5, -11 and so on.
        for (int i = 0; i < PowerupsList.Count; i++)
        {
            PowerupsList[i].transform.localPosition = new Vector3(0, yPos, 0);
            yPos -= _itemHeight + _itemOffset;
        }
    }

    public void CalculateContentLength()
    {
        float dif = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);

        // The total stacked height plus a margin of 5. For example, 5 rows of height 10 with an
        // offset of 6 give 85.
        float contentLength = PowerupsList.Count * _itemHeight + PowerupsList.Count * _itemOffset + 5;

        // The scroll length is only the part that overflows the space between the masks. With 85
        // against a gap of 40 it is 45, and it is 0 when everything fits.
        PowerupsScrollableArea.ContentLength = dif > contentLength ? 0 : Mathf.Abs(dif - contentLength);
    }

    public void UpdateDescription(PowerUpType powerup)
    {
        for (int i = 0; i < PowerupsList.Count; i++)
        {
            if (PowerupsList[i].powerUpType == powerup)
            {
                PowerupsList[i].UpdateDescription(PowerupsManager.Instance.GetPowerUp(powerup).description);
                break;
            }
        }
    }

    public void BuyPowerup(int packageID)
    {
        for (int i = 0; i < PowerupsList.Count; i++)
        {
            if (PowerupsList[i].ID == packageID)
            {
                // Matching FreeBoost forces the price to 0, which _Buy treats as a free grant.
                _Buy(PowerupsList[i], FreeBoost == packageID ? 0 : PowerupsList[i].Price); // if the item is the free boost, give it for free
                break;
            }
        }
    }

    public void BuyPowerUp(PowerUpType powerUp, int price)
    {
        for (int i = 0; i < PowerupsList.Count; i++)
        {
            if (PowerupsList[i].powerUpType == powerUp)
            {
                _Buy(PowerupsList[i], price);
                break;
            }
        }
    }

    private void _Buy(PowerupShopItemController package, int price = -1)
    {
        // A negative price, including the -1 default, means the row's own Price is used.
        if (price < 0)
        {
            price = package.Price;
        }
        // Check the players hard currency
        if (price <= ParametersManager.Instance.HardCurrency)
        {
            // Free grants add one unit without charging, without a popup and without analytics.
            if (price <= 0)
            {
                PowerupsManager.Instance.GetPowerUp(package.powerUpType).Buy(1);
            }
            else
            {
                ParametersManager.Instance.DecreaseHardCurrency(package.Price);
                PopupsManager.Instance.ShowPurchaseStatusPopup(true, package.PowerUpName);

                PowerupsManager.Instance.GetPowerUp(package.powerUpType).Buy(1);

                VaultManager.Instance.ItemBought(package.powerUpType.GetAnalyticsName(), "N/a", package.Price, 0, false, ParametersManager.Instance.TotalItems == 0);
                FlurryUnityManager.Instance.ItemBought(package.powerUpType.GetAnalyticsName());
                AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + package.powerUpType.GetAdXAnalyticsName(), package.Price.ToString(), CurrencyType.hard.GetAppsFlyerName());
                SwrveManager.Instance.ReportPurchase(package.powerUpType.GetAnalyticsName(), package.Price, CurrencyType.hard.GetAnalyticsName(), 1);


                ParametersManager.Instance.IncreaseTotalItemsHC();
                // The in-match counter only moves while a GameManager instance exists.
                if (GameManager.Instance != null)
                {
                    PowerupsManager.Instance.GetPowerUp(package.powerUpType).boughtDuringCurrentMatch++;
                }
            }
        }
        else
        {
            // The popup is passed the shortfall, and the date and item of the failed purchase are
            // stored.
            PopupsManager.Instance.ShowNoEnoughMoneyPopup(package.Price - ParametersManager.Instance.HardCurrency);
            ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
            ParametersManager.Instance.LastNotEnoughHCItem = package.powerUpType.GetAnalyticsName();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
