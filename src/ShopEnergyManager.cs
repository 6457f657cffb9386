/*
 * Runs the energy shop card, which offers refills and higher caps for normal and PVP energy.
 * SetItems fills row controllers only with the offers that currently apply and stacks them
 * top-down. BuyEnergyPackage picks a row by its position, and BuyEnergyWithoutConfirmation picks
 * one by package ID. Both go through _Buy, which charges hard currency, applies the effect,
 * reports the purchase and then redraws the rows and both refill timers through
 * RefreshEnergyItems. The first Awake sets Instance, and other code reaches the shop through it.
 */
using UnityEngine;
using System;
using System.Linq;


public class ShopEnergyManager : MonoBehaviour {


	public tk2dUIScrollableArea ScrollableArea;
	/// <summary>
	/// Rows are reused in order: offers fill slots from 0 upward, so there must be as many rows as
	/// offers that can show at once. Slot 0 is read unconditionally in SetItems, so the array must
	/// not be empty.
	/// </summary>
	public	EnergyShopItemController[]	energyItems;
	public tk2dTextMesh energyTimer;
	public tk2dTextMesh energyAmount;
	public tk2dTextMesh PVPEnergyTimer;
	public tk2dTextMesh PVPEnergyAmount;


	private static ShopEnergyManager _instance = null;
	public static ShopEnergyManager Instance {
		get {
			return ShopEnergyManager._instance;
		}
	}

	/// <summary>
	/// The first instance wins; a later one leaves Instance pointing at the first and stays alive
	/// unregistered.
	/// </summary>
	void Awake() {
		if (ShopEnergyManager._instance != null) {
			return;
		}
		
		ShopEnergyManager._instance = this;
	}

	void Init() {
		
	}

	/// <summary>
	/// Hides every row first, so a row that no longer gets an offer in this pass stays hidden
	/// rather than showing a stale one.
	/// </summary>
	private void SetItems()
	{
		for (int i = 0; i < energyItems.Length; i++) {
			energyItems [i].gameObject.SetActive (false);
		}

		int index = 0;
		// Row 0's current local y is the top anchor, and the n-th filled row goes to Y - 9.75 * n;
		// for example, the third visible offer sits at Y - 19.5.
		float Y = energyItems [index].gameObject.transform.localPosition.y;

		// The second argument is the package ID that _Buy switches on (0 to 3), distinct from the
		// row slot; the price is EnergyPrices at that ID.
		if (EnergyManager.Instance.Energy < EnergyManager.Instance.MaximumEnergy) {
			energyItems [index].SetItem (index, 0, Localization.instance.Get("ID_SHOP_GREATER_RESERVES_TITLE"), Localization.instance.Get("ID_SHOP_GREATER_RESERVES_DESC"), ParametersManager.Instance.EnergyPrices [0], CurrencyType.hard, Y - 9.75f * index, false);
			index++;
		}
		// After ID 1 is bought, the cap is set to IncreasedMaxEnergy, so this condition fails and
		// the offer disappears.
		if (EnergyManager.Instance.MaximumEnergy < ParametersManager.Instance.IncreasedMaxEnergy) {
			energyItems [index].SetItem (index, 1, Localization.instance.Get("ID_SHOP_EXTRA_RESERVES_TITLE"), Localization.instance.Get("ID_SHOP_EXTRA_RESERVES_DESC"), ParametersManager.Instance.EnergyPrices [1], CurrencyType.hard, Y - 9.75f * index, false);
			index++;
		}
		if (PvpEnergyManager.Instance.PVPEnergy < PvpEnergyManager.Instance.MaxPVPEnergy) {
			// The final argument is true only for the two PVP offers (IDs 2 and 3).
			energyItems [index].SetItem (index, 2, Localization.instance.Get("ID_SHOP_PVP_REFILL_TITLE"), Localization.instance.Get("ID_SHOP_PVP_REFILL_DESC"), ParametersManager.Instance.EnergyPrices [2], CurrencyType.hard, Y - 9.75f * index, true);
			index++;
		}
		if (PvpEnergyManager.Instance.MaxPVPEnergy < ParametersManager.Instance.IncreasedMaxPVPEnergy) {
			energyItems [index].SetItem (index, 3, Localization.instance.Get("ID_SHOP_SUPER_RESERVES_TITLE"), Localization.instance.Get("ID_SHOP_SUPER_RESERVES_DESC"), ParametersManager.Instance.EnergyPrices [3], CurrencyType.hard, Y - 9.75f * index, true);
			index++;
		}
		
		// Up to three rows fit without scrolling, and each extra row adds 11 units: four rows give
		// 11, and three or fewer give 0. The value is reset to 0 to scroll back to the top.
		ScrollableArea.ContentLength = Math.Max (0, (index - 3) * 11);
		ScrollableArea.Value = 0;
	}



	void Start () {
	
	}

