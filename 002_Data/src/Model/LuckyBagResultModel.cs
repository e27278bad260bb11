/*
 * Wraps one lucky bag draw result, exposing costume and color ids and resolving them to master
 * records through Game.Mst lookups; Draw converts the API's result list into models.
 */
using System.Collections.Generic;
using System.Linq;
using Api;
using UniPromise;

namespace Model {
  public class LuckyBagResultModel {
    private Data.LuckyBagResult data;

    public LuckyBagResultModel () {
    }

    /// <summary>
    /// The setters write through data, which this constructor assigns before setting the ids.
    /// </summary>
    public LuckyBagResultModel(Data.LuckyBagResult data) {
      this.data = data;
      MstCostumeId = data.mstCostumeId;
      MstCostumeColorId = data.mstCostumeColorId;
    }
    
    public int MstCostumeId {
      get { return data.mstCostumeId; }
      set { data.mstCostumeId = value; }
    }

    public int MstCostumeColorId {
      get { return data.mstCostumeColorId; }
      set { data.mstCostumeColorId = value; }
    }

    /// <summary>
    /// Looked up again on every read, by the current MstCostumeId.
    /// </summary>
    public MstCostume MstCostume {
      get { return Game.Mst.Costumes.FetchById(MstCostumeId); }
    }

    public MstCostumeColor MstCostumeColor {
      get { return Game.Mst.CostumeColors.FetchById(MstCostumeColorId); }
    }

    /// <summary>
    /// Each drawn entry becomes one model, in the API's order.
    /// </summary>
    public static Promise<List<LuckyBagResultModel>> Draw(EvtLuckyBag evtLuckyBag) {
      return LuckyBagApi.Draw(evtLuckyBag).Select((list) => list.Select((d) => new LuckyBagResultModel (d)).ToList ());
    }
  }
}
