using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
#if UNITY_IPHONE || UNITY_ANDROID
#endif
#if UNITY_IOS
using Prime31;
#endif
public class ShopMoneyManager : MonoBehaviour
{
    
    #region instance getter

    private static ShopMoneyManager _instance = null;
    public static ShopMoneyManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion
    private GameObject freeGemsSeparator;
    private FreeGemsController logInFacebook;
    private FreeGemsController followOnFacebook;
    private FreeGemsController watchAds;
    private FreeGemsController checkPartners;
    public tk2dUIScrollableArea PackagesScrollableArea;
    public Transform PackagesContainer;
    List<MoneyPackageController> packages = new List<MoneyPackageController>();

    private MoneyPackageController _packagePrefab;

    private float _packageHeight;

    public Transform BottomMask;
    public Transform TopMask;

    public tk2dTextMesh currencyAmount;

    float freeGemsPackageAmount = 3;
    float baseGemPrice = 0.099f;

    private float _StartYPosition = 21f;
    private float _packageOffset = 5.35f;

    // pack amount customization
    static JSONFileDataManager DataManager = new JSONFileDataManager("gem_packs");
    public static ArrayList GemPacksArrayList = new ArrayList();
    public static int[] packAmounts = new int[] { 10, 60, 125, 260, 550, 900 };
    public static int[] packPositions = new int[] { 1, 2, 3, 4, 5, 6 };

    void Awake()
    {
       
        if (_instance != null)
        {
            return;
        }
        _instance = this;
    }

    public void Start()
    {
    }

    public static void LoadData(Action callback = null)
    {
        string temp = DataManager.Load();
        GemPacksArrayList = MiniJSON.JsonDecode(temp) as ArrayList;
        InitPackAmounts();


        if (callback != null)
        {
            callback();
        }

    }

    public void InitPackages()
    {
        _packagePrefab = Resources.Load<MoneyPackageController>(string.Format("Prefabs/ShopsPackages/MoneyPackage"));
        
        _packageHeight = (_packagePrefab.PackageBackground.dimensions * 0.03125f).y;

        SetupPackages();
    }

    public static void InitPackAmounts()
    {
        for (int i = 0; i < GemPacksArrayList.Count; i++)
        {
            if (i < packAmounts.Length)
            {
                Hashtable hashserial = GemPacksArrayList[i] as Hashtable;
                packAmounts[i] = int.Parse(hashserial["amount"].ToString());
            }
            else
            {
                return;
            }
        }
    }

    public void SetupPackages()
    {
        foreach (MoneyPackageController item in packages)
        {
            Destroy(item.gameObject);
        }

        packages.Clear();

		for (int i = 0; i < GemPacksArrayList.Count; i++) {

            Hashtable hashserial = GemPacksArrayList[i] as Hashtable;

            string iAPIDVal = hashserial["iAPID"].ToString();
            
            string name = Localization.instance.Get(hashserial["name"].ToString());
            float price = float.Parse(hashserial["default_price"].ToString());
            int amount = 0;
            if (i < packAmounts.Length)
            {
                amount = packAmounts[i];
            }
            else
            {
                amount = int.Parse(hashserial["amount"].ToString());
            }

            PackageColor color = (PackageColor)int.Parse(hashserial["colour"].ToString());
            bool mBestSelling = bool.Parse(hashserial["best_seller"].ToString());
            bool mBestValue = bool.Parse(hashserial["best_value"].ToString());

            SetPackage(i, packPositions[i], iAPIDVal, name, price, "$", amount, color, mBestSelling, mBestValue);
        
        }

        if(freeGemsSeparator != null)
            Destroy(freeGemsSeparator.gameObject);
        if(logInFacebook != null)
            Destroy(logInFacebook.gameObject);
        if(followOnFacebook != null)
            Destroy(followOnFacebook.gameObject);
        if(watchAds != null)
            Destroy(watchAds.gameObject);

        freeGemsSeparator = CreateFreeGemsSeparator();
        logInFacebook = CreateLogInFacebook();
        followOnFacebook = CreateFollowOnFacebook();
        watchAds = CreateWatchAds();

        SortPackages();
        CalculateContentLength();
    }

