/*
 * Holds the campaign period for a costume-pattern lineup, whose master ids arrive as one
 * comma-separated string.
 */
using System;
using UnityEngine;

[Serializable ()]
public class EvtCostumePatternLineup
{
	public GameTime startAt;
	public GameTime endAt;
	public string costumePatternIds;

	int[] lineupMstIds;

	public EvtCostumePatternLineup ()
	{
	}

	public bool IsCampaign {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= endAt;
		}
	}

	/// <summary>
	/// Parsed once and then cached: "3,7,12" becomes [3, 7, 12]. An entry that is not an integer
	/// makes int.Parse throw.
	/// </summary>
	public int[] LineupMstIds {
		get {
			if (lineupMstIds == null) {
				var strIds = costumePatternIds.Split (',');
				lineupMstIds = new int[strIds.Length];
				for (int i = 0; i < strIds.Length; ++i) {
					lineupMstIds [i] = int.Parse (strIds [i]);
				}
			}
			return lineupMstIds;
		}
	}
}
