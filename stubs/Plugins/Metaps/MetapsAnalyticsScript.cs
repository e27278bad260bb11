// Stands in for the Metaps analytics SDK: not rebuilt; tracked events and purchases are logged.
using UnityEngine;

public static class MetapsAnalyticsScript
{
	public static void TrackEvent(string category, string name)
	{
		Debug.Log("MetapsAnalytics.TrackEvent: " + category + " " + name);
	}

	public static void TrackPurchase(string productId, double price, string currencyCode)
	{
		Debug.Log("MetapsAnalytics.TrackPurchase: " + productId + " " + price + " " + currencyCode);
	}
}
