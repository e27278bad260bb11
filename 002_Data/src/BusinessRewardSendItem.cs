/*
 * Shows one reward cell with a count taken from the reward's startCount and a receive button whose
 * press is handed to onReceive. IsReceive must be set before CheckComplete, which chooses among
 * the received, claimable and not-yet-reached states.
 */
using System;
using UnityEngine;

public class BusinessRewardSendItem : BusinessRewardItemBase
{
	[SerializeField]
	private UILabel countLabel;
	[SerializeField]
	private UIButton receiveButton;
	[SerializeField]
	private GameObject sendMenu;
	[SerializeField]
	private GameObject isReceiveMenu;
	[SerializeField]
	private EvtRewardItemHandler itemHandler;

	/// <summary>
	/// Stays -1 until Initialize copies the reward id.
	/// </summary>
	private int evtId = -1;
	private bool isReceive;
	public Action<BusinessRewardSendItem> onReceive;
	
	/** IDを返す */
	public int EvtId => this.evtId;
	
	/** 受け取ったかどうか */
	public bool IsReceive
	{
		set => this.isReceive = value;
	}
	
	// 初期化
	public override void Initialize(EvtBusinessReward reward)
	{
		// アイテム情報設定
		base.Initialize(reward);

		// 人数
		countLabel.text = reward.startCount.ToString();

		// ID
		evtId = reward.id;
		itemHandler.onTap = OnSelfClick;
		itemHandler.onLongPress = OnSelfLongPress;
		itemHandler.onPressUp = OnSelfPressUp;
		itemHandler.onDrag = OnSelfDrag;
	}

	/** 完了条件を満たしたかどうか */
	public void CheckComplete(bool isComplete = false)
	{
		// Received takes precedence over isComplete: only the received menu is shown.
		if (isReceive)
		{
			receiveButton.gameObject.SetActive(!isReceive);
			sendMenu.SetActive(!isReceive);
			isReceiveMenu.SetActive(isReceive);
			return;
		}

		// Not yet received: a reached tier shows the receive button and hides the send menu, and
		// an unreached tier does the reverse.
		receiveButton.gameObject.SetActive(isComplete);
		sendMenu.SetActive(!isComplete);
		isReceiveMenu.SetActive(false);
	}

	/** 受け取るボタンを押したら受け取り */
	public void OnReceiveButton()
	{
		if (onReceive != null)
		{
			onReceive(this);
		}
	}
}
