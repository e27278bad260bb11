/*
 * Holds a costume shown for a lucky bag, stored as master ids.
 */
using UnityEngine;

public class EvtLuckyBagDisplayCostume
{
	public int id;
	public int mstCostumeId;
	public int mstCostumeColorId;
	public string pairKeyword;

	public EvtLuckyBagDisplayCostume ()
	{

	}

	/// <summary>
	/// Looked up in Game.Mst on every access with no caching, and the color property works the same
	/// way.
	/// </summary>
	public Model.MstCostume mstCostume {
		get {
			return Game.Mst.Costumes.FetchById (mstCostumeId);
		}
	}

	public Model.MstCostumeColor mstCostumeColor {
		get {
			return Game.Mst.CostumeColors.FetchById (mstCostumeColorId);
		}
	}
}
