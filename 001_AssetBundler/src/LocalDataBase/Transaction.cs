using System;

using Debug = UnityEngine.Debug;
using System.Diagnostics;

namespace LocalDataBase {
	/// <summary>
	/// Nested calls share one transaction. Only the outermost begins and commits.
	/// </summary>
	public static class Transaction
	{
		private static int count = 0;
		
		/// <summary>
		/// Execute the specified action and onError.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="onError">On error.</param>
		public static void Execute(Action action, Action<Exception> onError = null)
		{
			try {
				if (count == 0)
					DataService.Begin();

				count++;
				action.Invoke ();
				// Skipped on exception; the catch restores the depth.
				count--;

				if(count == 0)
					DataService.Commit();
			} catch (Exception e) {
				if (count > 1) {
					// Nested call: leave rollback and reporting to the outermost call.
					count--;
					throw;
				}
				try {
					count = 0;
					DataService.Rollback();
				} catch (Exception el) {
					// If rollback fails the database file is deleted.
					DataService.ClearDBFile ();
					Debug.LogError (el.Message + "\n" + e.Message);
				}

				// The outermost call does not rethrow; without onError exceptions are only logged.
				if (onError == null)
					Debug.LogError (e.Message);
				else
					onError.Invoke(e);
			}
		}
	}
}