    private void SetPackage(int id, int position, string iAPID, string name, float price, string currency, int amount, PackageColor color = PackageColor.PackageColorBlue,
        bool mBestSelling = false, bool mBestValue = false)
    {
        MoneyPackageController package = CreatePackage();

        string isoCurrency = "USD";
        
        string priceAMSreturned = currency + price.ToString();
        
        for (int pSeq = 0; pSeq < PurchaseManager.Instance.AllProducts.Count; pSeq++)
        {
            GoogleSkuInfo pData = PurchaseManager.Instance.AllProducts[pSeq] as GoogleSkuInfo;

            if (pData.productId == iAPID)
            {
                currency = pData.priceCurrencyCode;
                priceAMSreturned = pData.price;
                price = pData.priceAmountMicros/1000000f;
                if (currency == "$" || currency == "£")
                {
                    //nothing
                }
                else if (currency == "€")
                {
                    currency = "§";
                }
                else if (currency == "₹")
                {
                    currency = "Rs. ";
                }
                else
                {
                    currency = string.Empty;
                }
                isoCurrency = pData.priceCurrencyCode;
            }

        }
        
        if (id == 0)
        {
            baseGemPrice = price / amount;
        }
        string mDescription = string.Format(Localization.instance.Get("ID_SHOP_GEMS_DESC_BASIC"), amount);
        if (amount > 0 && price > 0)
        {
            float xp = price / amount;
            float discount = (baseGemPrice - xp) / baseGemPrice * 100;
            if (discount > 0)
            {
                mDescription = string.Format(
                    Localization.instance.Get("ID_SHOP_GEMS_DESC_FREE"),
                    amount,
                    Mathf.CeilToInt(discount));
            }
        }

        package.SetItem(id, position, iAPID, name, mDescription, 
            price, currency, priceAMSreturned, isoCurrency, amount, null, mBestSelling, mBestValue, color);
        packages.Add(package);
    }

    private MoneyPackageController CreatePackage()
    {
        MoneyPackageController package = null;
        if (_packagePrefab != null)
        {
            package = Instantiate(_packagePrefab) as MoneyPackageController;
            package.transform.parent = PackagesContainer;
            package.transform.position = Vector3.zero;
            package.transform.localScale = Vector3.one;
            package.Manager = this;
        }
        return package;
    }

    private GameObject CreateFreeGemsSeparator()
    {
        GameObject freeGemsSeparator = Instantiate(Resources.Load(string.Format("Prefabs/ShopsPackages/FreeGemsSeparator"))) as GameObject;
        freeGemsSeparator.transform.parent = PackagesContainer;
        freeGemsSeparator.transform.position = Vector3.zero;
        freeGemsSeparator.transform.localScale = Vector3.one;

        return freeGemsSeparator;
    }

    private FreeGemsController CreateLogInFacebook()
    {
        FreeGemsController freeGemController = Instantiate(Resources.Load<FreeGemsController>(string.Format("Prefabs/ShopsPackages/LogInFacebook"))) as FreeGemsController;
        freeGemController.transform.parent = PackagesContainer;
        freeGemController.transform.position = Vector3.zero;
        freeGemController.transform.localScale = Vector3.one;
        freeGemController.Manager = this;
        freeGemController.DescriptionLabel.text = string.Format(Localization.instance.Get("ID_FREE_GEMS_LOGIN_FACEBOOK_DESC"), ParametersManager.Instance.GemsRewardForFacebookLogin);

        return freeGemController;
    }

    private FreeGemsController CreateFollowOnFacebook()
    {
        FreeGemsController freeGemController = Instantiate(Resources.Load<FreeGemsController>(string.Format("Prefabs/ShopsPackages/FollowOnFacebook"))) as FreeGemsController;
        freeGemController.transform.parent = PackagesContainer;
        freeGemController.transform.position = Vector3.zero;
        freeGemController.transform.localScale = Vector3.one;
        freeGemController.Manager = this;
        return freeGemController;
    }

    private FreeGemsController CreateWatchAds()
    {
        FreeGemsController freeGemController = Instantiate(Resources.Load<FreeGemsController>(string.Format("Prefabs/ShopsPackages/WatchAds"))) as FreeGemsController;
        freeGemController.transform.parent = PackagesContainer;
        freeGemController.transform.position = Vector3.zero;
        freeGemController.transform.localScale = Vector3.one;
        freeGemController.Manager = this;
        freeGemController.DescriptionLabel.text = string.Format(Localization.instance.Get("ID_FREE_GEMS_WATCH_ADS_DESC"), ParametersManager.Instance.FreeGemsWatchAdGemReward);

        return freeGemController;
    }

    private FreeGemsController CreateCheckPartners()
    {
        FreeGemsController freeGemController = Instantiate(Resources.Load<FreeGemsController>(string.Format("Prefabs/ShopsPackages/CheckPartners"))) as FreeGemsController;
        freeGemController.transform.parent = PackagesContainer;
        freeGemController.transform.position = Vector3.zero;
        freeGemController.transform.localScale = Vector3.one;
        freeGemController.Manager = this;

        return freeGemController;
    }

    private void SortPackages()
    {
        float yPos = _StartYPosition;
        packages.Sort(delegate(MoneyPackageController x, MoneyPackageController y)
        {
            if (x.Position == y.Position)
                return x.Amount.CompareTo(y.Amount);
            return x.Position.CompareTo(y.Position);
        });

        for (int i = 0; i < packages.Count; i++)
        {
            packages[i].transform.localPosition = new Vector3(0, yPos, 0);
            yPos -= _packageHeight + _packageOffset;
        }
        yPos += _packageOffset * 0.25f;
        freeGemsSeparator.transform.localPosition = new Vector3(0, yPos, 0);
        yPos -= _packageHeight + _packageOffset * 0.75f;
        RefreshFollowAndLikeFacebookPackages();
        if (!FacebookUnityManager.Instance.IsLoggedIn && ParametersManager.Instance.IsFirstFacebookLogin)
        {
            logInFacebook.transform.localPosition = new Vector3(0, yPos, 0);
            followOnFacebook.transform.localPosition = new Vector3(0, yPos, 0);
            yPos -= _packageHeight + _packageOffset;
        }

        watchAds.transform.localPosition = new Vector3(0, yPos, 0);
        yPos -= _packageHeight + _packageOffset;
    }

