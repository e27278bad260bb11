/*
 * Fills a pirate ship detail window: the given name and the master data's ship durability go to
 * labels, and one member element is created under the grid for each pirate member.
 */
using Model;

public class TradeVoyagePiratesDetailView : WindowUI
{
    /// <summary> 海賊船員表示パーツプレハブ </summary>
    [UnityEngine.SerializeField]
    private Prefab memberElementPrefab;

    /// <summary> 海賊船名ラベル </summary>
    [UnityEngine.SerializeField]
    private UILabel pirateNameLabel;

    /// <summary> 海賊船耐久値ラベル </summary>
    [UnityEngine.SerializeField]
    private UILabel pirateDurabilityLabel;

    /// <summary> 海賊船員の表示セット </summary>
    [UnityEngine.SerializeField]
    private UIGrid uiGrid;


    /// <summary>
    /// <para> 海賊船の詳細を表示　</para>
    /// </summary>
    public void Initialize(string pirateName, MstPirate mstPirate)
    {
        pirateNameLabel.text = pirateName;
        pirateDurabilityLabel.text = mstPirate.ShipDurability.ToString();
        // An empty member list leaves the grid empty; nothing here removes elements made by an
        // earlier call.
        foreach (var member in mstPirate.PirateMembers)
        {
            var memberElement = memberElementPrefab.InstantiateTo<TradePiratesMemberDetailElement>(uiGrid.transform);
            memberElement.Initialize(member);
        }
    }
}
