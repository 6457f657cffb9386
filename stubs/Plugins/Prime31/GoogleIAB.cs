// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB, GoogleIABManager's events,
// GooglePurchase, GoogleSkuInfo): a store that takes no payment. Answers arrive on the next frame,
// as the plugin's do. Billing is supported; the inventory lists the asked products found in
// StandInPriceMicros and the purchases still owned; a purchase fails unless a test has called
// StandInPayNextPurchase, whose purchase JSON and signature are then checked against the key given
// to init when signatures are verified automatically, like the plugin does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string price { get; set; }
	public long priceAmountMicros { get; set; }
	public string priceCurrencyCode { get; set; }
}

public class GooglePurchase
{
	public string orderId { get; set; }
	public string productId { get; set; }
	public int purchaseState { get; set; }
	public long purchaseTime { get; set; }
	public string purchaseToken { get; set; }
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported()
	{
		if (billingSupportedEvent != null)
			billingSupportedEvent();
	}

	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void PurchaseCompleted(string json, string signature, GooglePurchase purchase)
	{
		if (purchaseCompleteAwaitingVerificationEvent != null)
			purchaseCompleteAwaitingVerificationEvent(json, signature);
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(purchase);
	}

	internal static void PurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}

	internal static void ConsumeSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
			consumePurchaseSucceededEvent(purchase);
	}

	internal static void ConsumeFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}

public static class GoogleIAB
{
	// The store's product list: product id -> price in millionths of StandInCurrencyCode.
	public static Dictionary<string, long> StandInPriceMicros = new Dictionary<string, long>();
	public static string StandInCurrencyCode = "USD";

	// Purchases paid and not yet consumed.
	public static readonly List<GooglePurchase> StandInOwned = new List<GooglePurchase>();

	static string publicKey;
	static bool autoVerify;
	static string paidJson;
	static string paidSignature;

	/// <summary>
	/// A test's own call: the next purchase is answered as paid with this purchase data (Google's
	/// purchase JSON: orderId, productId, purchaseTime, purchaseState, purchaseToken) and signature.
	/// </summary>
	public static void StandInPayNextPurchase(string purchaseJson, string signature)
	{
		paidJson = purchaseJson;
		paidSignature = signature;
	}

	public static void init(string key)
	{
		publicKey = key;
		StandInEngine.PostToMainThread(GoogleIABManager.BillingSupported);
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		autoVerify = shouldVerify;
	}

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			long micros;
			if (StandInPriceMicros.TryGetValue(sku, out micros))
				products.Add(new GoogleSkuInfo
				{
					productId = sku,
					priceAmountMicros = micros,
					priceCurrencyCode = StandInCurrencyCode,
					price = (micros / 1000000m).ToString("0.00", CultureInfo.InvariantCulture) + " " + StandInCurrencyCode
				});
		}
		List<GooglePurchase> owned = StandInOwned.Where(p => skus.Contains(p.productId)).ToList();
		StandInEngine.PostToMainThread(() => GoogleIABManager.QueryInventorySucceeded(owned, products));
	}

	public static void purchaseProduct(string sku)
	{
		string json = paidJson;
		string signature = paidSignature;
		paidJson = paidSignature = null;
		if (json == null)
		{
			StandInEngine.PostToMainThread(() => GoogleIABManager.PurchaseFailed("Purchase not paid", 1));
			return;
		}
		if (autoVerify && !Verified(publicKey, json, signature))
		{
			StandInEngine.PostToMainThread(() => GoogleIABManager.PurchaseFailed("Signature verification failed", -1003));
			return;
		}
		GooglePurchase purchase = JsonSerializer.Deserialize<GooglePurchase>(json);
		StandInOwned.Add(purchase);
		StandInEngine.PostToMainThread(() => GoogleIABManager.PurchaseCompleted(json, signature, purchase));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = StandInOwned.FirstOrDefault(p => p.productId == sku);
		if (purchase != null)
		{
			StandInOwned.Remove(purchase);
			StandInEngine.PostToMainThread(() => GoogleIABManager.ConsumeSucceeded(purchase));
		}
		else
			StandInEngine.PostToMainThread(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku));
	}

	// Google's check: an SHA1withRSA signature of the purchase JSON, against the app's base64
	// X.509 public key.
	internal static bool Verified(string key, string json, string signature)
	{
		try
		{
			using (RSA rsa = RSA.Create())
			{
				int read;
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key), out read);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}
		}
		catch (Exception)
		{
			return false;
		}
	}
}
