// Stands in for BestHTTP's logger: the level below which the plug-in's own messages are dropped.
namespace BestHTTP.Logger
{
	public enum Loglevels
	{
		All,
		Information,
		Warning,
		Error,
		Exception,
		None,
	}

	public interface ILogger
	{
		Loglevels Level { get; set; }
	}

	public class DefaultLogger : ILogger
	{
		public Loglevels Level { get; set; } = Loglevels.Error;

		internal void Log(Loglevels level, string division, string message)
		{
			if (level < Level)
			{
				return;
			}
			if (level >= Loglevels.Error)
			{
				UnityEngine.Debug.LogError("[BestHTTP " + division + "] " + message);
			}
			else
			{
				UnityEngine.Debug.Log("[BestHTTP " + division + "] " + message);
			}
		}
	}
}
