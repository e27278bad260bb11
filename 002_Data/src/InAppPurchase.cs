/*
 * Wraps Google Play in-app billing. ProductList fetches product ids from the server for the
 * google_play market and queries the store inventory; the inventory event turns the SKUs into
 * products and sends any purchases still owned back to the server with the restore callback.
 * Purchases and consumptions run one at a time through a static job queue: a Purchase job starts
 * the store purchase, its success sends the receipt to the server, and the server's receipt
 * enqueues a Consume job. Consuming that job reports the amount and bonus. Initialize must run
 * first, since results arrive through the billing events it subscribes.
 */
using System;
using System.Collections.Generic;
using ZaldeTia;
using Api;
using UnityEngine;

public class InAppPurchase
{
	public static string basePath = "/in_app_purchase";

	public string productId;
	public string transactionId;
	
	public InAppPurchase(GooglePurchase purchase)
	{
		productId = purchase.productId;
		transactionId = purchase.orderId;
	}

	/// <summary>
	/// The callback receives the restored purchase, then the granted amount and bonus amount.
	/// </summary>
	public static void Initialize(Action<InAppPurchase, int, int> onRestoreSuccess)
	{
		GooglePlay.Initialize(onRestoreSuccess);
	}

	public static void ProductList(Action<List<InAppProduct>> onSuccess, Action<string> onError = null)
	{
		GooglePlay.ProductList(onSuccess, onError);
	}

	public static void Purchase(InAppProduct product, Action<InAppPurchase, int, int> onSuccess, Action<HTTPErrorResponse> onError, Action onCancel)
	{
		GooglePlay.PurchaseProduct(product, onSuccess, onError, onCancel);
	}

	public class GooglePlay
	{
		/// <summary>
		/// This is the purchase-failed response code that is treated as the user cancelling.
		/// </summary>
		private const int UserCanceledResponse = -1005;

		/// <summary>
		/// These are the callbacks for the single pending product-list request; a new ProductList
		/// call overwrites them, and either inventory event clears them.
		/// </summary>
		private static Action<List<InAppProduct>> productListSuccessCallback;
		private static Action<string> productListFailureCallback;
		public static Action<InAppPurchase, int> productPurchaseSuccessCallback;
		public static Action<string> productPurchaseFailureCallback;
		
		/// <summary>
		/// Holds waiting jobs only, because the running job has already been dequeued into
		/// currentJob. The purchase and consume event handlers read currentJob, so those events
		/// expect a job to be running.
		/// </summary>
		private static Queue<GooglePlayJob> jobs = new Queue<GooglePlayJob>();
		private static GooglePlayJob currentJob;
		/// <summary>
		/// This callback is used for purchases found in the inventory and is replaced on each
		/// Initialize call.
		/// </summary>
		private static Action<InAppPurchase, int, int> onRestoreSuccess;

		/// <summary>
		/// Guards the event subscriptions, since subscribing twice would run each handler twice per
		/// event.
		/// </summary>
		private static bool eventInitialized = false;

		// Register billing event callbacks & setup game specific Base64-encoded RSA public key
		public static void Initialize(Action<InAppPurchase, int, int> onRestoreSuccess)
		{
			if (!eventInitialized)
			{
				GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
				GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
				GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
				GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
				GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
				GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
				GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
				GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

				// Initialize in-app billing
				GoogleIAB.init(NativeConfig.GooglePlay.publicKey);

				eventInitialized = true;
			}

			GooglePlay.onRestoreSuccess = onRestoreSuccess;
		}

		// Events

		private static void billingSupportedEvent()
		{
			Debug.Log("billingSupportedEvent");
		}

		private static void billingNotSupportedEvent(string error)
		{
			Debug.Log("billingNotSupportedEvent: " + error);
		}