	/// <summary>
	/// Called after every purchase attempt in _Buy and when ShopManager opens the energy card.
	/// </summary>
	public void RefreshEnergyItems(){
		SetItems ();
		SetTimeToNextEnergy ();
		SetTimeToNextPVPEnergy ();
	}

	public void SetTimeToNextEnergy ()
	{
		if (EnergyManager.Instance.Energy >= EnergyManager.Instance.MaximumEnergy) {
			energyTimer.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_FULL");
			energyAmount.text = String.Empty;
		} else {
			// The whole seconds until the next point are shown as two-digit minutes:seconds; 125
			// seconds becomes "02:05".
			int minutes = (int)EnergyManager.Instance.GetTimeToNextEnergy() / 60;
			int seconds = (int)EnergyManager.Instance.GetTimeToNextEnergy() % 60;
			energyTimer.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_IN") + string.Format(" {0}:{1}", minutes.ToString("D2"),seconds.ToString("D2"));
			energyAmount.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_1X");
		}
	}


	public void SetTimeToNextPVPEnergy ()
	{
		if (PvpEnergyManager.Instance.PVPEnergy >= PvpEnergyManager.Instance.MaxPVPEnergy) {
			PVPEnergyTimer.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_FULL");
			PVPEnergyAmount.text = String.Empty;
		} else {
			// The PVP timer shows hours:minutes and drops the seconds; 3725 seconds gives 1 hour
			// and 125 % 60... that is, 2 minutes, shown as "01:02".
			int hours = (int)PvpEnergyManager.Instance.GetTimeToNextPVPEnergy() / 3600;
			int minutes = (int)PvpEnergyManager.Instance.GetTimeToNextPVPEnergy() % 3600 / 60;
			PVPEnergyTimer.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_IN") + string.Format(" {0}:{1}", hours.ToString("D2"),minutes.ToString("D2"));
			PVPEnergyAmount.text = Localization.instance.Get("ID_SHOP_FREE_REFILL_1X");
		}
	}


	/// <summary>
	/// packageIndex is a slot in energyItems, not a package ID; what gets bought depends on the ID
	/// SetItems last put in that row.
	/// </summary>
	public void BuyEnergyPackage(int packageIndex)
	{
		_Buy(energyItems[packageIndex]);
	}

