// Stands in for the SocialWorker share plug-in: no share apps on this machine, so posts are logged and answered NotAvailable.
using System;
using UnityEngine;

namespace SWorker
{
	public enum SocialWorkerResult
	{
		Success,
		NotAvailable,
		Failure,
	}

	public class SocialWorker : MonoBehaviour
	{
		public static void PostTwitter(string message, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Debug.Log("SocialWorker.PostTwitter: " + message + " " + imagePath);
			if (onResult != null)
			{
				onResult(SocialWorkerResult.NotAvailable);
			}
		}

		public static void PostLine(string message, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Debug.Log("SocialWorker.PostLine: " + message + " " + imagePath);
			if (onResult != null)
			{
				onResult(SocialWorkerResult.NotAvailable);
			}
		}
	}
}
