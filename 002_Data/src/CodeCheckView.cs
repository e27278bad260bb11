/*
 * Shows the device-linking change code and pass code once SettingModel.LinkingCode completes,
 * reading them from the static ModelChangeData fields.
 */
using UnityEngine;
using UniRx;

public class CodeCheckView : BaseUI
{
	[SerializeField] UILabel changeCodeLabel;
	[SerializeField] UILabel passCodeLabel;

	public override void Open(bool animation)
	{
		base.Open(animation);
		SettingModel.LinkingCode()
			.Done(_ => {
				// The values come from the static LinkingData fields rather than the callback
				// argument, which is ignored.
				this.changeCodeLabel.text = ModelChangeData.LinkingData.changeCode;
				this.passCodeLabel.text = ModelChangeData.LinkingData.passCode;
			})
			.AddTo(this);
	}
}
