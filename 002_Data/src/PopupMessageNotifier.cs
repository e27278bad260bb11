/*
 * Singleton that spawns PopupMessage popups under a UI root and tracks the live ones in msgList. A
 * popup with the same text at nearly the same position is closed before its replacement appears.
 * Each popup leaves the list when its animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageNotifier : SingletonBehaviour<PopupMessageNotifier>
{
    [SerializeField] GameObject uiRoot;
    [SerializeField] GameObject prefab;

	private List<PopupMessage> msgList = new List<PopupMessage>();

	private Vector3 NGUIGlobalPointToNGUILocalPoint(Vector3 nguiGlobalPosition)
	{
		// Positions are given in uiRoot's local space with z flattened to 0, which is the space
		// PopupMessage.Equals compares.
		Vector3 position = uiRoot.transform.InverseTransformPoint(nguiGlobalPosition);
		position.z = 0f;
		return position;
	}

	private PopupMessage Notice(string message, Vector3 pos, SeType type)
	{
		// 浮かんでるメッセージを返して貰って消す
		var duplicated = msgList.Find(m => m.Equals(message, pos));
		if (duplicated != null) {
			msgList.Remove(duplicated);
			duplicated.Close();
		}

		var popupMessage = SingletonBehaviour<UIManager>.Instance.GenerateUI<PopupMessage>(prefab);
		popupMessage.Initialize(message, pos, type);
		popupMessage.onFinishAnime = OnFinishAnime;
		msgList.Add(popupMessage);
		return popupMessage;
	}

	public void NoticeMessage(string message, Vector3 position, SeType type = SeType.Normal)
	{
		// A world position is projected through the game camera to the screen, then back out
		// through the UI camera into NGUI world space.
		var screenPosition = SingletonBehaviour<IngameCamera>.Instance.Camera.WorldToScreenPoint(position);
		var nguiGlobalPosition = SingletonBehaviour<UIManager>.Instance.Camera.ScreenToWorldPoint(screenPosition);
		var nguiLocalPosition = NGUIGlobalPointToNGUILocalPoint(nguiGlobalPosition);

		PopupMessage popupMessage = Notice(message, nguiLocalPosition, type);
		// World-anchored popups sit at a fixed low depth of 2.
		popupMessage.BaseDepth = 2;
	}

	public void NoticeMessageOnUI(string message, Vector3 position, SeType type = SeType.Normal)
	{
		var nguiLocalPosition = NGUIGlobalPointToNGUILocalPoint(position);

		PopupMessage popupMessage = Notice(message, nguiLocalPosition, type);
		// ④や国旗などのよく使われるUIよりは前面に表示されるように
		popupMessage.BaseDepth = UIPanel.nextUnusedDepth;
		popupMessage.BaseRenderQueue = BaseUI.NextUnusedRenderQueue();
	}

	void OnFinishAnime(PopupMessage msg)
	{
		this.msgList.Remove(msg);
	}
}
