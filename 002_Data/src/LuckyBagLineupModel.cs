/*
 * Wraps lucky bag lineup entries, exposing each costume id and its percentage string; Lineups maps
 * the API's list into models.
 */
using System.Collections.Generic;
using System.Linq;
using Api;
using UniPromise;

public class LuckyBagLineupModel {
  private Data.LuckyBagLineup data;

  public LuckyBagLineupModel (Data.LuckyBagLineup data) {
    this.data = data;
  }
  
  public int MstCostumeId {
    get { return data.mstCostumeId; }
  }
  
  public string Percentage {
    get { return data.percentage; }
  }

  public static Promise<List<LuckyBagLineupModel>> Lineups (EvtLuckyBag evtLuckyBag) {
    // Each entry becomes one model, keeping the API's order.
    return LuckyBagApi.Lineups(evtLuckyBag).Select((list) => list.Select((d) => new LuckyBagLineupModel (d)).ToList ());
  }
}
