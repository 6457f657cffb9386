/*
 * Builds the scrollable bundle shop from the "bundles" JSON. The static LoadData parses it into
 * BundlesArrayList and must run before Init, which Start calls. Init instantiates one item prefab
 * per entry, stacks the items vertically and sets the scroll length. Buying charges hard currency,
 * consumes the bundle and reports to analytics, or shows a not-enough-money popup.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ShopBundleManager : MonoBehaviour {

	
	private BundleShopItemController _itemPrefab;
	private float _itemHeight;
	
	private float _StartYPosition = 20.5f;
	private float _itemOffset = 4.0f;
	
	private List<BundleShopItemController> BundlesList = new List<BundleShopItemController>();
	
	
    public tk2dUIScrollableArea ScrollableArea;
    
	public Transform ItemsContainer;
	public Transform BottomMask;
	public Transform TopMask;
	
	public BundlePopupController BundleDescriptionPopup;
		
	private static ArrayList BundlesArrayList;
	
	private static ShopBundleManager _instance = null;
	public static ShopBundleManager Instance { get { return _instance; } }
	
	static JSONFileDataManager DataManager = new JSONFileDataManager("bundles", null);
    
	void Awake() {
		if (_instance != null) return;
		
		_instance = this;	
	}

	void Start() {
		Init();
	}

	public static void LoadData(Action callback = null) {
		// Load data from JSON
		string json_content = DataManager.Load();
		
		BundlesArrayList = MiniJSON.JsonDecode(json_content) as ArrayList;
		
		if (callback != null) {
			callback();
		}
	}

    private void Init()
    {
		_itemPrefab = Resources.Load<BundleShopItemController>(string.Format("Prefabs/ShopsPackages/BundleItem"));
		_itemHeight = (_itemPrefab.Background.dimensions * 0.03125f).y;

		BundlesList.Clear();

		// Each entry is cast to Hashtable; an entry that is not an object becomes null and is
		// passed on as null.
		for(int i = 0; i < BundlesArrayList.Count; i++) {
			Hashtable BundleData = BundlesArrayList[i] as Hashtable;

            _SteItem(i,BundleData);
        }

       ResizeList();
    }

	public void ResizeList() {

			SortItems();
			CalculateContentLength();
	
	}
    
	/// <summary>
	/// Only the first item with a matching IAP ID is updated.
	/// </summary>
	public void UpdateBundle(string apid ,int price,int saving,Dictionary<BundleComponentType,int> bctDic)
	{		foreach(BundleShopItemController item in this.BundlesList) 
			{	if(item.iAPID==apid)
                {	item.UpdateBundle(price,saving,bctDic);	
				   	return;
				}
			}
	}
	
	/// <summary>
	/// Lazily yields each item's IAP ID in list order.
	/// </summary>
	public IEnumerable<string> GetIapids()
	{	foreach(BundleShopItemController item in this.BundlesList) 
		{	yield return item.iAPID;
		}
	}
	
	private void _SteItem(int id, Hashtable BundleData)
	{
		PackageColor scheme = (PackageColor)(id % 6);
		
		BundleShopItemController item = CreatePackage();
		item.SetItem(id, BundleData, (PackageColor)(id + 1));
		
		BundlesList.Add(item);
	}

	private BundleShopItemController CreatePackage() {
		BundleShopItemController bundle = (UnityEngine.Object.Instantiate(_itemPrefab) as BundleShopItemController);
		bundle.transform.parent = ItemsContainer;
		bundle.transform.position = Vector3.zero;
		bundle.transform.localScale = Vector3.one;
		
		return bundle;
	}
	
	private void SortItems() {
		// Items are stacked downward. With a start of 20.5, an offset of 4 and item heights of 6,
		// they land at 20.5, 10.5 and 0.5.
		float yPos = _StartYPosition;
		for (int i = 0; i < BundlesList.Count; i++) {
			BundlesList[i].transform.localPosition = new Vector3 (0, yPos, 0);
			yPos -= BundlesList[i].ItemHeight + _itemOffset;
		}
	}
	
	public void CalculateContentLength()
	{
		float itemsHeight = 0;
		for (int i = 0; i < BundlesList.Count; i++) {
			itemsHeight += BundlesList[i].ItemHeight;
		}
		
		float maxAreaHeight = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);
		// For three items of height 6: 18 + 12 + 5 = 35. A mask span of 30 gives a ContentLength
		// of 5; a span of 40 gives 0, so the list does not scroll.
		float neededAreaHeight = itemsHeight + BundlesList.Count * _itemOffset + 5; // + 5 for margin - last ircle is not fully displayed

		ScrollableArea.ContentLength = maxAreaHeight > neededAreaHeight? 0: Mathf.Abs(maxAreaHeight - neededAreaHeight);
	}
	
	
	/// <summary>
	/// Uses the first item with this ID. A price of -1 makes _Buy charge the bundle's own Price.
	/// </summary>
	public void BuyPackage(int packageID)
	{	for (int i = 0; i < BundlesList.Count; i++) {
			if (BundlesList[i].ID == packageID) {
				BundleShopItemController bundle = BundlesList[i];
				// _Buy calls this only when the player can afford the bundle; the result argument
				// is ignored.
				this._Buy(bundle, delegate(bool result) {
					                if(GameGlobals.IsDebugBuild) Debug.Log("PackageBought");
					                bundle.Consume();
				},
				-1f);
				break;
			}
		}
	}
	
	/// <summary>
	/// Charges the given price instead of the bundle's own. A price of 0 deducts nothing but still
	/// consumes the bundle and reports the purchase.
	/// </summary>
	public void BuyPackage(string bundleIapId, float price)
	{	for (int i = 0; i < BundlesList.Count; i++) {
			if (BundlesList[i].iAPID == bundleIapId) {
				BundleShopItemController bundle = BundlesList[i];
				this._Buy(bundle, delegate(bool result) {
					                if(GameGlobals.IsDebugBuild) Debug.Log("PackageGet");
					                bundle.Consume();
				},
				price);
				break;
			}
		}
	}

	public bool IsBundleIapId (string bundleIapId) {
		for (int i = 0; i < BundlesList.Count; i++) {
			if (BundlesList[i].iAPID == bundleIapId) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first IAP ID in list order that starts with the given prefix, or string.Empty if
	/// none does.
	/// </summary>
	public string GetStartingBundleIapId (string bundleIapId) {
		for (int i = 0; i < BundlesList.Count; i++) {
			if (BundlesList[i].iAPID.StartsWith(bundleIapId)) {
				return BundlesList[i].iAPID;
			}
		}
		return string.Empty;
	}

	private void _Buy(BundleShopItemController bundle, Action<bool> purchaseCallback, float price = -1f) {
		
		if (price < 0f) {
			price = bundle.Price;
		}
		// The currency deduction is skipped when the price is not positive.
		if (ParametersManager.Instance.HardCurrency >= price) {
			PopupsManager.Instance.ShowPurchaseStatusPopup(true, Localization.instance.Get(bundle.BundleName));
			if(price>0)
				ParametersManager.Instance.DecreaseHardCurrency((int)price);

			purchaseCallback(true);
			// The first-purchase flag is computed from TotalItems before IncreaseTotalItemsHC
			// raises it below.
			VaultManager.Instance.ItemBought(BundleShopItemControllerExtension.GetAnalyticsName(bundle), "N/a", (int)price, 0, false, (ParametersManager.Instance.TotalItems==0)?true:false, 0, string.Empty);

            FlurryUnityManager.Instance.ItemBought(BundleShopItemControllerExtension.GetAnalyticsName(bundle));
			AppsFlyerUnityManager.Instance.SendPurchaseEvent("purchase_" + BundleShopItemControllerExtension.GetAdxAnalyticsName(bundle), price.ToString(), CurrencyTypeExtension.GetAppsFlyerName(CurrencyType.hard));
			SwrveManager.Instance.ReportPurchase(BundleShopItemControllerExtension.GetAnalyticsName(bundle), (int)price, CurrencyTypeExtension.GetAnalyticsName(CurrencyType.hard), 1);
			ParametersManager.Instance.IncreaseTotalItemsHC();
		} else {
			// The popup shows the shortfall: a price of 50 with 30 hard currency shows 20. The
			// time and the item name are recorded as well.
			PopupsManager.Instance.ShowNoEnoughMoneyPopup((int)price - ParametersManager.Instance.HardCurrency);
			ParametersManager.Instance.LastNotEnoughHCDate = DateTime.Now;
			ParametersManager.Instance.LastNotEnoughHCItem = BundleShopItemControllerExtension.GetAnalyticsName(bundle);
		}
	}
}
