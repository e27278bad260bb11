/*
 * Asks whether to cancel a proposal with a penalty or to pay crystals instead. Initialize stores
 * the avatar, the proposal and the crystal price and fills the labels. The cancel button reports
 * through onCancel, and the pay button spends crystals and then calls onPay.
 */
using System;
using UnityEngine;

public class ProposeCancelWindow : WindowUI
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel dropCharmLabel;

	[SerializeField]
	private UILabel diamonLabel;

	private AvatarModel avatarModel;

	private ProposalModel proposalModel;

	private int needCrystal;

	public Action<AvatarModel, ProposalModel> onCancel;

	public Action<AvatarModel, ProposalModel, Action<int, Vector3>> onPay;

	public void Initialize(AvatarModel avatar, ProposalModel proposal, int crystal)
	{
		avatarModel = avatar;
		proposalModel = proposal;
		needCrystal = crystal;
		titleLabel.text = Localization.Format("ProposeCancelWindow.Title", proposalModel.approachString, avatar.name);
		// The charm loss shown is always 1.
		dropCharmLabel.text = string.Format("-{0}", 1);
		diamonLabel.text = needCrystal.ToString();
	}

	public void OnCancelButton()
	{
		if (onCancel != null)
		{
			onCancel(avatarModel, proposalModel);
		}
		// closeSe is cleared before Close on this path only.
		closeSe = string.Empty;
		Close();
	}

	public void OnPayButton()
	{
		// The buttons stay locked until the apply callback runs, which unlocks them and closes the
		// window, or until the failure callback unlocks them. If onPay is null after a successful
		// check, they stay locked.
		LockButtons();
		SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, delegate(Action<int, Vector3> applyMethod)
		{
			if (onPay != null)
			{
				Action<int, Vector3> applyMethod2 = delegate(int amount, Vector3 pos)
				{
					applyMethod(amount, pos);
					UnlockButtons();
					Close();
				};
				onPay(avatarModel, proposalModel, applyMethod2);
			}
		}, delegate
		{
			UnlockButtons();
		});
	}
}
