/*
 * Confirm dialog with a resizable sprite icon. When a button string is null, the window keeps the
 * text that the prefab's label already holds.
 */
using UnityEngine;

public class CommonIconConfirmWindow : ConfirmWindow {
	[SerializeField]
	private UISprite iconSprite;
	public UISprite IconSprite {
		get { return iconSprite; }
	}

	public static CommonIconConfirmWindow Generate(string iconName, Rect iconSize, string message, string okString = null, string cancelString = null) {
		var window = Generate(message, okString, cancelString);
		window.SetIcon(iconName, iconSize);
		return window;
	}

	/// <summary>
	/// A null cancelString becomes the prefab label's current text, so the cancel button is hidden
	/// only when that text is empty.
	/// </summary>
	private static CommonIconConfirmWindow Generate(string message, string okString = null, string cancelString = null) {
		var confirmWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<CommonIconConfirmWindow>();
		if (okString == null) {
			okString = confirmWindow.okButtonLabel.text;
		} 
		if (cancelString == null) {
			cancelString = confirmWindow.cancelButtonLabel.text;
		}
		confirmWindow.UpdateView(message, okString, cancelString);
		return confirmWindow;
	}

	public void SetIcon(string iconName, Rect iconSize) {
		iconSprite.spriteName = iconName;
		var iconRect = iconSprite.GetComponent<UIRect>();
		// NGUI's SetRect also moves the widget, so the local position is saved and restored; only
		// the width and height of iconSize are used.
		var prePosition = iconRect.transform.localPosition;
		iconRect.SetRect(0, 0, iconSize.width, iconSize.height);
		iconSprite.transform.localPosition = prePosition;
	}
}
