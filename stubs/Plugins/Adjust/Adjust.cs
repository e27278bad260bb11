// Stands in for the Adjust SDK (com.adjust.sdk): not rebuilt; start and tracked events are logged.
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment
	{
		Sandbox,
		Production,
	}

	public enum AdjustLogLevel
	{
		Verbose,
		Debug,
		Info,
		Warn,
		Error,
		Assert,
		Suppress,
	}

	public class AdjustConfig
	{
		internal readonly string appToken;
		internal readonly AdjustEnvironment environment;
		internal AdjustLogLevel logLevel = AdjustLogLevel.Info;

		/// <summary>
		/// allowSuppressLogLevel is ignored here; in the Adjust SDK, the Suppress level takes
		/// effect only when it is true.
		/// </summary>
		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			this.appToken = appToken;
			this.environment = environment;
		}

		public void setLogLevel(AdjustLogLevel logLevel)
		{
			this.logLevel = logLevel;
		}
	}

	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal double? revenue;
		internal string currency;
		internal string transactionId;

		public AdjustEvent(string eventToken)
		{
			this.eventToken = eventToken;
		}

		public void setRevenue(double amount, string currency)
		{
			this.revenue = amount;
			this.currency = currency;
		}

		public void setTransactionId(string transactionId)
		{
			this.transactionId = transactionId;
		}
	}

	public static class Adjust
	{
		static bool started;

		/// <summary>
		/// Reports only whether start ran in this stub; the Adjust SDK reports its enabled state,
		/// which setEnabled changes.
		/// </summary>
		public static bool isEnabled()
		{
			return started;
		}

		public static void start(AdjustConfig adjustConfig)
		{
			started = true;
			Debug.Log("Adjust.start: " + adjustConfig.appToken + " (" + adjustConfig.environment + ", log " + adjustConfig.logLevel + ")");
		}

		public static void trackEvent(AdjustEvent adjustEvent)
		{
			Debug.Log("Adjust.trackEvent: " + adjustEvent.eventToken
				+ (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : "")
				+ (adjustEvent.transactionId != null ? " transaction " + adjustEvent.transactionId : ""));
		}
	}
}
