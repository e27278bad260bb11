/*
 * Holds the campaign data that the Opr sale and login bonus classes read through Game.Opr: several
 * kinds of sale lists plus a normal and a special login bonus.
 */
using System.Collections.Generic;

namespace Model
{
	public class Opr
	{
		public int recommendedRouletteId;
		/// <summary>
		/// Every list and both bonuses start as empty objects, so Exists, Find and id reads work
		/// before any data is loaded.
		/// </summary>
		public List<global::OprFirstCrystalSale> firstCrystalSales = new List<global::OprFirstCrystalSale>();
		public List<global::OprBonusCrystalSale> bonusCrystalSales = new List<global::OprBonusCrystalSale>();
		public List<global::OprTimeSale> timeSales = new List<global::OprTimeSale>();
		public List<global::OprRoulette> roulettes = new List<global::OprRoulette>();
		public List<global::OprAssortmentSale> assortmentSales = new List<global::OprAssortmentSale>();
		public global::OprLoginBonus normalLoginBonus = new global::OprLoginBonus();
		public global::OprLoginBonus specialLoginBonus = new global::OprLoginBonus();
	}
}
