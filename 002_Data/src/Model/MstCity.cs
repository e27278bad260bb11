/*
 * Wraps one trade-city master row and exposes its fields, adding some derived values. These are a
 * display name that switches to the home-city name, icon paths built from the Id, and an enhance
 * group chosen from the enhance category. Party prices grow with how far an avatar's age falls
 * outside the recommended range. Product, enhance-product and souvenir lists are rebuilt on every
 * read by filtering the global tables in Game.Mst, and the friendship level is looked up in the
 * user's trade-ship cities, so these properties need those tables loaded first.
 */
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Data;
using UnityEngine;

namespace Model
{
    /// <summary>交易先データモデル.</summary>
    public class MstCity: IIdentifiedModel
    {
        /// <summary>交易本部の Id.</summary>
        public const int HomeId = 1;

        /// <summary>
        /// Source master row; every property reads through it, so the model keeps no state of its
        /// own.
        /// </summary>
        Data.MstCity data;

        public MstCity(Data.MstCity data)
        {
            this.data = data;
        }

        public int Id{
        	get{
        		return data.id;
        	}
        }
        public string Name{
        	get{
                // The home city's name comes from TradeDecorator instead of the row's name field.
                if (IsHome) {
                    return TradeDecorator.HomeCityName();
                }
        		return data.name;
        	}
        }
        public string Description{
        	get{
        		return data.description;
        	}
        }
        public string AssetPath{
        	get{
        		return data.assetPath;
        	}
        }

		
		public int SkillDiscount{
        	get{
        		return data.skillDiscountBase;
        	}
        }
        public int DressCode{
        	get{
        		return data.dressCode;
        	}
        }


        public MstEnhanceCategory EnhanceCategory{
            get{
                return data.enhanceCategory;
            }
        }


        public int PartyRecommendedMaxAge{
            get{
                return data.partyRecommendedMaxAge;
            }
        }
        public int PartyRecommendedMinAge{
            get{
                return data.partyRecommendedMinAge;
            }
        }
        public int PartyBasePrice{
            get{
                return data.partyBasePrice;
            }
        }
        public int PartyAdditionalPrice{
            get{
                return data.partyAdditionalPrice;
            }
        }
        public int PartyBaseCrystal{
            get{
                return data.partyBaseCrystal;
            }
        }
        public int PartyAdditionalCrystal{
            get{
                return data.partyAdditionalCrystal;
            }
        }

         public string OceanRouteOpenDescription
        {
           get { return data.oceanRouteOpenDescription; }
        }
        
        public bool Activation{
            get { return data.activation; }
        }
       

        public string CityMenuAssetPath {
            get { return data.cityMenuAssetPath; }
        }
      
       
       public bool CanMoneyTrade {
            get {
                return data.canMoneyTrade;
            }
       }

        public string CityIconPath
        {
            get
            {
                // The Id is zero-padded to three digits: Id 7 gives Trade/Icons/TradeCity/City007,
                // while Ids of 1000 or more keep all their digits.
                return string.Format("Trade/Icons/TradeCity/City{0:000}", Id);
            }
        }
        public string MapCityIconPath
        {
            get
            {
                // Same three-digit padding as CityIconPath, with the CityIcon prefix used for the
                // map.
                return string.Format("Trade/Icons/TradeCity/CityIcon{0:000}", Id);
            }
        }

        public bool IsHome{
            // Home is detected by an exact keyword match, so a row with any other keyword is not
            // home whatever its Id.
            get { return data.keyword == "my_city"; }
        }
        public bool IsHilminer {
            get { return data.keyword == "hilminer"; }
        }
        public bool IsAlbatross {
            get { return data.keyword == "albatross"; }
        }
        public bool IsHornedowl {
            get { return data.keyword == "hornedowl"; }
        }
        public CityEnhanceGroup EnhanceGroup{
            get {
                // None maps to None, Event maps to Unique, and every other category maps to
                // Normal.
                switch (EnhanceCategory)
                {
                    case MstEnhanceCategory.None:
                        return CityEnhanceGroup.None;
                    case MstEnhanceCategory.Event:
                        return CityEnhanceGroup.Unique;
                    default:
                        return CityEnhanceGroup.Normal;
                }
            }
        }
        
        public float moneyRate{
            get{
                // Parsed on every read with the invariant culture; a non-numeric string throws
                // FormatException.
                return float.Parse(data.moneyRate, CultureInfo.InvariantCulture);
            }
        }