		public static void ProductList(Action<List<InAppProduct>> onSuccess = null, Action<string> onError = null)
		{
			Debug.Log("Product List");

			productListSuccessCallback = onSuccess;
			productListFailureCallback = onError;

			string market = "google_play";
			// The server supplies the SKU list; the store's answer arrives later through
			// queryInventorySucceededEvent or queryInventoryFailedEvent.
			InAppPurchaseApi.ProductIds(market, skus =>
				{
					Debug.Log("List of Products: " + string.Join(", ", skus));
					GoogleIAB.queryInventory(skus);
				});
		}

		private static void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{ 
			Debug.Log("queryInventorySucceededEvent. total purchases: " + purchases.Count + ", total skus: " + skus.Count);

			List<InAppProduct> productList = new List<InAppProduct>();
			foreach (GoogleSkuInfo gki in skus)
			{
				productList.Add(new InAppProduct(gki));
			}

			// Owned purchases found here are sent to the server as restores and, once dispensed,
			// consumed through the queue, reporting through onRestoreSuccess with no error or
			// cancel callback.
			if (purchases.Count > 0)
			{
				foreach (GooglePurchase purchase in purchases)
				{
					sendPurchaseToServer(purchase, onRestoreSuccess);
				}
			}

			if (productListSuccessCallback != null)
			{
				productListSuccessCallback(productList);
			}
			
			ClearProductListCallbacks();
		}

		private static void queryInventoryFailedEvent(string error)
		{
			Debug.Log("queryInventoryFailedEvent: " + error);

			if (productListFailureCallback != null)
			{
				productListFailureCallback(error);
			}

			ClearProductListCallbacks();
		}

		private static void ClearProductListCallbacks()
		{
			productListSuccessCallback = null;
			productListFailureCallback = null;
		}

		public static void PurchaseProduct(InAppProduct product, Action<InAppPurchase, int, int> onSuccess = null, Action<HTTPErrorResponse> onError = null, Action onCancel = null)
		{
			Debug.Log(string.Format("Enqeue Purchase: {0}", product.productId));
			EnqueueJob(new GooglePlayJob(product, onSuccess, onError, onCancel));
		}

		private static void purchaseSucceededEvent(GooglePurchase purchase)
		{
			Debug.Log("purchaseSucceededEvent: " + purchase);
			// The Purchase job's callbacks travel with the receipt, so the Consume job enqueued
			// after the server answers reports to the same caller.
			sendPurchaseToServer(purchase, currentJob.onSuccess, currentJob.onError, currentJob.onCancel);
		}

	    /// <summary>
	    /// Posts the platform, the purchase's original JSON and its signature. A Consume job is
	    /// queued only when the server answers with a receipt; on an HTTP error, onError gets the
	    /// response.
	    /// </summary>
	    private static void sendPurchaseToServer(GooglePurchase purchase, Action<InAppPurchase, int, int> onSuccess, Action<HTTPErrorResponse> onError = null, Action onCancel = null)
	    {
	        WWWForm form = new WWWForm();
	        form.AddField("platform", "google_play");
	        form.AddField("receipt", purchase.originalJson);
	        form.AddField("signature", purchase.signature);

	        InAppPurchaseApi.Dispense(form, receipt =>
				{
					Debug.Log(string.Format("Enqueue purchase: {0}", purchase.productId));
					EnqueueJob(new GooglePlayJob(new InAppPurchase(purchase), receipt, onSuccess, onError, onCancel));
				}, res =>
				{
					Debug.Log("IAP Error: " + res.StatusCode + " " + res.StatusDescription);
					if (onError != null) {
						onError(res);
					}
				});
	    }

		private static void purchaseFailedEvent(string error, int response)
		{
			Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
			// A cancelled purchase runs onCancel and then still runs onError, passing null because
			// there is no HTTP response.
			if (response == UserCanceledResponse && currentJob.onCancel != null)
			{
				currentJob.onCancel();
			}

			if (currentJob.onError != null)
			{
				currentJob.onError(null);
			}

			// Moves on to the next waiting job whatever the outcome.
			DequeueJob();
		}

