/*
 * Turns NGUI press and drag messages plus long-press calls into the four action callbacks, with
 * isLongPress tracking whether a long press is still held.
 */
using System;
using UnityEngine;

public class EvtRewardItemHandler : MonoBehaviour
{
	[NonSerialized] public Action onTap = null;
	[NonSerialized] public Action onLongPress = null;
	[NonSerialized] public Action onPressUp = null;
	[NonSerialized] public Action onDrag = null;

	bool isLongPress = false;
	UILongPress longPress;

	void Awake()
	{
		longPress = GetComponentInParent<UILongPress>();
	}

	void OnPress(bool isDown)
	{
		if(isDown) { return; }

		if(isLongPress)
		{
			isLongPress = false;
			if(onPressUp != null) onPressUp.Invoke();
		}

		// Re-enabled on every release, undoing the disable done in OnDrag.
		longPress.enabled = true;
	}

	void OnDrag()
	{
		if(onDrag != null) onDrag.Invoke();

		if(isLongPress)
		{
			isLongPress = false;
		}

		// A drag cancels any long press and blocks new ones until the finger lifts.
		longPress.enabled = false;
	}

	public void OnTap()
	{
		if(onTap != null) { onTap.Invoke(); }
	}

	public void OnLongPressItem(float pressedTime)
	{
		if(isLongPress) { return; }
		
		isLongPress = true;
		
		if(onLongPress != null)
		{
			onLongPress.Invoke();
		}
	}
}
