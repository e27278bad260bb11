/*
 * Reward row for a point milestone. Initialize shows the point count, records the reward id,
 * clears the selection icon and routes the item handler's tap, long press, press-up and drag to
 * the inherited handlers. CheckComplete then decides which of the receive button, the point
 * display and the received marker are visible.
 */
using System;
using UnityEngine;

public class BusinessRewardPointListItem : BusinessRewardItemBase
{
	[SerializeField] private UILabel countLabel;
	[SerializeField] private UIButton receiveButton;
	[SerializeField] private GameObject pointMenu;
	[SerializeField] private GameObject isReceiveMenu;
	[SerializeField] private EvtRewardItemHandler itemHandler;
	private bool isReceive;

	public Action<BusinessRewardPointListItem> onReceive;
	/// <summary>
	/// Stays -1 until Initialize sets the reward id.
	/// </summary>
	private int evtId = -1;

	public bool IsReceive { set { isReceive = value; } }
	public int EvtId { get { return evtId; } }

	public override void Initialize(EvtBusinessReward reward)
	{
		base.Initialize(reward);
		countLabel.text = reward.point.ToString();
		evtId = reward.id;
		HideSelectIcon();

		itemHandler.onTap = OnSelfClick;
		itemHandler.onLongPress = OnSelfLongPress;
		itemHandler.onPressUp = OnSelfPressUp;
		itemHandler.onDrag = OnSelfDrag;
	}

	public void CheckComplete(bool isComplete = false)
	{
		// The received state overrides isComplete, and only the received marker is shown.
		// Otherwise the receive button appears when isComplete is true and the point display when
		// it is false. IsReceive must be set before this call.
		if (isReceive)
		{
			receiveButton.gameObject.SetActive(!isReceive);
			pointMenu.SetActive(!isReceive);
			isReceiveMenu.SetActive(isReceive);
		}
		else
		{
			receiveButton.gameObject.SetActive(isComplete);
			pointMenu.SetActive(!isComplete);
			isReceiveMenu.SetActive(false);
		}
	}

	public void OnReceiveButton()
	{
		if (onReceive != null)
		{
			onReceive(this);
		}
	}
}
