/*
 * Relays the click, press and application-pause messages this GameObject receives to assignable
 * delegates, ignoring unassigned ones; clicks are also dropped while the object is inactive.
 */
using UnityEngine;
using System;

public class RouletteButtonDetector : MonoBehaviour
{
	public Action onClick;
	public Action<bool> onPress;
	public Action<bool> onApplicationPause;

	private void OnClick()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}
		
		if (onClick != null)
		{
			onClick();
		}
	}

	private void OnPress(bool isPressed)
	{
		if (onPress != null)
		{
			onPress(isPressed);
		}
	}
    
	private void OnApplicationPause(bool pauseStatus)
	{
		if (onApplicationPause != null)
		{
			onApplicationPause(pauseStatus);
		}
	}
}
