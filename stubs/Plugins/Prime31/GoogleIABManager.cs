// Stands in for Prime31's GoogleIABManager: the billing events, raised on the frame after the call, as the store's answers arrive.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	/// <summary>
	/// Nothing in this stub raises this event or queryInventoryFailedEvent, so billing always looks
	/// supported and every inventory query succeeds; the Prime31 plug-in raises them when the store
	/// reports those failures.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABEvents runner;

	internal static void Raise(Action raise)
	{
		if (runner == null)
		{
			var go = new GameObject("GoogleIABManager");
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoogleIABEvents>();
		}
		runner.pending.Add(raise);
	}

	internal static void OnBillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void OnPurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
	}

	internal static void OnPurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
	}

	internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
	}

	internal static void OnConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
	}
}

// Raises the queued billing events in its next Update.
public sealed class GoogleIABEvents : MonoBehaviour
{
	internal readonly List<Action> pending = new List<Action>();

	void Update()
	{
		var now = pending.ToArray();
		pending.Clear();
		foreach (var raise in now)
		{
			raise();
		}
	}
}
