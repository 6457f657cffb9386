/*
 * Fills one row of the energy shop and places it. SetItem writes the name, description and price,
 * picks the currency marker and the ticket or energy icon, moves the row to the given y and
 * activates it. BuyButtonAction passes the stored Index to ShopEnergyManager.
 */
using UnityEngine;

public class EnergyShopItemController : MonoBehaviour
{
    public tk2dSlicedSprite Background;
	public tk2dTextMesh NameLabel;
	public tk2dTextMesh DescriptionLabel;
	public tk2dTextMesh PriceLabel;
	public int ID;
	public int Index;
	public float Price;
	public tk2dSprite icon;
	public string Name;
    public tk2dBaseSprite currencyIcon;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void SetItem(int index, int id, string name, string description, float price, CurrencyType currency, float y, bool isPVP)
	{
        // The currency icon shows only for soft currency.
        currencyIcon.gameObject.SetActive(currency == CurrencyType.soft ? true : false);

        Name = name;
		Index = index;
		ID = id;
		NameLabel.text = name;
		if(DescriptionLabel.text != description)
			DescriptionLabel.text = description;

        // Real money gets a "$" prefix, so 1.99 shows as "$1.99". Other currencies show the bare
        // number.
        if (currency == CurrencyType.realMoney)
			PriceLabel.text = "$";
		else
			PriceLabel.text = string.Empty;

		PriceLabel.text += price.ToString();

		Price = price;
        
        if (isPVP)
            icon.SetSprite("shop_ticket_icon");
        else
            icon.SetSprite("shop_energy_icon");

		// Only y changes; x and z keep their current values.
		Vector3 tmpPos = gameObject.transform.localPosition;
		tmpPos.y = y;
		gameObject.transform.localPosition = tmpPos;
		gameObject.SetActive(true);
	}

	void BuyButtonAction()
	{
		// The package is chosen by Index, not by ID.
		ShopEnergyManager.Instance.BuyEnergyPackage(Index);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
