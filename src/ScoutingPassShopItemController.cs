/*
 * Drives one scouting-pass entry in a shop list. SetItem copies id, name, amount, price, currency
 * and pass type into public fields and fills the labels, background and currency icon.
 * BuyButtonClick passes the whole controller to ShopScoutingPassManager.BuyPass, so those fields
 * are what a purchase reads and must be set through SetItem first. The extension class turns pass
 * type and Amount into analytics names, one spelled with spaces and one with underscores.
 */
using UnityEngine;

public class ScoutingPassShopItemController : MonoBehaviour
{
    public tk2dSlicedSprite Background;
    public tk2dTextMesh descriptionLabel;
    public tk2dTextMesh nameLabel;
    public tk2dTextMesh priceLabel;
    public tk2dBaseSprite currencyIcon;

    public int Price;
    public int ID;
    public int Amount;
    public string PackageName;
    public CurrencyType currencyType;
    public ScoutingPassType scoutingPassType;

    void Start()
    {
    }

    public void SetItem(int id, string name, string description, int amount, int price, CurrencyType currency, ScoutingPassType _scoutingPassType, PackageColor color = PackageColor.PackageColorBlue)
    {
        scoutingPassType = _scoutingPassType;
        PackageName = name;
        Amount = amount;
        ID = id;
        currencyType = currency;

        nameLabel.text = name;
        Price = price;
        descriptionLabel.text = description;
        priceLabel.text = price.ToString();
        // The color's enum number is formatted to two digits, so a color with value 3 selects
        // sprite "tab_03"; that sprite name must exist in the background's collection.
        Background.SetSprite(string.Format("tab_{0}", ((int)color).ToString("D2")));

        // Currency types other than soft and hard leave the icon at whatever sprite it already
        // shows.
        if (currency == CurrencyType.soft)
        {
            currencyIcon.SetSprite("MatchResult_Icon_gold");
        }
        else if (currency == CurrencyType.hard)
        {
            currencyIcon.SetSprite("diamond_icon");
        }
    }

    public void BuyButtonClick() {
        ShopScoutingPassManager.Instance.BuyPass(this);
    }

    void Update()
    {

    }
}

public static class ScoutingPassShopItemControllerExtension
{
    /// <summary>
    /// Bronze ignores Amount. For silver and gold, exactly 1 gives the single-pass name and any
    /// other Amount, such as 5 or 0, gives the PACK name. Any other pass type yields an empty
    /// string.
    /// </summary>
    public static string GetAnalyticsName(this ScoutingPassShopItemController scoutingPassShopItemController)
    {
        switch (scoutingPassShopItemController.scoutingPassType)
        {
            case ScoutingPassType.bronze:
                return "BRONZE SCOUT PASS";
            case ScoutingPassType.silver:
                if (scoutingPassShopItemController.Amount == 1)
                {
                    return "SILVER SCOUT PASS";
                }
                return "SILVER SCOUT PASS PACK";
            case ScoutingPassType.gold:
                if (scoutingPassShopItemController.Amount == 1)
                {
                    return "GOLD SCOUT PASS";
                }
                return "GOLD SCOUT PASS PACK";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same mapping as GetAnalyticsName, with underscores in place of spaces; changes to one
    /// usually need mirroring in the other.
    /// </summary>
    public static string GetAdXAnalyticsName(this ScoutingPassShopItemController scoutingPassShopItemController)
    {
        switch (scoutingPassShopItemController.scoutingPassType)
        {
            case ScoutingPassType.bronze:
                return "BRONZE_SCOUT_PASS";
            case ScoutingPassType.silver:
                if (scoutingPassShopItemController.Amount == 1)
                {
                    return "SILVER_SCOUT_PASS";
                }
                return "SILVER_SCOUT_PASS_PACK";
            case ScoutingPassType.gold:
                if (scoutingPassShopItemController.Amount == 1)
                {
                    return "GOLD_SCOUT_PASS";
                }
                return "GOLD_SCOUT_PASS_PACK";
            default:
                return string.Empty;
        }
    }
}
