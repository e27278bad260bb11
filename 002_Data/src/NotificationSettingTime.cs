/*
 * Edits the quiet-hours part of a notification model: an on/off switch and start and end hours
 * chosen from a drop-down list. It works on a NotificationModel built from the one passed to
 * Initialize, and after every edit it hands that instance to onChange and redraws the labels and
 * enabled states.
 */
using UnityEngine;

public class NotificationSettingTime : MonoBehaviour {
	[SerializeField] UIButton fromButton;
	[SerializeField] UIButton toButton;
	[SerializeField] UILabel fromLabel;
	[SerializeField] UILabel toLabel;
	[SerializeField] GameObject checkBox;

	NotificationModel notification;

	public System.Action<NotificationModel> onChange;
	
	public void Initialize (NotificationModel notification) {
		// Edits go to a separately constructed model, so changes reach the caller only through
		// onChange.
		this.notification = new NotificationModel(notification);
		this.UpdateView();
	}

	private void UpdateView() {
		this.fromLabel.text = Localization.Format ("NotificationSettingTime.Lable.Format", this.notification.SilentStartHour);
		this.toLabel.text = Localization.Format ("NotificationSettingTime.Lable.Format", this.notification.SilentEndHour);

		// With quiet hours off, both hour buttons are disabled and the check box is hidden.
		this.fromButton.isEnabled = this.notification.SilentFlg;
		this.toButton.isEnabled = this.notification.SilentFlg;
		this.checkBox.SetActive (this.notification.SilentFlg);
	}

	public void OnSwitchSetting () {
		// Flips the flag, notifies the listener, then redraws so the buttons match the new state.
		this.notification.SilentFlg = !this.notification.SilentFlg;
		if (this.onChange != null) {
			this.onChange(this.notification);
		}
		this.UpdateView();
	}

	public void OnFromLabelButton() {
		var list = SingletonBehaviour<UIManager>.Instance.GenerateUI<DropDownList>();
		list.Initialize(this.fromLabel.transform.position);
		// Offers hours 0 through 23, each item's value being the hour itself.
		for (int i = 0; i < 24; i++) {
			list.AddItem(i, Localization.Format ("NotificationSettingTime.Lable.Format", i));
		}
		list.onSelectValue = value => {
			this.notification.SilentStartHour = value;
			if (this.onChange != null) {
				this.onChange(this.notification);
			}
			this.UpdateView();
		};
		list.Open(false);
	}

	public void OnToLabelButton() {
		var list = SingletonBehaviour<UIManager>.Instance.GenerateUI<DropDownList>();
		list.Initialize(this.toLabel.transform.position);
		for (int i = 0; i < 24; i++) {
			list.AddItem(i, Localization.Format ("NotificationSettingTime.Lable.Format", i));
		}
		// Same flow as the start-hour picker, but writes SilentEndHour.
		list.onSelectValue = value => {
			this.notification.SilentEndHour = value;
			if (this.onChange != null) {
				this.onChange(this.notification);
			}
			this.UpdateView();
		};
		list.Open(false);
	}
}
