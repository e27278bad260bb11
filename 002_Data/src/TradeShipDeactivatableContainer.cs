/// <summary>
/// Pairs a container model with an active flag, true on construction and set by Active or Deactive;
/// the container list uses it for touch.
/// </summary>
public class TradeShipDeactivatableContainer : IDeactivatable
{
	private bool isActive = true;

	public TradeShipContainerModel Model { get; private set; }

	public bool IsActive
	{
		get
		{
			return isActive;
		}
	}

	public TradeShipDeactivatableContainer(TradeShipContainerModel model)
	{
		Model = model;
	}

	public void Active()
	{
		isActive = true;
	}

	public void Deactive()
	{
		isActive = false;
	}
}
