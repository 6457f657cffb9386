/*
 * Fills four scene-assigned scouting pass shop slots with localized text, prices from
 * ParametersManager and a currency type, and then handles buying them. BuyPass checks the balance
 * in the item's own currency, soft or hard. On success it deducts the price, credits scouting
 * currency of the item's tier through AddScoutingCurrency, reports the purchase to the analytics
 * managers, and bumps the matching item counter. When the balance is short, it opens the popup for
 * that currency instead.
 */
using System;
using UnityEngine;

public class ShopScoutingPassManager : MonoBehaviour 
{
    #region instance getter

    private static ShopScoutingPassManager _instance = null;
    public static ShopScoutingPassManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    public SpriteAlphaAnimator OverlayBG;
    public GameObject PlayerCardContainer;
    [HideInInspector] 
    public string OnBackButtonSceneName = "ShopScene";
    /// <summary>
    /// Slots are assigned in the inspector, and SetItems relies on every one of them being filled.
    /// </summary>
    public ScoutingPassShopItemController[] scoutingPass = new ScoutingPassShopItemController[4];

    void Awake()
    {
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

    void Start()
    {
        SetItems();
    }

    private void SetItems()
    {
        for (int i1 = 0; i1 < scoutingPass.Length; i1++)
        {
            // One empty slot aborts the whole setup, so no slot is configured and an error is
            // logged.
            if(scoutingPass[i1] == null)
            {
                Debug.LogError("scouting pass item is missing");
                return;
            }
        }

        // Single passes carry an amount of 1. Bronze is priced in soft currency, while silver and
        // gold use hard currency. Each price comes from ScoutingPassPrices at the slot's index.
        scoutingPass[0].SetItem(0, Localization.instance.Get("ID_SHOP_BRONZE_PASS_TITLE"), Localization.instance.Get("ID_SHOP_BRONZE_PASS_DESC"), 1, ParametersManager.Instance.ScoutingPassPrices[0], CurrencyType.soft, ScoutingPassType.bronze, PackageColor.PackageColorGreen);
        scoutingPass[1].SetItem(1, Localization.instance.Get("ID_SHOP_SILVER_PASS_TITLE"), Localization.instance.Get("ID_SHOP_SILVER_PASS_DESC"), 1, ParametersManager.Instance.ScoutingPassPrices[1], CurrencyType.hard, ScoutingPassType.silver, PackageColor.PackageColorYellow);
        scoutingPass[2].SetItem(2, Localization.instance.Get("ID_SHOP_GOLD_PASS_TITLE"), Localization.instance.Get("ID_SHOP_GOLD_PASS_DESC"), 1, ParametersManager.Instance.ScoutingPassPrices[2], CurrencyType.hard, ScoutingPassType.gold, PackageColor.PackageColorOrange);

        // Packs reuse the silver and gold pass types but grant 6 units each.
        scoutingPass[3].SetItem(3, Localization.instance.Get("ID_SHOP_SILVER_PACK_TITLE"), Localization.instance.Get("ID_SHOP_SILVER_PACK_DESC"), 6, ParametersManager.Instance.ScoutingPassPrices[3], CurrencyType.hard, ScoutingPassType.silver, PackageColor.PackageColorPink);
        scoutingPass[4].SetItem(4, Localization.instance.Get("ID_SHOP_GOLD_PACK_TITLE"), Localization.instance.Get("ID_SHOP_GOLD_PACK_DESC"), 6, ParametersManager.Instance.ScoutingPassPrices[4], CurrencyType.hard, ScoutingPassType.gold, PackageColor.PackageColorPurple);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void BuyPass(ScoutingPassShopItemController scoutingPass)
    {
        // Only one of the two branches can run, because an item has a single currency type.
        if(scoutingPass.currencyType == CurrencyType.soft)
        {
            if (scoutingPass.Price <= ParametersManager.Instance.SoftCurrency)
            {
                ParametersManager.Instance.DecreaseSoftCurrency(scoutingPass.Price);
                AddScoutingCurrency(scoutingPass);
                VaultManager.Instance.ItemBought(scoutingPass.GetAnalyticsName(), "N/a", 0, scoutingPass.Price, ParametersManager.Instance.TotalItems == 0, false, 0, string.Empty);
                FlurryUnityManager.Instance.ItemBought(scoutingPass.GetAnalyticsName());
                AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + scoutingPass.GetAdXAnalyticsName(), scoutingPass.Price.ToString(), CurrencyType.hard.GetAppsFlyerName());
                SwrveManager.Instance.ReportPurchase(scoutingPass.GetAnalyticsName(), scoutingPass.Price, CurrencyType.soft.GetAnalyticsName(), 1);

                ParametersManager.Instance.IncreaseTotalItemsSC();

            }
            else
            {
                // The coin popup is handed a callback that credits the scouting currency, so the
                // pass can still be granted from that popup.
                PopupsManager.Instance.ShowNoEnoughCoinsPopup(scoutingPass.Price, scoutingPass.GetAnalyticsName(), delegate () { AddScoutingCurrency(scoutingPass); });
            }
        }

        // Hard-currency items are checked against HardCurrency. A shortfall sends the missing
        // amount to the popup and records when the failure happened and for which item.
        if(scoutingPass.currencyType == CurrencyType.hard)
        {
            if (scoutingPass.Price <= ParametersManager.Instance.HardCurrency)
            {
                ParametersManager.Instance.DecreaseHardCurrency(scoutingPass.Price);
                AddScoutingCurrency(scoutingPass);

                VaultManager.Instance.ItemBought(scoutingPass.GetAnalyticsName(), "N/a", scoutingPass.Price, 0, false, ParametersManager.Instance.TotalItems == 0);
                FlurryUnityManager.Instance.ItemBought(scoutingPass.GetAnalyticsName());
                AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + scoutingPass.GetAdXAnalyticsName(), scoutingPass.Price.ToString(), CurrencyType.hard.GetAppsFlyerName());
                SwrveManager.Instance.ReportPurchase(scoutingPass.GetAnalyticsName(), scoutingPass.Price, CurrencyType.hard.GetAnalyticsName(), 1);
                ParametersManager.Instance.IncreaseTotalItemsHC();

            }
            else
            {
                PopupsManager.Instance.ShowNoEnoughMoneyPopup(scoutingPass.Price - ParametersManager.Instance.HardCurrency);

                ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
                ParametersManager.Instance.LastNotEnoughHCItem = scoutingPass.GetAnalyticsName();
            }
        }

    }

    private void AddScoutingCurrency(ScoutingPassShopItemController scoutingPass)
    {
        // Routes the item's Amount to the counter for its tier. For example, the gold pack adds 6
        // gold scouting currency.
        if(scoutingPass.scoutingPassType == ScoutingPassType.bronze)
        {
            ParametersManager.Instance.AddScoutingBronzeCurrency(scoutingPass.Amount);
        }
        if (scoutingPass.scoutingPassType == ScoutingPassType.silver)
        {
            ParametersManager.Instance.AddScoutingSilverCurrency(scoutingPass.Amount);
        }
        if (scoutingPass.scoutingPassType == ScoutingPassType.gold)
        {
            ParametersManager.Instance.AddScoutingGoldCurrency(scoutingPass.Amount);
        }
    }
}
