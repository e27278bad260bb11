/*
 * Holds plain data for one lucky bag offer and the costumes it displays; the class has fields only
 * and no logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class EvtLuckyBag
{
	public int id;
	public int displayOrder;
	public string assetPath;
	public string name;
	public int amount;
	public int crystal;
	public List<EvtLuckyBagDisplayCostume> displayCostumes;

	public EvtLuckyBag ()
	{

	}
}
