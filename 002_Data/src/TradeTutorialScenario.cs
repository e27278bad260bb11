/*
 * Stores message rows read from a spreadsheet and looks them up by key through a lazily created
 * instance of a Resources prefab.
 */
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class TradeTutorialScenario : MonoBehaviour
{
	private static TradeTutorialScenario instance;

#pragma warning disable 0649
	[SerializeField]
	private List<Scenario> scenarios;
#pragma warning restore 0649
	
	public void UpdateSpreadsheet (SpreadsheetWorkbook book)
	{
		this.scenarios = new List<Scenario> ();
		// Row 0 is skipped as a header, rows starting with '#' are skipped, and a row starting
		// with '[EOF]' stops reading; columns are key, message, animation.
		for (int i = 1, count = book.GetRowCount (0); i < count; ++i) {
			if (book.GetString (0, i, 0).StartsWith ("#")) {
				continue;
			}
			if (book.GetString (0, i, 0).StartsWith ("[EOF]")) {
				break;
			}
			int clm = 0;
			var key = book.GetString (0, i, clm++);
			var message = book.GetString (0, i, clm++);
			var animation = book.GetString (0, i, clm++);
			this.scenarios.Add (new Scenario () {
				key = key,
				message = message,
				animation = animation,
			});
		}
	}

	private static TradeTutorialScenario Instance {
		get {
			if (instance == null) {
				var prefab = Resources.Load ("Prefabs/Tutorial/TradeTutorialScenario");
				var go = Instantiate (prefab) as GameObject;
				instance = go.GetComponent<TradeTutorialScenario> ();
				go.hideFlags = HideFlags.HideInHierarchy;
			}
			return instance;
		}
	}
	
	[System.Serializable]
	private struct Scenario
	{
		public string key;
		public string message;
		public string animation;
	}

	/// <summary>
	/// Matches keep row order, so GetMessages and GetAnimations line up by index; an unknown key
	/// gives empty lists.
	/// </summary>
	public static List<string> GetMessages (string key)
	{
		return Instance.scenarios.Where (s => s.key == key).Select (s => s.message).ToList ();
	}

	public static List<string> GetAnimations (string key)
	{
		return Instance.scenarios.Where (s => s.key == key).Select (s => s.animation).ToList ();
	}
}
