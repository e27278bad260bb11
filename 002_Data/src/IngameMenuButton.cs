/*
 * Toggles an in-game menu grid on each click, swapping the opened and closed icons. It fires the
 * optional will-open or will-close callback before the grid changes.
 */
using UnityEngine;

/// <summary>メール・スタンプ・つながりなど、インゲームのメニューボタン</summary>
public class IngameMenuButton : MonoBehaviour
{
	/// <summary>メニューグリッド</summary>
	[SerializeField]
	private IngameMenuGrid grid;
	/// <summary>ボタンが押された状態での画像</summary>
	[SerializeField]
	private GameObject openedMenuIcon;
	/// <summary>ボタンが閉じた状態での画像</summary>
	[SerializeField]
	private GameObject closedMenuIcon;

	/// <summary>開く直前の処理</summary>
	public System.Action onWillOpen;
	/// <summary>閉じる直前の処理</summary>
	public System.Action onWillClose;

	public void Initialize()
	{
		// Initialize passes true to CloseMenu while clicks pass false, and it fires no callbacks.
		grid.CloseMenu(true);
		openedMenuIcon.SetActive(false);
		closedMenuIcon.SetActive(true);
	}

	/// <summary>UIメニューの押下あるいは解除が処理完了したら呼ばれるメソッド</summary>
	public void OnMenuButtonClicked()
	{
		if (grid.IsOpened) {
			CloseMenu();
		} else {
			OpenMenu();
		}
	}

	/// <summary>
	/// The ContextMenu attributes let the editor call these private methods.
	/// </summary>
	[ContextMenu("Open")]
	private void OpenMenu()
	{
		if (onWillOpen != null) {
			onWillOpen();
		}
		grid.OpenMenu(false);
		openedMenuIcon.SetActive(true);
		closedMenuIcon.SetActive(false);
	}

	[ContextMenu("Close")]
	private void CloseMenu()
	{
		if (onWillClose != null) {
			onWillClose();
		}
		grid.CloseMenu(false);
		openedMenuIcon.SetActive(false);
		closedMenuIcon.SetActive(true);
	}
}
