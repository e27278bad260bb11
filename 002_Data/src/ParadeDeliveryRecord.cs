/*
 * Stores, per parade delivery id, whether it has been read, with a lookup by that id.
 */
using System.Linq;
using Generic = System.Collections.Generic;

public class ParadeDeliveryRecord : LocalDataBase.SqliteRecodeBase<ParadeDeliveryRecord> {
    public ParadeDeliveryRecord() {}

    public int paradeDeliveryId { get; set; }
    public bool read { get; set; }

    public bool IsRead { get { return read; } }
    /// <summary>
    /// Changes only this object; the row keeps its old value until Save is called on it.
    /// </summary>
    public void Read() {
        read = true;
    }

    public static ParadeDeliveryRecord FindByParadeDeliveryId(int paradeDeliveryId) {
        return ParadeDeliveryRecord.Table().Where(r => r.paradeDeliveryId == paradeDeliveryId).FirstOrDefault();
    }
}
