/*
 * Holds the loaded event objects, any of which may be null, and reports whether each one is in
 * effect right now. Each Is flag returns false for a missing event and otherwise defers to the
 * event's own time check. The GetCampaign methods apply the matching fever multiplier only while
 * that flag is true.
 */
using System;
using UnityEngine;

namespace Model
{
    public class Evt
    {
        /// <summary>
        /// global:: makes these names resolve to the top-level event types rather than to anything
        /// of the same name inside Model.
        /// </summary>
        public global::EvtKingOrderFever kingOrderFever;
		public global::EvtOrderFever orderFever;
		public global::EvtExpOrderFever expFever;
		public global::EvtNewComer newComer;
		public global::EvtCostumePatternLineup costumePatternLineup;
		public global::EvtBalloon balloon;
		public global::EvtBusiness business;
		public global::EvtCollaboration collaboration;
		public global::EvtSlotMachine slotMachine;
		public global::EvtLoginBonus loginBonus;
		public global::EvtParade parade;
		public global::EvtLuckyBagSale luckyBagSale;
		public global::EvtCostumeDonation costumeDonation;
		public global::EvtWallAd wallAd;

		public Evt ()
		{

		}

		public bool IsKingOrderFever {
			get {
				if (kingOrderFever == null)
					return false;

				return kingOrderFever.IsFever;
			}
		}

		public bool IsOrderFever {
			get {
				if (orderFever == null)
					return false;

				return orderFever.IsFever;
			}
		}

		public bool IsExpOrderFever {
			get {
				if (expFever == null)
					return false;

				return expFever.IsFever;
			}
		}

		public bool IsNewComer {
			get {
				if (newComer == null)
					return false;

				return newComer.IsNewComer;
			}
		}

		public bool IsBalloonEvent {
			get {
				if (balloon == null)
					return false;

				return balloon.IsActive;
			}
		}

		public bool IsCollaboration {
			get {
				if (collaboration == null)
					return false;

				return collaboration.IsActive;
			}
		}

		public bool IsCostumeDonation {
			get {
				if (costumeDonation == null)
					return false;

				return costumeDonation.IsActive;
			}
		}

		public bool IsLuckyBagShopOpen {
			get {
				if (luckyBagSale == null)
					return false;

				return luckyBagSale.IsActive;
			}
		}

		public bool IsWallAd {
			get {
				if (wallAd == null)
					return false;

				return wallAd.IsActive;
			}
		}

		public int GetCampaignMoney (int money)
		{
			if (!IsOrderFever)
				return money;

			// The float multiplier is converted to decimal and the product is rounded up: money
			// 101 with a multiplier of 1.5 gives 151.5, returned as 152. A result outside the int
			// range makes the cast throw OverflowException.
			return (int)System.Math.Ceiling (money * (decimal)orderFever.multiplier);
		}

		public int GetCampaignRankPoint (int rankPoint)
		{
			if (!IsKingOrderFever)
				return rankPoint;

			// Uses the same rounding as money: a rank point of 7 with a multiplier of 1.2 gives
			// 8.4, returned as 9.
			return (int)System.Math.Ceiling (rankPoint * (decimal)kingOrderFever.multiplier);
		}

		public int GetCampaignExpPoint (int expPoint)
		{
			if (!IsExpOrderFever)
				return expPoint;

			return (int)System.Math.Ceiling (expPoint * (decimal)expFever.multiplier);
		}
	}
}
