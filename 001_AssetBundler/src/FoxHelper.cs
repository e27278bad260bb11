 /*
  * Static send and log entry points, each with an empty body, so every call returns without doing
  * anything.
  */
 using UnityEngine;

public class FoxHelper
{
	public static void SendInstall(FoxEnvironment env)
	{
	}

	public static void SendStartSession(string sceneName)
	{
	}

	public static void SendEventPurchase(string foxSku, string itemName, double price)
	{
	}

	public static void SendLtv(int cvId)
	{
	}

	public static void SendLtvWithPrice(int cvId, string foxSku, int price)
	{
	}

	public static void SendLtvWithLevel(int cvId, int lv)
	{
	}

	static void Log(string message)
	{
	}
}
