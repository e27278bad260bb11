/*
 * Upgrade-required window: sets its OK button text, and the update button asks for confirmation
 * before opening the store page.
 */
using UnityEngine;

public class UpgradeWindow : ErrorWindow
{
	[SerializeField]
	private UILabel okButtonLabel;

	public override void Initialize (string error, string detail, int? code = null)
	{
		base.Initialize (error, detail, code);
		this.okButtonLabel.text = Localization.Get ("UpgradeRequiredWindow.OK");
	}

	public void OnUpdateButton()
	{
		var openConfirm = ConfirmWindow.GenerateOKCancel(Localization.Get ("Common.ComfirmWindow.OpenURL"));
		openConfirm.onOK = (_) => {
			Application.OpenURL (OfficialSite.StoreURL);
		};
	}
}