		private static void consumePurchaseSucceededEvent(GooglePurchase purchase)
		{
			Debug.Log("consumePurchaseSucceededEvent: " + purchase);
			if (currentJob.onSuccess != null)
			{
				// Only Consume jobs carry a receipt; amount and bonusAmount come from the server's
				// answer for this purchase.
				currentJob.onSuccess(new InAppPurchase(purchase), currentJob.receipt.amount, currentJob.receipt.bonusAmount);
			}

			DequeueJob();
		}

		private static void consumePurchaseFailedEvent(string error)
		{
			Debug.Log("consumePurchaseFailedEvent: " + error);
			if (currentJob.onError != null)
			{
				currentJob.onError(null);
			}

			DequeueJob();
		}

		/// <summary>
		/// Manage in-app job queue to avoid simultaneous purchases & consumptions
		/// </summary>

		private static void EnqueueJob(GooglePlayJob job)
		{
			// Enqueue Jobs
			jobs.Enqueue(job);
			Debug.Log(string.Format("Queue: {0} purchases and consumptions left", jobs.Count));
			// Starts the job at once when nothing else was waiting. With one job already waiting,
			// the count becomes 2 and the new job waits for a later DequeueJob. Right after a
			// purchase, its Consume job therefore starts immediately.
			if (jobs.Count <= 1)
			{
				// if it is the first job, execute it immediately; the other Jobs will begin after this one
				DequeueJob();
			}
			// otherwise, it'll automatically continue from current job to next job
		}

		private static void DequeueJob()
		{
			// Cleared first so that currentJob is null once the queue runs dry.
			currentJob = null;

			if (jobs.Count > 0)
			{
				currentJob = jobs.Dequeue();
				switch (currentJob.jobType)
				{
					case GooglePlayJob.JobType.Purchase:
						Debug.Log(string.Format("Dequeue Purchase: {0}", currentJob.product.productId));
						GoogleIAB.purchaseProduct(currentJob.product.productId);
						break;
					case GooglePlayJob.JobType.Consume:
						Debug.Log(string.Format("Dequeue Consumption: {0}", currentJob.purchase.productId));
						GoogleIAB.consumeProduct(currentJob.purchase.productId);
						break;
					default:
						Debug.Log("Undefined job... moving to next job");
						// Skips a job of unknown type by starting the next one.
						DequeueJob();
						break;
				}
			}
			else
			{
				Debug.Log("No jobs left in queue");
			}
		}
	}

	/// <summary>
	/// One queued billing step: a Purchase job holds the product, and a Consume job holds the
	/// purchase and its server receipt. Both carry the caller's callbacks.
	/// </summary>
	public class GooglePlayJob
	{
		public JobType jobType;
		public InAppProduct product;
		public InAppPurchase purchase;
		public ServerReceipt receipt;
		public Action<InAppPurchase, int, int> onSuccess = null;
		public Action<HTTPErrorResponse> onError = null;
		public Action onCancel = null;

		// For purchases
		public GooglePlayJob(InAppProduct product, Action<InAppPurchase, int, int> onSuccess, Action<HTTPErrorResponse> onError, Action onCancel)
		{
			this.jobType = JobType.Purchase;
			this.product = product;

			this.onSuccess = onSuccess;
			this.onError = onError;
			this.onCancel = onCancel;
		}

		// For consumption
		public GooglePlayJob(InAppPurchase purchase, ServerReceipt receipt, Action<InAppPurchase, int, int> onSuccess, Action<HTTPErrorResponse> onError, Action onCancel)
		{
			this.jobType = JobType.Consume;
			this.purchase = purchase;
			this.receipt = receipt;

			this.onSuccess = onSuccess;
			this.onError = onError;
			this.onCancel = onCancel;
		}

		public enum JobType { Purchase, Consume }
	}

	/// <summary>
	/// The server's answer to a dispensed purchase; amount and bonusAmount go to the success
	/// callback after consumption.
	/// </summary>
	public class ServerReceipt
	{
		public string productId;
		public int amount;
		public int bonusAmount;
		public int price;
	}
}
