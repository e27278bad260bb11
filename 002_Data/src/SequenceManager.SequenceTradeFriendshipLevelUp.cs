/*
 * Plays the city friendship level-up cut-in, taken from the CutinTradeFriendshipLevelUp UI. It
 * uses the city and the old and new levels given to SetParameters. It ends once the cut-in has
 * disappeared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SequenceTradeFriendshipLevelUp : SequenceBase
{
	private Model.MstCity mstCity;
	private int oldLevel;
	private int newLevel;

	public SequenceTradeFriendshipLevelUp()
	{
	}

	public void SetParameters(Model.MstCity mstCity, int oldLevel, int newLevel)
	{
		this.mstCity = mstCity;
		this.oldLevel = oldLevel;
		this.newLevel = newLevel;
	}

	protected override IEnumerator Flow()
	{
		yield return PlayLevelUpCutin();
	}

	private IEnumerator PlayLevelUpCutin()
	{
		bool finish = false;
		CutinTradeCityFriendshipLevelUpWindow cutin = UIManager.Instance.PresentUI<CutinTradeCityFriendshipLevelUpWindow>("CutinTradeFriendshipLevelUp", (System.Action<CutinTradeCityFriendshipLevelUpWindow>)null);
		cutin.Initialize(mstCity, oldLevel, newLevel);
		cutin.OnDisappeared = () => { finish = true; };

		// Checks the flag once per frame until OnDisappeared sets it.
		while(!finish)
		{
			yield return null;
		}
	}
}
