/*
 * Shows one scouting pass type in the shop, with a button that either buys or uses passes. SetItem
 * records the pass type, price and currency and fills the title, price and currency icon.
 * UpdateItem then reads the owned count from ParametersManager and picks the button mode.
 * OnButtonClick passes the item to NewPlayersController to buy, or passes the pass type to use.
 * The extension methods build analytics names from the pass type and Amount.
 */
using UnityEngine;

public class NewPlayersScoutingPassItemController : MonoBehaviour
{
    public tk2dTextMesh TitleLabel;
    public tk2dTextMesh DescriptionLabel;
    public tk2dBaseSprite ActionButtonSprite;
    public tk2dBaseSprite BuyButtonCurrencyIcon;
    public tk2dTextMesh BuyButtonPriceLabel;

    public GameObject BuyButtonContent;
    public GameObject UseButtonContent;

    public tk2dTextMesh AmountLabel;

    private ButtonState buttonState;
    public int Amount;
    public ScoutingPassType scoutingPassType;
    public int Price;
    public CurrencyType priceInCurrency;

    public string Name;

    public GameObject TutorialMask;
    
    private void Start()
    {
    }

    public void SetItem(string name, string description, int price, CurrencyType currency, ScoutingPassType passType)
    {
        scoutingPassType = passType;
        priceInCurrency = currency;
        Price = price;

        Name = name;

        TitleLabel.text = name;
        
        BuyButtonPriceLabel.text = price.ToString();
        // A currency other than soft or hard leaves the icon sprite unchanged.
        if (currency == CurrencyType.soft)
        {
            BuyButtonCurrencyIcon.SetSprite("MatchResult_Icon_gold");
        }
        else if (currency == CurrencyType.hard)
        {
            BuyButtonCurrencyIcon.SetSprite("diamond_icon");
        }

        UpdateItem();
    }

    /// <summary>
    /// Re-reads the owned count. A pass type other than bronze, silver or gold keeps the previous
    /// Amount. An Amount of 0 offers buying; any positive count offers using.
    /// </summary>
    public void UpdateItem()
    {
        if (scoutingPassType == ScoutingPassType.bronze)
        {
            Amount = ParametersManager.Instance.ScoutingBronzeCurrency;
        }
        if (scoutingPassType == ScoutingPassType.silver)
        {
            Amount = ParametersManager.Instance.ScoutingSilverCurrency;
        }
        if (scoutingPassType == ScoutingPassType.gold)
        {
            Amount = ParametersManager.Instance.ScoutingGoldCurrency;
        }

        AmountLabel.text = Amount.ToString();

        if (Amount > 0)
        {
            SetButtonState(ButtonState.use);
        }
        else
        {
            SetButtonState(ButtonState.buy);
        }
    }

    public void OnButtonClick()
    {
        if (buttonState == ButtonState.buy)
        {
            // Buying passes the whole item, so the controller can read Price, priceInCurrency and
            // Name; using needs only the pass type.
            NewPlayersController.Instance.ScoutingPassBuy(this);
        }
        else if (buttonState == ButtonState.use)
        {
            NewPlayersController.Instance.ScoutingPassUse(scoutingPassType);
        }
    }

    private void SetButtonState(ButtonState state)
    {
        buttonState = state;

        // Each content object is active only when its mode matches, so exactly one of the two
        // shows.
        BuyButtonContent.SetActive(state == ButtonState.buy);
        UseButtonContent.SetActive(state == ButtonState.use);
    }

    void Update()
    {
    }

    private enum ButtonState
    {
        use,
        buy
    }
}

public static class NewPlayersScoutingPassItemControllerExtension
{
    /// <summary>
    /// The name depends on Amount, the owned count from UpdateItem. Silver or gold with exactly 1
    /// gets the singular name, and any other count, including 0 or 3, gets the PACK name. Bronze
    /// has one name, and an unlisted type returns an empty string.
    /// </summary>
    public static string GetAnalyticsName(this NewPlayersScoutingPassItemController newPlayersScoutingPassItemController)
    {
        switch (newPlayersScoutingPassItemController.scoutingPassType)
        {
            case ScoutingPassType.bronze:
                return "BRONZE SCOUT PASS";

            case ScoutingPassType.silver:
                if (newPlayersScoutingPassItemController.Amount == 1)
                {
                    return "SILVER SCOUT PASS";
                }

                return "SILVER SCOUT PASS PACK";

            case ScoutingPassType.gold:

                if (newPlayersScoutingPassItemController.Amount == 1)
                {
                    return "GOLD SCOUT PASS";
                }

                return "GOLD SCOUT PASS PACK";
   
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same mapping as GetAnalyticsName, with underscores in place of spaces.
    /// </summary>
    public static string GetAdXAnalyticsName(this NewPlayersScoutingPassItemController newPlayersScoutingPassItemController)
    {
        switch (newPlayersScoutingPassItemController.scoutingPassType)
        {
            case ScoutingPassType.bronze:
                return "BRONZE_SCOUT_PASS";

            case ScoutingPassType.silver:
                if (newPlayersScoutingPassItemController.Amount == 1)
                {
                    return "SILVER_SCOUT_PASS";
                }

                return "SILVER_SCOUT_PASS_PACK";

            case ScoutingPassType.gold:

                if (newPlayersScoutingPassItemController.Amount == 1)
                {
                    return "GOLD_SCOUT_PASS";
                }

                return "GOLD_SCOUT_PASS_PACK";

            default:
                return string.Empty;
        }
    }
}
