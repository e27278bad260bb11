// Stands in for Prime31's Google Play billing plug-in (GoogleIAB): a store with nothing paid; only a test's own call (SetPurchase) may set a purchase.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GoogleIAB
{
	// The plug-in's code for a purchase flow the user left without paying.
	const int UserCanceledResponse = -1005;

	static readonly List<GooglePurchase> purchases = new List<GooglePurchase>();

	// For tests only: marks the product as paid for, so the next purchaseProduct of it succeeds and
	// queryInventory lists it until it is consumed.
	public static void SetPurchase(GooglePurchase purchase)
	{
		purchases.Add(purchase);
	}

	public static void init(string publicKey)
	{
		Debug.Log("GoogleIAB.init");
		GoogleIABManager.Raise(() => GoogleIABManager.OnBillingSupported());
	}

	// The store lists each product asked for, named after it, at a price of 0 (the store's own prices are not
	// here); the paid, unconsumed purchases are listed.
	public static void queryInventory(string[] skus)
	{
		Debug.Log("GoogleIAB.queryInventory: " + string.Join(", ", skus));
		var owned = purchases.ToList();
		var products = skus.Select(s => new GoogleSkuInfo { productId = s, title = s, description = "", price = "0", priceCurrencyCode = "" }).ToList();
		GoogleIABManager.Raise(() => GoogleIABManager.OnQueryInventorySucceeded(owned, products));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB.purchaseProduct: " + sku);
		var purchase = purchases.FirstOrDefault(p => p.productId == sku);
		if (purchase != null)
		{
			GoogleIABManager.Raise(() => GoogleIABManager.OnPurchaseSucceeded(purchase));
		}
		else
		{
			GoogleIABManager.Raise(() => GoogleIABManager.OnPurchaseFailed("not paid: " + sku, UserCanceledResponse));
		}
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("GoogleIAB.consumeProduct: " + sku);
		var purchase = purchases.FirstOrDefault(p => p.productId == sku);
		if (purchase != null)
		{
			purchases.Remove(purchase);
			GoogleIABManager.Raise(() => GoogleIABManager.OnConsumePurchaseSucceeded(purchase));
		}
		else
		{
			GoogleIABManager.Raise(() => GoogleIABManager.OnConsumePurchaseFailed("not owned: " + sku));
		}
	}
}
