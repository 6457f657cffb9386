/*
 * Wraps GoogleIAB billing for in-app purchases. Init builds the product list, registers the event
 * handlers and starts billing; once billing is confirmed, an inventory query loads product data
 * and settles purchases the player already owns. BuyRequest or BuyDirectly stores one pair of
 * callbacks and starts a purchase, and the success, failure and verification events report to
 * VaultManager and invoke those callbacks. isManagerReady becomes true only after the inventory
 * arrives, and OnApplicationPause retries Init on resume if billing never became ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    private static PurchaseManager _instance = null;

    public static PurchaseManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // The first instance keeps the singleton; later ones stay in the scene but Instance never
        // points to them.
        if (_instance != null)
        {
            // already created
            return;
        }

        _instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init()
    {
        // Readiness is reset, then each gem pack's iAPID and the youth academy product ID are
        // added to ProductsToRequest.
        isManagerReady = false;

        for (int i = 0; i < ShopMoneyManager.GemPacksArrayList.Count; i++)
        {
            Hashtable gemHashtable = ShopMoneyManager.GemPacksArrayList[i] as Hashtable;
            ProductsToRequest.Add(gemHashtable["iAPID"].ToString());
        }
        ProductsToRequest.Add("com.lanritix.puzzlesoccer.youth_academy");

        InitInProgress = true;
        // ShouldBeInitialized tells OnApplicationPause that Init was requested at least once.
        ShouldBeInitialized = true;

        string key = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        // initialize store
        GoogleIABManager.billingSupportedEvent += () =>
        {
            // Inventory is queried only after billing is confirmed as supported.
            InitInProgress = false;
            isIAP_Android_Ready = true;
            Debug.Log("IAP Billing supported v3");

            GoogleIAB.queryInventory(ProductsToRequest.ToArray());
        };

        GoogleIABManager.billingNotSupportedEvent += (obj) =>
        {
            InitInProgress = false;
            isIAP_Android_Ready = false;
            Debug.LogError("IAO Billing error : " + obj);
        };

        GoogleIAB.init(key);
        GoogleIAB.setAutoVerifySignatures(true);

        GoogleIABManager.consumePurchaseSucceededEvent += (purchase) =>
        {
            Debug.Log("Consumed purchase: " + purchase.productId);
        };

        GoogleIABManager.consumePurchaseFailedEvent += (e) =>
        {
            Debug.Log("Consume purchase failed: " + e);
        };

        GoogleIABManager.queryInventorySucceededEvent += (purchases, allProducts) =>
        {
            Debug.Log("Received total purchases: " + purchases.Count);

            // Every owned product except the youth academy one is consumed so it can be bought
            // again. The academy purchase is kept and, if not yet active, it activates the
            // academy, sets the next reward date to now and adds FreeSlotsWithYouthAcademy to
            // SquadCapacity.
            purchases.ForEach(x =>
                {
                    Debug.Log("purchases : " + x.productId + " state : " + x.purchaseState + " time : " + x.purchaseTime);

                    if (x.productId != "com.lanritix.puzzlesoccer.youth_academy")
                    {
                        GoogleIAB.consumeProduct(x.productId);
                    }
                    else if (x.productId == "com.lanritix.puzzlesoccer.youth_academy" && !ParametersManager.Instance.YouthAcademyActivated)
                    {
                        Debug.Log("Unlock youth academy!");
                        ParametersManager.Instance.YouthAcademyActivated = true;
                        ParametersManager.Instance.YouthAcademyNextRewardDate = DateTime.Now;
                        ParametersManager.Instance.SquadCapacity += ParametersManager.Instance.FreeSlotsWithYouthAcademy;
                    }
                });

            Debug.Log("Received total products: " + allProducts.Count);

            allProducts.ForEach(y =>
                {
                    Debug.Log(y.ToString());
                });

            // Product data is stored before ShopMoneyManager builds its packages from it, and
            // readiness is set last.
            AllProducts = allProducts;

            if (ShopMoneyManager.Instance != null)
            {
                ShopMoneyManager.Instance.InitPackages();
            }

            isManagerReady = true;
        };

        GoogleIABManager.queryInventoryFailedEvent += (e) =>
        {
            Debug.Log("queryInventoryFailedEvent: " + e);
        };

        GoogleIABManager.purchaseFailedEvent += (e, r) =>
        {
            // On failure the attempted product is reported as Invalid, both callbacks receive
            // false with empty strings, and IsWhilePurchase is cleared.
            VaultManager.Instance.ReceiptValidation(currentProductID, string.Empty, string.Empty, "Invalid");
            Debug.Log("PURCHASE ERROR " + e + ", response: " + r);
            if (_resultCallback != null)
                _resultCallback(false, string.Empty);
            if (_verifiedCallback != null)
                _verifiedCallback(false, string.Empty, string.Empty, string.Empty);
            IsWhilePurchase = false;
        };

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += onPurchaseSuccessful;


    }

    /// <summary>
    /// Acts only on resume (pauseStatus false), and retries Init when billing is not ready, no Init
    /// is in progress and Init was requested before.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            return;
        }

        if (!isIAP_Android_Ready && !InitInProgress && ShouldBeInitialized)
        {
            Init();
        }
    }

    public bool IsWhilePurchase = false;

    /// <summary>
    /// Reports the purchase to VaultManager as Verified with its order ID and token, consumes it
    /// unless it is the youth academy product, then passes true and the purchase token to the
    /// result callback.
    /// </summary>
    public void onPurchaseSuccessful(GooglePurchase purchase)
    {
        VaultManager.Instance.ReceiptValidation(purchase.productId, purchase.orderId, purchase.purchaseToken, "Verified");

        if (purchase.productId != "com.lanritix.puzzlesoccer.youth_academy")
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }

        if (_resultCallback != null)
            _resultCallback(true, purchase.purchaseToken);
        IsWhilePurchase = false;
    }

    /// <summary>
    /// Passes the raw purchase JSON and signature to the verification callback, with an empty
    /// fourth argument.
    /// </summary>
    public void purchaseCompleteAwaitingVerificationEvent(string json, string signature)
    {
        if (_verifiedCallback != null)
            _verifiedCallback(true, json, signature, string.Empty);
    }

    #region public methods

    public bool isManagerReady { get; private set; }
    private bool isIAP_Android_Ready = false;

    /// <summary>
    /// Logs an error when billing is not ready and does nothing otherwise.
    /// </summary>
    public void InitStore()
    {
        if (!isIAP_Android_Ready)
        {
            Debug.LogError("IAP is not ready!");
            return;
        }
    }

    /// <summary>
    /// Starts a purchase without checking readiness; the callbacks replace any stored by an earlier
    /// request, so only the latest request's callbacks are invoked.
    /// </summary>
    public void BuyRequest(string packageID, Action<bool, string> resultCallback = null,
                                            Action<bool, string, string, string> verifiedCallback = null)
    {
        _resultCallback = resultCallback;
        _verifiedCallback = verifiedCallback;

        Debug.Log("We are requesting following package ID = " + packageID);
        currentProductID = packageID;
        GoogleIAB.purchaseProduct(packageID);
    }

    private string currentProductID = string.Empty;

    /// <summary>
    /// Unlike BuyRequest, this shows a signed-out popup and returns without storing callbacks when
    /// billing is not ready, though currentProductID is updated first.
    /// </summary>
    public void BuyDirectly(string packageID, Action<bool, string> callback = null,
                                            Action<bool, string, string, string> verifiedCallback = null)
    {
        Debug.LogWarning("Buy Directly " + packageID);
        currentProductID = packageID;
        if (!isIAP_Android_Ready)
        {
            PopupsManager.Instance.ShowInformationPopup(Localization.instance.Get("ID_SHOP_SIGNED_OUT_DESC"),
                                    Localization.instance.Get("ID_SHOP_SIGNED_OUT_TITLE"));
            return;
        }
        _resultCallback = callback;
        _verifiedCallback = verifiedCallback;
        GoogleIAB.purchaseProduct(packageID);
    }

    public void RestorePurchases()
    {
        Debug.LogError("RestorePurchases");
    }


    #endregion

    private void ShowPurchaseInProgressPopup(bool show, bool restorePopup = false)
    {
        PopupsManager.Instance.ShowPurchaseInProgress(show, restorePopup);
    }

    bool restorePurchaseInProgress = false;
    private float TimeShow = 0f;
    private float MinTime = 1f;
    private bool hideInProgress = false;

    /// <summary>
    /// Keeps the restore popup up for at least MinTime seconds. Shown at Time.time 10.0 and hidden
    /// at 10.4, the elapsed 0.4 is not above 1, so the hide waits a full MinTime through
    /// Utils.WaitForSecondsUtils, and hideInProgress drops further hide calls meanwhile.
    /// </summary>
    private void ShowRestorePopup(bool show)
    {
        if (show)
        {
            TimeShow = Time.time;
            PopupsManager.Instance.ShowPurchaseInProgress(show, true);
            return;
        }

        if (hideInProgress)
        {
            return;
        }

        if (Time.time - TimeShow > MinTime)
        {
            PopupsManager.Instance.ShowPurchaseInProgress(show, true);
        }
        else
        {
            hideInProgress = true;
            Utils.WaitForSecondsUtils(this, MinTime, () =>
            {
                hideInProgress = false;
                PopupsManager.Instance.ShowPurchaseInProgress(show, true);
            });
        }

    }

    bool InitInProgress = false;
    bool ShouldBeInitialized = false;

    #region private variables

    /// <summary>
    /// Only one pair of callbacks is held at a time, and each purchase request sets it.
    /// </summary>
    private Action<bool, string> _resultCallback = null;
    private Action<bool, string, string, string> _verifiedCallback = null;

    /// <summary>
    /// Filled from the inventory query.
    /// </summary>
    public List<GoogleSkuInfo> AllProducts = new List<GoogleSkuInfo>();

    private List<string> ProductsToRequest = new List<string>();

    #endregion


}
