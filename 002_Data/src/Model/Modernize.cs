/*
 * Groups a user record with several collections and single records, such as avatars, facilities
 * and items, into one plain object that has no methods or logic of its own.
 */
using System.Collections.Generic;
using Model;


namespace Model {
  /// <summary> 挨拶時にもらってくるやつ </summary>
  public class Modernize
  {
    public Data.User                       user;
    public AvatarCollection                avatars;
    public FacilityCollection              facilities;
    public StoredFacilityCollection        storedFacilities;
    public ItemCollection                  items;
    public List<Data.CostumeItem>          costumes;
    public List<ProposalModel>             proposals;
    public Data.TradeShip          tradeShip;
  }
}
