/*
 * Links each city friendship unlock row to its city and to the one ocean route, city product or
 * souvenir it unlocks. Queries then run over the shared list in
 * Game.Mst.CityFriendshipActivations. The constructor resolves the linked record once, choosing
 * the source list by activationType. The typed getters return that record only when the type
 * matches. The static queries filter the shared list by city and by required friendship level. The
 * product and souvenir classes call GetActivation to find the row that unlocks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// 海上の町の好感度解放データ
    /// 海上の町の好感度レベルが一定水準に達した時に解放されるデータ
    /// </summary>
    public class MstCityFriendshipActivation
    {
        private Data.MstCityFriendshipActivation data;

        public MstCityFriendshipActivation(Data.MstCityFriendshipActivation data, List<MstCity> mstCities, List<MstOceanRoute> mstOceanRoutes, List<MstCityProduct> mstCityProducts, List<MstCitySouvenir> mstCitySouvenirs)
        {
            this.data = data;
            // The city is resolved for every row, but only one of the three linked fields below is
            // filled, chosen by activationType. The other two stay null, and CityEnhance,
            // CityParty and CityRepair rows fill none.
            MstCity = mstCities.FetchById(data.mstCityId);
            if (IsOceanRoute) {
                _MstOceanRoute = mstOceanRoutes.FindById(data.activationId);
            } else if (IsCityProduct) {
                _MstCityProduct = mstCityProducts.FindById(data.activationId);
            } else if (IsCitySouvenir) {
                _MstCitySouvenir = mstCitySouvenirs.FindById(data.activationId);
            }
        }

        public int Id { get { return data.id; } }
        public int RequiredLevel { get { return data.requiredLevel; } }
        public String AssetPath { get { return data.assetPath; } }

        public MstCity MstCity { get; private set; }

        // activationTypeがOceanRouteの時に取得できる
        public bool IsOceanRoute {  get { return data.activationType == ActivationType.OceanRoute; } }

        private MstOceanRoute _MstOceanRoute;
        /// <summary>
        /// Throws when the row is not an ocean route unlock, so callers test IsOceanRoute first. On
        /// a matching type it returns whatever FindById gave the constructor. MstCityProduct and
        /// MstCitySouvenir below guard the same way with their own type.
        /// </summary>
        public MstOceanRoute MstOceanRoute
        {
            get
            {
                if (IsOceanRoute == false) { throw new Exception("OceanRouteではないデータのOceanRouteにアクセスしています Activation id:" + Id); }
                return _MstOceanRoute;
            }
        }

        // activationTypeがCityProductの時に取得できる
        public bool IsCityProduct { get { return data.activationType == ActivationType.CityProduct; } }

        private MstCityProduct _MstCityProduct;
        public MstCityProduct MstCityProduct
        {
            get
            {
                if (IsCityProduct == false) { throw new Exception("CityProductではないデータのCityProductにアクセスしています Activation id:" + Id); }
                return _MstCityProduct;
            }
        }

        // activationTypeがCitySouvenirの時に取得できる
        public bool IsCitySouvenir { get { return data.activationType == ActivationType.CitySouvenir; } }

        private MstCitySouvenir _MstCitySouvenir;
        public MstCitySouvenir MstCitySouvenir
        {
            get
            {
                if (IsCitySouvenir == false) { throw new Exception("CitySouvenirではないデータのCitySouvenirにアクセスしています Activation id:" + Id); }
                return _MstCitySouvenir;
            }
        }

        /// <summary>
        /// activationTypeがCityRepairの時にtrue
        /// </summary>
        public bool IsCityRepair { get { return data.activationType == ActivationType.CityRepair; } }
        /// <summary>
        /// activationTypeがCityPartyの時にtrue
        /// </summary>
        public bool IsCityCityParty { get { return data.activationType == ActivationType.CityParty; } }
        /// <summary>
        /// activationTypeがCityEnhanceの時にtrue
        /// </summary>
        public bool IsCityEnhance { get { return data.activationType == ActivationType.CityEnhance; } }
        public enum ActivationType
        {
            OceanRoute,
            CityProduct, // 海上の町で交換できるようになるタイプ
            CityEnhance,
            CityParty,
            CityRepair,
            CitySouvenir // おみやげ
        }

        /// <summary>
        /// Returns the city's rows that are already unlocked at the given level. For level 3 it
        /// keeps rows that need 1, 2 or 3.
        /// </summary>
        private static List<MstCityFriendshipActivation> GetActivateCityFriendshipActivations(int mstCityId, int requiredLevel)
        {
            var cityFriendshipActivations = Game.Mst.CityFriendshipActivations
                .Where(m => m.MstCity.Id == mstCityId)
                .Where(m => m.RequiredLevel <= requiredLevel)
                .ToList();
            return cityFriendshipActivations;
        }

        /// <summary>
        /// The type filter must come first, because reading MstCityProduct on another type throws.
        /// The comparison is by reference, so the argument must be the instance this row was built
        /// with. Returns null when no row matches.
        /// </summary>
        public static MstCityFriendshipActivation GetActivation(MstCityProduct product)
        {
            var activation = Game.Mst.CityFriendshipActivations
                .Where(m => m.IsCityProduct)
                .Where(m => m.MstCityProduct == product)
                .FirstOrDefault();
            return activation;
        }

        /// <summary>
        /// Souvenir counterpart of the product lookup, with the same filter order, the same
        /// reference comparison and a null result when nothing matches.
        /// </summary>
        public static MstCityFriendshipActivation GetActivation(MstCitySouvenir souvenir)
        {
            var activation = Game.Mst.CityFriendshipActivations
                .Where(m => m.IsCitySouvenir)
                .Where(m => m.MstCitySouvenir == souvenir)
                .FirstOrDefault();
            return activation;
        }

        /// <summary>
        /// Keeps only routes unlocked exactly at requiredLevel. The helper keeps levels up to
        /// requiredLevel, and the equality filter then drops the lower ones. The route must also
        /// depart from the given city.
        /// </summary>
        public static List<MstOceanRoute> GetOceanRoutes(int mstCityId, int requiredLevel)
        {
            var oceanRoutes = GetActivateCityFriendshipActivations(mstCityId, requiredLevel)
                .Where(m => m.RequiredLevel == requiredLevel)
                .Where(m => m.IsOceanRoute)
                .Where(m => m.MstOceanRoute.FromMstCity.Id == mstCityId)
                .Select(m => m.MstOceanRoute)
                .ToList();

            return oceanRoutes;
        }

        /// <summary>
        /// Lists the destination cities of every route from the ship's city that is unlocked at its
        /// current friendship level. IsOceanRoute must be checked before the route is read.
        /// </summary>
        public static List<MstCity> GetActivatedCities(TradeShipCityModel tradeShipCity)
        {
            var cities = GetActivateCityFriendshipActivations(tradeShipCity.MstCity.Id, tradeShipCity.FriendshipLevel)
                .Where(m => m.IsOceanRoute)
                .Where(m => m.MstOceanRoute.FromMstCity.Id == tradeShipCity.MstCity.Id)
                .Select(m => m.MstOceanRoute.ToMstCity)
                .ToList();

            return cities;
        }

        /// <summary>
        /// Uses the half-open range beforeLevel &lt; required &lt;= afterLevel, so rising from 2 to
        /// 4 picks rows that need 3 or 4 but not 2. The route's own city and its destination must
        /// both have Activation set. The route must not be Reverse, and the destination must not be
        /// the home city.
        /// </summary>
        public static List<MstOceanRoute> GetActivateOceanRoutes(TradeShipCityModel tradeShipCity, int beforeLevel, int afterLevel)
        {
            var mstCityId = tradeShipCity.MstCity.Id;
            var oceanRoutes = Game.Mst.CityFriendshipActivations
                .Where(m => m.MstCity.Id == mstCityId)
                .Where(m => m.MstCity.Activation)
                .Where(m => beforeLevel < m.RequiredLevel && m.RequiredLevel <= afterLevel)
                .Where(m => m.IsOceanRoute)
                .Where(m => m.MstOceanRoute.Reverse == false)
                .Where(m => m.MstOceanRoute.ToMstCity.IsHome == false)
                .Where(m => m.MstOceanRoute.ToMstCity.Activation)
                .Select(m => m.MstOceanRoute)
                .ToList();
            return oceanRoutes;
        }

        /// <summary>
        /// Searches the rows of every city, with no level check. It returns routes that lead into
        /// the given city when that destination is active and not the home city.
        /// </summary>
        public static List<MstOceanRoute> GetNewlyAddOceanRoutes(MstCity mstCity)
        {
            var oceanRoutes = Game.Mst.CityFriendshipActivations
                .Where(m => m.IsOceanRoute)
                .Where(m => m.MstOceanRoute.ToMstCity.Activation)
                .Where(m => m.MstOceanRoute.ToMstCity.IsHome == false)
                .Where(m => m.MstOceanRoute.ToMstCity.Id == mstCity.Id)
                .Select(m => m.MstOceanRoute)
                .ToList();
            return oceanRoutes;
        }
    }
}
