/*
 * A BaseUI layer that goes above existing panels by taking the next free depth and render queue in
 * Start. It can add a loading icon and forwards screen taps to onTap.
 */
using UnityEngine;

/// <summary>
/// 端末ボタンの割り込みをガードする為の機能
/// </summary>
public class ScreenLock : BaseUI {
	public bool copyLodingIcon = false;

	public System.Action onTap;

	private void Start() {
		BaseDepth = UIPanel.nextUnusedDepth;
		BaseRenderQueue = NextUnusedRenderQueue();

		if (copyLodingIcon) {
			LoadingIcon.InstantiateTo(mainPanel.gameObject, false, LoadingIcon.Type.Default);
		}
	}

	public void OnScreenTap() {
		if (onTap != null) {
			onTap();
		}
	}
}