	/// <summary>
	/// Each branch compares Price with hard currency. On success it applies the effect, deducts the
	/// price, reports the item under a fixed name and counts a hard-currency purchase. On a
	/// shortfall it shows the popup and records when and what was missed. The callback receives
	/// true or false. An ID outside 0 to 3 neither charges nor calls the callback, but the refresh
	/// at the end still runs.
	/// </summary>
	private void _Buy(EnergyShopItemController package, Action<bool> callback = null) {
		if(package.ID == 0) {
			if(package.Price <= ParametersManager.Instance.HardCurrency) {
				EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy);
				ParametersManager.Instance.DecreaseHardCurrency((int)package.Price);
				VaultManager.Instance.ItemBought("ENERGY REFILL", "N/a", (int)package.Price, 0, false, ParametersManager.Instance.TotalItems == 0, 0, string.Empty);
				FlurryUnityManager.Instance.ItemBought("ENERGY REFILL");
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_ENERGY_REFILL",package.Price.ToString(),CurrencyType.hard.GetAppsFlyerName());

				SwrveManager.Instance.ReportPurchase("ENERGY REFILL", ((int)package.Price), CurrencyType.hard.GetAnalyticsName(), 1);

				ParametersManager.Instance.IncreaseTotalItemsHC();

                if (callback != null)
                    callback(true);
			} else {
				// Passes the missing amount: with price 50 and 30 owned, the popup gets 20.
				PopupsManager.Instance.ShowNoEnoughMoneyPopup((int)package.Price - ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.LastNotEnoughHCDate = System.DateTime.Now;
				ParametersManager.Instance.LastNotEnoughHCItem = "ENERGY REFILL";

                if (callback != null)
                    callback(false);
			}
		}
		else if(package.ID == 1) {
			if(package.Price <= ParametersManager.Instance.HardCurrency) {
				// The cap is raised before the refill, so energy ends at the new
				// IncreasedMaxEnergy rather than the old maximum.
				EnergyManager.Instance.SetMaximumEnergy(ParametersManager.Instance.IncreasedMaxEnergy);
				EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy);
				ParametersManager.Instance.DecreaseHardCurrency((int)package.Price);
				VaultManager.Instance.ItemBought("ENERGIZER", "N/a", (int)package.Price, 0, false, ParametersManager.Instance.TotalItems == 0, 0, string.Empty);
				FlurryUnityManager.Instance.ItemBought("ENERGIZER");
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_ENERGIZER",package.Price.ToString(),CurrencyType.hard.GetAppsFlyerName());

				SwrveManager.Instance.ReportPurchase("ENERGIZER", ((int)package.Price), CurrencyType.hard.GetAnalyticsName(), 1);

				ParametersManager.Instance.IncreaseTotalItemsHC();

                if (callback != null)
                    callback(true);
			} else {
				PopupsManager.Instance.ShowNoEnoughMoneyPopup((int)package.Price - ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.LastNotEnoughHCDate = System.DateTime.Now;
				ParametersManager.Instance.LastNotEnoughHCItem = "ENERGIZER";

                if (callback != null)
                    callback(false);
			}
		}
		// PVP
		else if(package.ID == 2) {
			if(package.Price <= ParametersManager.Instance.HardCurrency) {
				ParametersManager.Instance.DecreaseHardCurrency((int)package.Price);
				PvpEnergyManager.Instance.SetPVPEnergy(PvpEnergyManager.Instance.MaxPVPEnergy);
				VaultManager.Instance.ItemBought("PVP REFILL", "N/a", (int)package.Price, 0, false, ParametersManager.Instance.TotalItems == 0, 0, string.Empty);
				FlurryUnityManager.Instance.ItemBought("PVP REFILL");
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_PVP_REFILL",package.Price.ToString(),CurrencyType.hard.GetAppsFlyerName());

				SwrveManager.Instance.ReportPurchase("PVP REFILL", ((int)package.Price), CurrencyType.hard.GetAnalyticsName(), 1);

				ParametersManager.Instance.IncreaseTotalItemsHC();

                if (callback != null)
                    callback(true);
			} else {
				PopupsManager.Instance.ShowNoEnoughMoneyPopup((int)package.Price - ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.LastNotEnoughHCDate = System.DateTime.Now;
				ParametersManager.Instance.LastNotEnoughHCItem = "PVP REFILL";

                if (callback != null)
                    callback(false);
			}
		}
		else if(package.ID == 3) {
			if(package.Price <= ParametersManager.Instance.HardCurrency) {
				// The cap is raised first, and energy is refilled to it only when it is below the
				// new cap.
				PvpEnergyManager.Instance.SetMaximumPVPEnergy(ParametersManager.Instance.IncreasedMaxPVPEnergy);
				if(PvpEnergyManager.Instance.PVPEnergy < PvpEnergyManager.Instance.MaxPVPEnergy){
					PvpEnergyManager.Instance.SetPVPEnergy(PvpEnergyManager.Instance.MaxPVPEnergy);
				}
				ParametersManager.Instance.DecreaseHardCurrency ((int)package.Price);

				VaultManager.Instance.ItemBought("MULTIPLAYER MUSCLE", "N/a", (int)package.Price, 0, false, ParametersManager.Instance.TotalItems == 0, 0, string.Empty);
				FlurryUnityManager.Instance.ItemBought("MULTIPLAYER MUSCLE");
				AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_MULTIPLAYER_MUSCLE",package.Price.ToString(),CurrencyType.hard.GetAppsFlyerName());

				SwrveManager.Instance.ReportPurchase("MULTIPLAYER MUSCLE", ((int)package.Price), CurrencyType.hard.GetAnalyticsName(), 1);

				ParametersManager.Instance.IncreaseTotalItemsHC();

                if (callback != null)
                    callback(true);
			} else {
				PopupsManager.Instance.ShowNoEnoughMoneyPopup((int)package.Price - ParametersManager.Instance.HardCurrency);
				ParametersManager.Instance.LastNotEnoughHCDate = System.DateTime.Now;
				ParametersManager.Instance.LastNotEnoughHCItem = "MULTIPLAYER MUSCLE";

                if (callback != null)
                    callback(false);
			}
		}
		
		
		// REFRESH
		RefreshEnergyItems ();
	}

	/// <summary>
	/// Matches by package ID, so it works without the shop rows being on screen. If the offer does
	/// not currently apply, for example when energy is full, the callback gets false and nothing is
	/// charged.
	/// </summary>
	public void BuyEnergyWithoutConfirmation(int packageID, Action<bool> callback)
	{
		// Like GetPackagePrice, rows are rebuilt and the active row is matched on ID.
		SetItems ();
		var energyPackage = energyItems.FirstOrDefault (item => item.gameObject.activeSelf && item.ID == packageID);
		if (energyPackage == null) {
			if (callback != null)
				callback(false);
			return;
		}
		_Buy (energyPackage, callback);
	}

	/// <summary>
	/// Returns 0 when the offer is not currently shown, the same value a zero price would give.
	/// </summary>
	public int GetPackagePrice(int packageID)
	{
		SetItems ();

		// Hidden rows keep the ID from an earlier SetItems, so only active rows are matched here.
		for (int i = 0; i < energyItems.Length; i++) {
			if (energyItems [i].gameObject.activeSelf && energyItems [i].ID == packageID) {
				return (int)energyItems [i].Price;
			}
		}

		return 0;
	}

	void Update () {
	
	}

	/// <summary>
	/// Fills energy to the cap without charging currency or reporting a purchase.
	/// </summary>
	public void RestoreEnergyCheat()
	{
		EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy);
	}
}
