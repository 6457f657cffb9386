/*
 * Drives one bundle entry in a shop list. It fills the name, price, saving badge, background and
 * icon from a hashtable of bundle data, then builds one row for each component with a positive
 * quantity, stacking the rows vertically under a container. SetItem must run first because it
 * loads the row prefab through Init; UpdateBundle later rebuilds the rows from a type-to-quantity
 * dictionary without reloading that prefab. A single buy flag controls purchasing, the sold-out
 * marker and the promotion badge together, and Consume grants the reward of every row currently
 * shown.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleShopItemController : MonoBehaviour
{
	public tk2dSlicedSprite Background;
	public tk2dTextMesh NameLabel;
	public tk2dTextMesh PriceLabel;
	public tk2dTextMesh DescriptionBasicLabel;
	public tk2dTextMesh EndsInTimeLabel;
	public tk2dTextMesh NextInTimeLabel;
	public tk2dTextMesh BuyLabel;
	public tk2dUIItem BuyButton;
	public GameObject BottomContentContainer;
	/// <summary>
	/// Index handed to ShopBundleManager.BuyPackage; SetItem also uses id+1 for the icon sprite, so
	/// id 0 shows "Bundle_1".
	/// </summary>
	public int ID;
	public string iAPID;
	public tk2dTextMesh SavingPercentLabel;
	public GameObject PromotionObject;
	/// <summary>
	/// Holds the raw localization key rather than localized text, because the extension methods
	/// below switch on the key.
	/// </summary>
	public string BundleName;
	public float Price;

	/// <summary>
	/// Starts true and is changed only through BuyButtonSetActive; BuyPackage reads it to decide
	/// whether to forward a purchase.
	/// </summary>
	private bool _buyButtonIsActive = true;
	private Timer _Timer;
	public GameObject SoldOut;
	public tk2dSprite IconSprite;
	public GameObject ComponentsContainer;

	/// <summary>
	/// Rows currently displayed, in display order; Consume walks this list, so the rows that are
	/// shown are exactly what gets granted.
	/// </summary>
	private List<BundleComponentController> componentsList = new List<BundleComponentController>();
	private BundleComponentController BundleComponentPrefab;
	/// <summary>
	/// Vertical gap in local units between rows; FinalizeBundleComponents moves the bottom content
	/// down by the same amount per row.
	/// </summary>
	private float componentsDistance = 3.555f;
	/// <summary>
	/// Background height added per row on top of a base of 135 sprite-dimension units.
	/// </summary>
	private float backgroundHeightForComponent = 65f;
	void Start()
	{
	}

	/// <summary>
	/// CreateComponentController instantiates this prefab, so it has to be loaded before any row is
	/// built.
	/// </summary>
	private void Init()
	{
		BundleComponentPrefab = Resources.Load<BundleComponentController>(string.Format("Prefabs/ShopsPackages/BundleComponent"));
	}

	/// <summary>
	/// Ignores negative prices and prices equal to the stored one, so the label is rewritten only
	/// on a change; because Price starts at 0, a first price of 0 leaves the label as it was.
	/// </summary>
	void SetPrice(float price)
	{
		if(Price != price && price >= 0f)
		{
			Price = price;
			PriceLabel.text = Price.ToString();
		}
	}

	/// <summary>
	/// Reads the keys name, price, description, iAPID, SavingAmount and Data; a failed parse throws
	/// and leaves the later fields unset. The colour's integer value is formatted to two digits, so
	/// a value of 3 selects "tab_03".
	/// </summary>
	public void SetItem(int id, Hashtable BundleData, PackageColor color)
	{
		Init();
		ID = id;
		BundleName = BundleData["name"].ToString();
		NameLabel.text = Localization.instance.Get(BundleName);

		SetPrice(float.Parse(BundleData["price"].ToString()));

		DescriptionBasicLabel.text = Localization.instance.Get(BundleData["description"].ToString());

		iAPID = BundleData["iAPID"].ToString();

		SetPromotion(int.Parse(BundleData["SavingAmount"].ToString()));
		Background.SetSprite(string.Format("tab_{0}", ((int)color).ToString("D2")));
		IconSprite.SetSprite("Bundle_" + (id+1).ToString());

		// Data is read as an ArrayList of hashtables, each with a type shortcut and a quantity.
		ArrayList componentsDataList = BundleData["Data"] as ArrayList;
		SetBundleComponents(componentsDataList);

		// An already-bought starter pack is shown as sold out and cannot be bought again.
		if(iAPID == "com.lanritix.puzzlesoccer.starter_pack" && ParametersManager.Instance.WasStarterPackBought)
		{
			BuyButtonSetActive(false);
		}
	}

	public void UpdateBundle(float price, int saving, Dictionary<BundleComponentType, int> bctDic)
	{
		// With a null or empty dictionary nothing changes, including price and saving; otherwise
		// rows are rebuilt in the dictionary's enumeration order.
		if(bctDic != null && bctDic.Count > 0)
		{
			SetPrice(price);
			SetPromotion(saving);

			if(iAPID == "com.lanritix.puzzlesoccer.starter_pack" && ParametersManager.Instance.WasStarterPackBought)
			{
				BuyButtonSetActive(false);
			}

			ClearList();
		
			// Passed by ref so it advances only when a row is actually created, which leaves no
			// gaps for zero quantities.
			int posISNdex = 0;
			foreach(KeyValuePair<BundleComponentType, int> dic in bctDic)
			{
				MakeController(dic.Key, dic.Value, ref posISNdex);
			}
			
			FinalizeBundleComponents();
		}
	}

	/// <summary>
	/// Unity destroys the row objects at the end of the frame, but the list is emptied at once so
	/// new rows never mix with old ones.
	/// </summary>
	private void ClearList()
	{
		foreach(BundleComponentController controller in componentsList)
		{
			GameObject.Destroy(controller.gameObject);
		}
		componentsList.Clear();
	}


	/// <summary>
	/// A quantity of zero or less creates no row and leaves the position index unchanged.
	/// </summary>
	private void MakeController(BundleComponentType bct, int quantity, ref int positionIndex)
	{
		if(quantity > 0)
		{
			BundleComponentController component = CreateComponentController(positionIndex);
			component.Init(BundleComponentTypeToComponentName(bct),
			               quantity,
			               BundleComponentTypeToIconSpriteName(bct),
			               bct);
			componentsList.Add(component);
			positionIndex++;
		}
	}

	/// <summary>
	/// With 3 rows the background height becomes 135 + 3 × 65 = 330, and the bottom content moves
	/// to y = −10.665.
	/// </summary>
	void FinalizeBundleComponents()
	{
		Vector2 v = Background.dimensions;
		v.y = 135f + componentsList.Count * backgroundHeightForComponent;
		Background.dimensions = v;

		Vector3 vector = new Vector3(0f, -1 * componentsDistance * componentsList.Count, 0f);
		BottomContentContainer.transform.localPosition = vector;
	}

	void SetBundleComponents(ArrayList componentsDataList)
	{
		//clear
		ClearList();
		
		int positionIndex = 0;
		for(int i =0; i < componentsDataList.Count; i++)
		{
			Hashtable componentCellData = componentsDataList[i] as Hashtable;

			MakeController(BundleComponentShortcutToType( componentCellData["type"].ToString() ),
			              int.Parse(componentCellData["quantity"].ToString()),
			              ref positionIndex);
		}

		FinalizeBundleComponents();
	}

	/// <summary>
	/// Row at index 2 is placed at local y = −7.11 inside ComponentsContainer.
	/// </summary>
	BundleComponentController CreateComponentController(int index)
	{
		BundleComponentController component = Instantiate(BundleComponentPrefab) as BundleComponentController;
		// Reparenting keeps the world transform, so the local position and scale are set
		// afterwards to match the container's space.
		component.transform.parent = ComponentsContainer.transform;
		component.transform.localPosition = new Vector3(0f, -1 * componentsDistance * index, 0f);
		component.transform.localScale = Vector3.one;
		return component;
	}

	/// <summary>
	/// Background height times vertical scale times 1/32; a height of 330 at scale 1 gives 10.3125.
	/// </summary>
	public float ItemHeight
	{
		get {
			return (Background.dimensions * Background.scale.y * 0.03125f).y;
		}
	}

	/// <summary>
	/// An unrecognised shortcut falls back to Reshuffle instead of failing.
	/// </summary>
	private BundleComponentType BundleComponentShortcutToType(string shortcut)
	{
	
		switch(shortcut)
		{
		    case "b_reshuffle": 		return BundleComponentType.Reshuffle;
		    case "b_magic": 			return BundleComponentType.MagicSkill;
		    case "b_extime": 			return BundleComponentType.ExtraTime;
		    case "b_injury": 			return BundleComponentType.MinorInjury;
		    case "b_freekick": 			return BundleComponentType.FreeKick;
		    case "pt_pvpticket": 		return BundleComponentType.PVPTickets;
			case "pt_diamond": 			return BundleComponentType.Gems;
			case "sp_bronze": 			return BundleComponentType.ScoutingPassBronze;
			case "sp_silver": 			return BundleComponentType.ScoutingPassSilver;
			case "sp_gold": 			return BundleComponentType.ScoutingPassGold;
			case "sp_silver6": 			return BundleComponentType.ScoutingPassSilverPack;
			case "sp_gold6": 			return BundleComponentType.ScoutingPassGoldPack;
			case "co_energyr": 			return BundleComponentType.EnergyRefill;
			case "co_formslot": 		return BundleComponentType.ExtraSlotInFormations;
			case "co_inventslot": 		return BundleComponentType.ExtraSlotInInventory;
		}

		return BundleComponentType.Reshuffle;
	}

	/// <summary>
	/// A type without a case returns the empty string.
	/// </summary>
	private string BundleComponentTypeToIconSpriteName(BundleComponentType type)
	{
		string result = string.Empty;

		switch(type)
		{
			case BundleComponentType.Reshuffle:				return "bundle_icon_reshuffle";
			case BundleComponentType.MagicSkill:			return "bundle_icon_magic_color";
			case BundleComponentType.ExtraTime:				return "bundle_icon_extra_time";
			case BundleComponentType.MinorInjury:			return "bundle_icon_minor_injury";
			case BundleComponentType.FreeKick:				return "bundle_icon_free_kick";
			case BundleComponentType.PVPTickets:			return "bundle_icon_vs_tickets";
			case BundleComponentType.Gems:					return "bundle_icon_diamond";
			case BundleComponentType.ScoutingPassBronze:	return "bundle_icon_pass_bronze";
			case BundleComponentType.ScoutingPassSilver:	return "bundle_icon_pass_silver";
			case BundleComponentType.ScoutingPassGold:		return "bundle_icon_pass_gold";
			case BundleComponentType.ScoutingPassSilverPack:return "bundle_icon_pass_silver_6pack";
			case BundleComponentType.ScoutingPassGoldPack:	return "bundle_icon_pass_gold_6pack";
			case BundleComponentType.EnergyRefill:			return "bundle_icon_energy";
			case BundleComponentType.ExtraSlotInFormations:	return "bundle_icon_extra_slot_formation";
			case BundleComponentType.ExtraSlotInInventory:	return "bundle_icon_extra_slot";
		}

		return result;
	}

	/// <summary>
	/// A type without a case here, such as Gems or ExtraSlotInFormations, returns the empty string
	/// as its name.
	/// </summary>
	private string BundleComponentTypeToComponentName(BundleComponentType type)
	{
		string result = string.Empty;

		switch(type)
		{
			case BundleComponentType.Reshuffle:				return Localization.instance.Get("ID_SHOP_BUNDLE_RESHUFFLE");
			case BundleComponentType.MagicSkill:			return Localization.instance.Get("ID_SHOP_BUNDLE_MAGIC_SKILL");
			case BundleComponentType.ExtraTime:				return Localization.instance.Get("ID_SHOP_BUNDLE_EXTRA_TIME");
			case BundleComponentType.MinorInjury:			return Localization.instance.Get("ID_SHOP_BUNDLE_MINOR_INJURY");
			case BundleComponentType.FreeKick:				return Localization.instance.Get("ID_SHOP_BUNDLE_FREE_KICK");
			case BundleComponentType.PVPTickets:			return Localization.instance.Get("ID_SHOP_BUNDLE_PVP_TICKETS");
			case BundleComponentType.ScoutingPassBronze:	return Localization.instance.Get("ID_SHOP_BRONZE_PASS_TITLE");
			case BundleComponentType.ScoutingPassSilver:	return Localization.instance.Get("ID_SHOP_SILVER_PASS_TITLE");
			case BundleComponentType.ScoutingPassGold:		return Localization.instance.Get("ID_SHOP_GOLD_PASS_TITLE");
			case BundleComponentType.ScoutingPassSilverPack:return Localization.instance.Get("ID_SHOP_SILVER_PACK_TITLE");
			case BundleComponentType.ScoutingPassGoldPack:	return Localization.instance.Get("ID_SHOP_GOLD_PACK_TITLE");
			case BundleComponentType.EnergyRefill:			return Localization.instance.Get("ID_SHOP_GREATER_RESERVES_TITLE");
			case BundleComponentType.ExtraSlotInInventory:	return Localization.instance.Get("ID_SHOP_BUNDLE_EXTRA_SLOT_INVENTORY");
		}

		return result;
	}

	/// <summary>
	/// A saving above 100 is clamped to 100, and zero or a negative value hides the badge; the
	/// localized template receives the percentage as its first argument.
	/// </summary>
	private void SetPromotion(int saving)
	{
		if(saving > 0)
		{
			saving = Mathf.Clamp(saving, 0, 100);
			PromotionObject.SetActive(true);
			SavingPercentLabel.text = string.Format( Localization.instance.Get("ID_SHOP_BUNDLE_SAVE"), saving.ToString());

		}
		else
		{
			PromotionObject.SetActive(false);
		}
	}

	/// <summary>
	/// Both spans zero means no timer and enables buying; both nonzero only logs in debug builds
	/// and returns with no change. Otherwise exactly one countdown runs on a new Timer object.
	/// </summary>
	void SetTimer(TimeSpan endsIn, TimeSpan nextIn)
	{
		if(endsIn == TimeSpan.Zero && nextIn == TimeSpan.Zero)
		{
			//No timer, enable BuyButton
			BuyButtonSetActive(true);
			return;
		}

		if(endsIn != TimeSpan.Zero && nextIn != TimeSpan.Zero)
		{
			if(GameGlobals.IsDebugBuild)
				Debug.LogError("Two timers are set in the same time");
			return;
		}

		GameObject timerObject = new GameObject("Timer");
		_Timer = timerObject.AddComponent("Timer") as Timer;

		// Ends-in countdown: buying stays open until it expires, then the item locks and the
		// next-in label reads "locked".
		if(endsIn != TimeSpan.Zero)
		{
			BuyButtonSetActive(true);
			_Timer.SetTimer(EndsInTimeLabel,
			                Localization.instance.Get("ID_LABEL_ENDS_IN")+": ",
			                endsIn,
			                () =>{
				BuyButtonSetActive(false);
				EndsInTimeLabel.gameObject.SetActive(false);
				NextInTimeLabel.gameObject.SetActive(true);
				NextInTimeLabel.text = "locked";
			}
			);
		}
		else
		{
			BuyButtonSetActive(false);
			_Timer.SetTimer(NextInTimeLabel,
			                Localization.instance.Get("ID_LABEL_NEXT_IN")+": ",
			                nextIn,
			                () =>{
				BuyButtonSetActive(true);
				NextInTimeLabel.gameObject.SetActive(false);
				EndsInTimeLabel.gameObject.SetActive(false);
			}
			);
		}
	}

	/// <summary>
	/// Disabling also hides the promotion badge, but enabling does not show it again; SetPromotion
	/// has to run again to restore it.
	/// </summary>
	void BuyButtonSetActive(bool active)
	{
		_buyButtonIsActive = active;
		BuyButton.enabled = active;
		SoldOut.SetActive(!active);

		if(!active)
		{
			PromotionObject.SetActive(false);
		}
	}

	/// <summary>
	/// Forwards the purchase by ID only while the buy flag is set; otherwise it logs an error in
	/// debug builds.
	/// </summary>
	public void BuyPackage()
	{
		if(_buyButtonIsActive)
			ShopBundleManager.Instance.BuyPackage(ID);
		else if(GameGlobals.IsDebugBuild)
		{
			Debug.LogError("Buy button is inactive");
		}
	}

	/// <summary>
	/// Marks the starter pack as bought and locks it before granting the rewards of every displayed
	/// row.
	/// </summary>
	public void Consume()
	{
		if(iAPID == "com.lanritix.puzzlesoccer.starter_pack")
		{
			ParametersManager.Instance.WasStarterPackBought = true;
			BuyButtonSetActive(false);

		}

		for(int i = 0; i < componentsList.Count; i++) {
			ConsumeComponent(componentsList[i].GetComponentType, componentsList[i].GetQuantity);
		}
	}

	/// <summary>
	/// Silver and gold pack types grant six passes per unit, so 2 gold packs add 12. EnergyRefill
	/// ignores the quantity and fills to maximum energy, and ExtraSlotInFormations unlocks one slot
	/// whatever the quantity.
	/// </summary>
	private void ConsumeComponent(BundleComponentType _componentType, int _quantity)
	{
		if(GameGlobals.IsDebugBuild)
			Debug.Log("consume" + _componentType.ToString() + "  quantity " +_quantity);

		switch(_componentType)
		{
			case BundleComponentType.Reshuffle: 	   PowerupsManager.Instance.GetPowerUp(PowerUpType.Shuffle).Buy(_quantity);break;
			case BundleComponentType.MagicSkill:	   PowerupsManager.Instance.GetPowerUp(PowerUpType.MagicSkill).Buy(_quantity);break;
			case BundleComponentType.ExtraTime: 	   PowerupsManager.Instance.GetPowerUp(PowerUpType.ExtraTime).Buy(_quantity);break;
			case BundleComponentType.MinorInjury:	   PowerupsManager.Instance.GetPowerUp(PowerUpType.RedCard).Buy(_quantity);break;
			case BundleComponentType.FreeKick: 		   PowerupsManager.Instance.GetPowerUp(PowerUpType.Whistle).Buy(_quantity);break;
			case BundleComponentType.PVPTickets:	   PvpEnergyManager.Instance.AddPVPEnergy(_quantity, true);break;
			case BundleComponentType.Gems:			   ParametersManager.Instance.AddHardCurrency(_quantity, CurrencyOperationType.bought, true);break;
			case BundleComponentType.ScoutingPassBronze: ParametersManager.Instance.AddScoutingBronzeCurrency(_quantity);break;
			case BundleComponentType.ScoutingPassSilver: ParametersManager.Instance.AddScoutingSilverCurrency(_quantity);break;
			case BundleComponentType.ScoutingPassGold:	  ParametersManager.Instance.AddScoutingGoldCurrency(_quantity);break;
			case BundleComponentType.ScoutingPassSilverPack:ParametersManager.Instance.AddScoutingSilverCurrency(_quantity*6);break;
			case BundleComponentType.ScoutingPassGoldPack:	ParametersManager.Instance.AddScoutingGoldCurrency(_quantity*6);break;
			case BundleComponentType.EnergyRefill:			EnergyManager.Instance.SetEnergy(EnergyManager.Instance.MaximumEnergy);break;
			case BundleComponentType.ExtraSlotInFormations:	FormationManager.Instance.UnlockNewEmptyConfigFormationSlot();break;
			case BundleComponentType.ExtraSlotInInventory:	ParametersManager.Instance.SquadCapacity += _quantity; break; 
		}

	}

	void Update()
	{
	}
}

/// <summary>
/// Maps the bundle's localization key to names used for analytics; any other key yields the empty
/// string.
/// </summary>
public static class BundleShopItemControllerExtension
{
	public static string GetAnalyticsName(this BundleShopItemController bundle)
	{

		switch(bundle.BundleName)
		{
			case "ID_BUNDLE_STARTER_PACK_TITLE":
				return "STARTER PACK";

			case "ID_BUNDLE_PVP_SUPPLIES_TITLE":
				return "VS SUPPLIES";

			case "ID_BUNDLE_SCOUT_SUPPLIES_TITLE":
				return "SCOUT SUPPLIES";

			case "ID_BUNDLE_BOOST_BONANZA_TITLE":
				return "BOOST BONANZA";

			case "ID_BUNDLE_SUGAR_DADDY_TITLE":
				return "BIG DADDY";
		}
		return string.Empty;
	}

	/// <summary>
	/// Same mapping as GetAnalyticsName, with underscores in place of spaces.
	/// </summary>
	public static string GetAdxAnalyticsName(this BundleShopItemController bundle)
	{

		switch(bundle.BundleName)
		{
			case "ID_BUNDLE_STARTER_PACK_TITLE":
				return "STARTER_PACK";

			case "ID_BUNDLE_PVP_SUPPLIES_TITLE":
				return "VS_SUPPLIES";

			case "ID_BUNDLE_SCOUT_SUPPLIES_TITLE":
				return "SCOUT_SUPPLIES";

			case "ID_BUNDLE_BOOST_BONANZA_TITLE":
				return "BOOST_BONANZA";

			case "ID_BUNDLE_SUGAR_DADDY_TITLE":
				return "BIG_DADDY";
		}
		return string.Empty;
	}

}
