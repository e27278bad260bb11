/*
 * Settings window for notifications, editing a working copy of the user's NotificationModel. It
 * builds one toggle row per type and links the quiet-hours control, copying their edits into the
 * working copy and enabling reset whenever the copy differs from the saved settings. Closing asks
 * for confirmation, sends the copy to the server, and closes only after the update completes.
 * Reset rebuilds everything from the saved settings.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public class NotificationSettingWindow : WindowUI {
    [SerializeField] Prefab itemPrefab;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] UIButton resetButton;
    [SerializeField] NotificationSettingTime settingTime;
    [SerializeField] UIGrid itemGrid;

    NotificationModel notification;

    List<NotificationSettingItem> listItems = new List<NotificationSettingItem>();

	/// <summary>
	/// The base close runs only inside the Done chain, so the window stays open until the update
	/// succeeds.
	/// </summary>
	public override void OnCloseButtonClicked ()
	{
		string title = Localization.Get ("NotificationSettingWindow.Close");
		string okText = Localization.Get ("NotificationSettingWindow.Close.OK");
		string cancelText = Localization.Get ("NotificationSettingWindow.Close.NO");
		var confirm = ConfirmWindow.Generate (title, okText, cancelText);
        confirm.onOK = _ =>
        {
			SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Normal);
            // Unlock and close are chained as separate Done handlers, unlock first.
            Game.User.UpdateNotification(this.notification)
			.Done (_1 => SingletonBehaviour<UIManager>.Instance.Unlock ())
			.Done (_1 => base.OnCloseButtonClicked ()).AddTo (this.gameObject);
        };
	}

    public void Initialize() {
        // Working copy; the saved Game.User.notification is only read here and in
        // UpdateResetButton.
        notification = new NotificationModel(Game.User.notification);
        UpdateView ();
    }

    // UIの更新
    private void UpdateView() {
        this.settingTime.Initialize (this.notification);
        this.settingTime.onChange = OnChangeTime;
        this.GenerateItems ();
		this.scrollView.ResetPosition ();
    }

	private void UpdateResetButton() {
		// Reset is enabled when either the quiet-hours settings or the per-type flags differ from
		// the saved model.
		this.resetButton.isEnabled = (!Game.User.notification.EqualsSilentSettings (notification) || !Game.User.notification.EqualsAllTypes(notification));
	}

    private void GenerateItems() {
        // Old rows are destroyed and the list cleared first, so calling Initialize again after
        // reset never duplicates rows.
        Util.DeleteAllChildren(this.itemGrid.transform);
        listItems.Clear ();

        // Types are taken as the integers 0 through 24 cast to NotificationModel.Type, one row
        // each.
        for (int i = 0; i < 25; i++) {
            var type = (NotificationModel.Type)i;
            var title = NotificationDecorator.SettingTitleText (type);

            var item = itemPrefab.InstantiateTo<NotificationSettingItem> (this.itemGrid.transform);
            // name先頭にIndexの4桁の連番を付ける
            item.gameObject.name = i.ToString ("D4") + "_" + item.gameObject.name;
            item.Initialize(type, title, this.notification.Check(type));
            item.onToggle = this.OnToggleNortification;
            listItems.Add (item);
        }
        this.itemGrid.repositionNow = true;
        this.itemGrid.Reposition();
    }

    /// <summary>
    /// Copies only the three quiet-hours fields from the control's model into the working copy.
    /// </summary>
    private void OnChangeTime(NotificationModel notification) {
        this.notification.SilentFlg = notification.SilentFlg;
        this.notification.SilentStartHour = notification.SilentStartHour;
        this.notification.SilentEndHour = notification.SilentEndHour;
		this.UpdateResetButton ();
    }

    private void OnToggleNortification(NotificationModel.Type type, bool value) {
        this.notification.Set(type, value);
		this.UpdateResetButton ();
    }

    /// <summary>
    /// Sets every row's toggle; the working copy changes only if the toggles report through
    /// onToggle.
    /// </summary>
    public void OnAllOnButton () {
        foreach (var item in listItems) {
            item.SetCheckBoxEnable (true);
        }
    }

    public void OnAllOffButton () {
        foreach (var item in listItems) {
			item.SetCheckBoxEnable (false);
        }
    }

	public void OnResetButton () {
		var message = Localization.Get ("NotificationSettingWindow.Confirm.Reset");
		var window = ConfirmWindow.GenerateYesNo (message);
		// Re-running Initialize rebuilds the working copy from the saved settings and redraws all
		// rows.
		window.onOK = _ => this.Initialize ();
	}
}