    public void RefreshFollowAndLikeFacebookPackages()
    {
        if (followOnFacebook != null)
        {
            followOnFacebook.gameObject.SetActive(false);
        }
        if (logInFacebook != null)
        {
            if (!FacebookUnityManager.Instance.IsLoggedIn && ParametersManager.Instance.IsFirstFacebookLogin)
            {
                logInFacebook.gameObject.SetActive(true);
            }
            else
            {
                logInFacebook.gameObject.SetActive(false);
            }
        }
    }

    public void CalculateContentLength()
    {
        float dif = Mathf.Abs(BottomMask.localPosition.y - TopMask.localPosition.y);

        if (!FacebookUnityManager.Instance.IsLoggedIn && ParametersManager.Instance.IsFirstFacebookLogin)
        {
            freeGemsPackageAmount = 3;
        }
        else
        {
            freeGemsPackageAmount = 2;
        }
        float contentLength = (packages.Count + freeGemsPackageAmount) * _packageHeight + (packages.Count + freeGemsPackageAmount - 0.5f) * _packageOffset + 4.5f;

        PackagesScrollableArea.ContentLength = dif > contentLength ? 0 : Mathf.Abs(dif - contentLength);
    }

    public void BuyPackage(int packageID)
    {
        foreach(MoneyPackageController item in packages)
        {
            if (item.ID == packageID)
            {
                _Buy(item);
                break;
            }
        }
    }

    public bool HavePackage(string packageIapId)
    {
        foreach (MoneyPackageController item in packages)
        {
            if (item.IAPID == packageIapId)
            {
                return true;
            }
        }
        return false;
    }

    public void BuyPackage(string packageIapId)
    {
        foreach (MoneyPackageController item in packages)
        {
            if (item.IAPID == packageIapId)
            {
                _Buy(item);
                break;
            }
        }
    }

    public void LogInFacebook()
    {
        if (!FacebookUnityManager.Instance.IsLoggedIn)
        {
            PopupsManager.Instance.ShowConnectToFBPopup();
        }
    }

    public void FollowOnFacebook()
    {
    }

    public void WatchAds()
    {
        //end cooldown
        if ((ParametersManager.Instance.WatchAdNextRewardDate - DateTime.Now).TotalSeconds < 0)
        {
            ParametersManager.Instance.AdsWatchedLast4Hours = 0;
            AdsManager.Instance.ConsiderShowingInterstitial(true);
        }
        else
        {
            if (ParametersManager.Instance.AdsWatchedLast4Hours < ParametersManager.Instance.MaxAdsWatchedIn4Hours)
            {
                AdsManager.Instance.ConsiderShowingInterstitial(true);
            }
            else
            {
                PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_AD_ALREADY_WATCHED"));
            }
        }
    }

    public void CheckPartners()
    {
    }

    private void _Buy(MoneyPackageController package)
    {
        PurchaseManager.Instance.BuyDirectly(package.IAPID, delegate(bool result, string transactionID) {
            if (result)
            {
                ParametersManager.Instance.AddHardCurrency(package.Amount, CurrencyOperationType.bought, true);
                PopupsManager.Instance.ShowPurchaseStatusPopup(true, package.PackageName);

                VaultManager.Instance.IAP(package.IAPID, transactionID, package.Price, package.ISOCurrency, ParametersManager.Instance.TotalIAPs == 0);
                FlurryUnityManager.Instance.IAP(XpLevelManager.Instance.Level, ParametersManager.Instance.CurrentlyUnlockedMapIndex, ParametersManager.Instance.HardCurrency, EnergyManager.Instance.Energy, package.IAPID, ParametersManager.Instance.TotalIAPs == 0);
                //Adx Report
                string packType = package.IAPID;
                if (packType.StartsWith("com.lanritix.puzzlesoccer."))
                {
                    packType = packType.Remove(0, "com.lanritix.puzzlesoccer.".Length);
                }

                    AdxManager.Instance.SendEvent("iap_" + packType, package.Price.ToString( ) ,  package.ISOCurrency);

                AppsFlyerUnityManager.Instance.SendPurchaseEvent("iap_" + packType, package.Price.ToString(), package.ISOCurrency);

                ParametersManager.Instance.IncreaseTotalIAPs();

                ParametersManager.Instance.LastIAPDate = DateTime.Now;
            }
            else
            {
                PopupsManager.Instance.ShowPurchaseStatusPopup(false, string.Empty);
            }
        }, delegate(bool result, string json, string signature, string transactionId) {
            if (result)
            {
                SwrveManager.Instance.ReportIap(package.IAPID, package.Price, package.ISOCurrency, json, signature, CurrencyType.hard.GetAnalyticsName(), package.Amount);
                AppsFlyerUnityManager.Instance.SendIap(package.IAPID, json, signature);
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
