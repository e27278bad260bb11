/*
 * Handles the layout-editing controls by forwarding each button to IngameController.Layout and
 * refreshing its own widgets from that state. Initialize shows or hides the panel and, when shown,
 * fills in the name and in-use icon of the layout being edited. Save, back and interrupt chain
 * promises from the layout manager. Leaving edit mode ends with
 * IngamePanel.SetActiveLayoutEdit(false), either once the end-edit promises are done or after the
 * layout window has appeared.
 */
using UnityEngine;
using Model;
using UniLinq;

public class LayoutEditPanel : MonoBehaviour
{
	[SerializeField] private UIButton oneTouchButton;
	[SerializeField] private UISprite oneTouchOff;
	[SerializeField] private UISprite oneTouchOn;
	[SerializeField] private UIButton interruptButton;
	[SerializeField] private UILabel editLayoutName;
	[SerializeField] private GameObject inUseIcon;

	public void Initialize(bool active)
	{
		gameObject.SetActive(active);
		UpdateOneTouch();
		// Layout info reads EditTarget, so it is refreshed only when the panel becomes active.
		if (active) UpdateEditLayoutInfomation();
	}

	public void OnSaveButtonClicked()
	{
		IngameController.Layout.ConfirmSaveLayout()
			.Done(_ => {
				SaveLayout();
			})
			.Fail((System.Exception e) => {
				// A cancel ends silently; any other failure message is shown in a butler-style OK
				// window.
				if (e is LayoutManager.CancelException) {
					return;
				}
				AvatarConfirmWindow.GenerateOKAsButler(e.Message);
			});
	}

	private void SaveLayout()
	{
		// The save runs under WithLock, and a confirmation message follows success.
		IngameController.Layout.SaveLayoutEdit()
			.WithLock()
			.Done(_ => {
				ConfirmWindow.GenerateOK(Localization.Get("Layout.Confirm.AfterSave"));
			});
	}

	public void OnAllPutbackButtonClicked()
	{
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<LayoutAllPutbackWindow>();
		// The four values chosen in the window are passed unchanged to AllPutback.
		win.onPutback = (p, m, t, d) => {
			IngameController.Layout.AllPutback(p, m, t, d);
		};
	}

	public void OnOneTouchButtonClicked()
	{
		IngameController.Layout.ToggleEditOneTouch();
		UpdateOneTouch();
	}

	private void UpdateOneTouch()
	{
		var isActive = IngameController.Layout.EditOneTouch;
		oneTouchOff.gameObject.SetActive(!isActive);
		oneTouchOn.gameObject.SetActive(isActive);
	}

	private void UpdateEditLayoutInfomation()
	{
		var target = IngameController.Layout.EditTarget;
		var def = Localization.Format("Layout.Default.Name", target.LayoutNumber);
		// Unnamed layouts show the localized default name formatted with their LayoutNumber.
		editLayoutName.text = target.Name != null ? target.Name : def;
		inUseIcon.SetActive(target.Active);
	}

	public void OnBackButtonClicked()
	{
		string sound = "se_common_return";
		// A modified layout plays se_common_open instead of se_common_return.
		if (IngameController.Layout.EditTarget.IsModified) {
			sound = "se_common_open";
		}
		SingletonBehaviour<SoundManager>.Instance.PlaySound(sound, 0);

		IngameController.Layout.ConfirmEndEdit()
			.Done(_ => RestoreLayoutWindow());
	}

	private void RestoreLayoutWindow()
	{
		IngameController.Layout.EndEdit()
			.Done(target => {
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LayoutWindow>();
				window.InitializeFromEdit(target);
				// Turning off edit mode on the panel waits until the layout window has appeared.
				window.OnAppeared = () => {
					IngameController.Instance.IngameUIRoot.IngamePanel.SetActiveLayoutEdit(false);
				};
			});
	}

	public bool OnEscapeKeyPress()
	{
		if (IngameController.Layout.EditOneTouch) {
			// ワンタッチ解除
			OnOneTouchButtonClicked();
			var anim = oneTouchButton.GetComponent<UIButtonAnimation>();
			if (anim != null) {
				anim.OnClick();
			}
		}
		else {
			// 編集完了
			OnBackButtonClicked();
		}
		// Always reports the key as handled.
		return true;
	}

	public void OnInterruptButtonClicked()
	{
		string sound = "se_common_return";
		if (IngameController.Layout.EditTarget.IsModified) {
			sound = "se_common_open";
		}
		SingletonBehaviour<SoundManager>.Instance.PlaySound(sound, 0);

		// Local data is saved before InterruptEndEdit; EndEdit then runs under lock, and the panel
		// leaves edit mode when it is done.
		IngameController.Layout.SaveLocalData();
		IngameController.Layout.InterruptEndEdit()
			.Then(_ => IngameController.Layout.EndEdit().WithLock())
			.Done(_ => IngameController.Instance.IngameUIRoot.IngamePanel.SetActiveLayoutEdit(false));
	}

	public void SetInterruptButton(bool isActive)
	{
		interruptButton.gameObject.SetActive(isActive);
	}
}
