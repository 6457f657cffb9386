/*
 * Fills one shop money package card and forwards a purchase to the shop manager. SetItem stores
 * the purchase identifiers, price and amount on public fields, and sets the labels, badges, icon
 * and background.
 */
using UnityEngine;

public class MoneyPackageController : MonoBehaviour {

    public ShopMoneyManager Manager;

    public tk2dSlicedSprite PackageBackground;
    public tk2dTextMesh PackageNameLabel;
    public tk2dTextMesh PackageAmountLabel;
    public tk2dSprite PackageIcon;
    public tk2dTextMesh PriceLabel;
    public GameObject BestSelling;
    public GameObject BestValue;

    public float Price;
	public string PackageName;
    public int Amount;
    public int Position;
    public string Currency;
    public string ISOCurrency;
    public int ID;
    public string IAPID;

    private void Start () {
	
	}

    public void SetItem(int id,
                        int position,
                        string iAPID,
                        string name,
                        string description,
                        float price,
                        string currency,
                        string stringPrice,
                        string isoCurrency,
                        int amount,
                        GameObject iconPrefab,
                        bool mBestSelling = false,
                        bool mBestValue = false,
                        PackageColor color = PackageColor.PackageColorBlue
                        ) {
        
        ID = id;
        Position = position;
        IAPID = iAPID;
		PackageName = name;
        // The icon name comes from the zero-based id: id 0 uses "diamond_1".
        PackageIcon.SetSprite("diamond_" + (id + 1).ToString());
		PackageNameLabel.text = name;
        Currency = currency;
        ISOCurrency = isoCurrency;
        PriceLabel.text = stringPrice.ToString();
		Price = price;
        Amount = amount;
        // The amount label shows the description string, not Amount.
        PackageAmountLabel.text = description;

        BestSelling.SetActive(mBestSelling);
        BestValue.SetActive(mBestValue);

        // The background sprite name is the colour's enum value as two digits; a value of 3 gives
        // "tab_03".
        PackageBackground.SetSprite(string.Format("tab_{0}", ((int)color).ToString("D2")));
    }

    private void BuyButtonAction()
    {
        // Sends the ID stored by SetItem, so SetItem must have run first.
        Manager.BuyPackage(ID);
    }

    void Update () {
	
	}
}