        // Get MstCity's all MstCityProduct.
        public List<MstCityProduct> Products {
            get {
                // Filters the whole CityProducts table on each read and returns a new list, so
                // callers that need it repeatedly should keep the result.
                return Game.Mst.CityProducts.Where(p => p.MstCityId == this.Id).ToList();
            }
        }


        // Get MstCity's 両替可能MstCityProduct.
        public List<MstCityProduct> AvailableExchangeProducts {
            get {
                // Products is rebuilt first and then narrowed to products paid in local price.
                return Products.Where(p => p.ProductPayment == MstCityProduct.Payment.LocalPrice).ToList();
            }
        }

        // Get MstCity's コインショップMstCityProduct.
        public List<MstCityProduct> CoinShopProducts {
            get {
                // Products is rebuilt first and then narrowed to products paid with money.
                return Products.Where(p => p.ProductPayment == MstCityProduct.Payment.Money).ToList();
            }
        }


        // Get MstCity's 有効なすべてのMstEnhanceProduct.
        public List<MstEnhanceProduct> EnhanceProducts {
            get {
                // Matches on enhance category rather than city Id, so cities sharing a category
                // get the same list.
                return Game.Mst.EnhanceProducts.Where(p => p.Category == EnhanceCategory).ToList();
            }
        }

        // Get すべてのお土産
        public List<MstCitySouvenir> Souvenirs {
            get {
                // Compares each souvenir's city Id, so every souvenir needs its MstCity set.
                return Game.Mst.CitySouvenirs.Where(s => s.MstCity.Id == this.Id).ToList();
            }
        }
        /// <summary>お土産の中で着せ替え系のみ.</summary>
        public List<MstCitySouvenir> CostumePatternSouvenirs {
            get {
                // Both souvenir subsets start from a fresh Souvenirs list, so each read filters
                // the master table twice.
                return Souvenirs.Where(s => s.IsCostumePattern).ToList();
            }
        }
        /// <summary>お土産の中で部屋デコ系のみ.</summary>
        public List<MstCitySouvenir> DecorationFacilitySouvenirs {
            get {
                return Souvenirs.Where(s => s.IsDecorationFacility).ToList();
            }
        }
       
        //友好度

        public int FriendShipLevel {
            get {
                // Takes the first user city entry whose master Id equals this city's Id.
                return Game.User.TradeShip.Cities.Find(m => m.MstCity.Id == Id).FriendshipLevel;
            }
        }
      
       
       
        public int GetMoneyRaisingValue( int money ) {
            // Multiplies by the parsed rate and rounds down: with a rate of 1.5 and money of 7 the
            // product is 10.5, which is returned as 10.
            return Mathf.FloorToInt( moneyRate * money );
        }

        /// <summary>
        /// get Reserve Price 
        /// </summary>
        /// <param name="avatar">Avatar.</param>
        public int CalcPartyPrice(AvatarModel avatar)
        {
            var age = avatar.Age;
            var difference = 0;
            // Only one side can apply. An age below the minimum counts the years short of it, and
            // an age above the maximum counts the years past it. With min 20, max 30, base 100 and
            // additional 10, age 17 gives 3 × 10 + 100 = 130, age 35 gives 150, and age 25 gives
            // 100.
            if (PartyRecommendedMinAge > age) {
                difference = PartyRecommendedMinAge - age;
            } else if (PartyRecommendedMaxAge < age) { 
                difference = age - PartyRecommendedMaxAge;
            }
            var additionalPrice = difference * PartyAdditionalPrice;
            var reservePrice = additionalPrice  + PartyBasePrice;
            return reservePrice;
            
        }
        /// <summary>
        /// get Reserve Crystal 
        /// </summary>
        /// <param name="avatar">Avatar.</param>
        public int CalcPartyCrystal(AvatarModel avatar)
        {
            var age = avatar.Age;
            var difference = 0;
            // Same age-distance rule as CalcPartyPrice, applied to the crystal base and per-year
            // amounts.
            if (PartyRecommendedMinAge > age) {
                difference = PartyRecommendedMinAge - age;
            } else if (PartyRecommendedMaxAge < age) { 
                difference = age - PartyRecommendedMaxAge;
            }
            var additionalCrystal = difference * PartyAdditionalCrystal;
            var reservePrice = additionalCrystal  + PartyBaseCrystal;
            return reservePrice;
            
        }
    }
}
