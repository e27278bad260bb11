/// <summary>
/// Wraps one friend delivery to a noble. Its read state comes from local storage keyed by the
/// delivery id, not from server data.
/// </summary>
public class ParadeNobleDeliveryModel : Model.IIdentifiedModel {
	Data.ParadeNobleDelivery data;

	public ParadeNobleDeliveryModel(Data.ParadeNobleDelivery data) {
		this.data = data;
	}

	public int Id { get { return data.id; } }
	public bool IsRead {
		get {
			var record = ParadeDeliveryStorage.FindOrCreate(Id);
			return record.IsRead;
		}
	}
}
