/*
 * One row of notification settings: a label and a toggle bound to a notification type, reporting
 * changes through onToggle.
 */
using System;
using UnityEngine;

public class NotificationSettingItem : MonoBehaviour {

	[SerializeField] UILabel label;
	[SerializeField] UIToggle toggle;

	NotificationModel.Type type;

	public System.Action<NotificationModel.Type, bool> onToggle;

	public void Initialize(NotificationModel.Type type, string title, bool initCheck) {
		this.type = type;
		this.label.text = title;
		this.toggle.value = initCheck;
	}

	// EventDelegate.Add(${UIToggle}.onChange, toggleAction);の代わり
	public void OnToggleChange() {
		if (this.onToggle != null) {
			onToggle(this.type, this.toggle.value);
		}
	}

	/// <summary>
	/// Only sets the toggle value; whether onToggle then fires depends on how the toggle raises its
	/// change event.
	/// </summary>
	public void SetCheckBoxEnable(bool enable) {
		this.toggle.value = enable;
	}
}
