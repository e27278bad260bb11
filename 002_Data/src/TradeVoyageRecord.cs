/*
 * SQLite-backed record of one trade voyage, with a flag for whether its auto-retire notice was
 * read.
 */
using LocalDataBase;
using System.Linq;

public class TradeVoyageRecord : SqliteRecodeBase<TradeVoyageRecord>
{

    public int voyageId { get; set; }

    public bool isReadAutoRetire { get; set; }

    public void ReadAutoRetire()
    {
        // Only the property changes; nothing here writes it to the table.
        isReadAutoRetire = true;
    }

    public static TradeVoyageRecord FindByVoyageId(int voyageId)
    {
        // Returns null when no row has this voyage id.
        return Table().
            Where(r => r.voyageId == voyageId).
            FirstOrDefault();
    }

}
