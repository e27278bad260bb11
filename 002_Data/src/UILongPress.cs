using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NGUI add-on for holding a widget down: after duration seconds of pressing it runs onPressedEvent,
/// then again every interval seconds until the press ends. With sendEventOnPress the event also runs
/// when the press starts. Each run passes the seconds pressed so far to a delegate's first parameter.
/// Disabling the component holds the timer back, so no event runs while it is off.
/// </summary>
public class UILongPress : MonoBehaviour
{
	public bool sendEventOnPress = true;
	public float duration = 0.5f;
	public float interval = 0.1f;
	public List<EventDelegate> onPressedEvent = new List<EventDelegate>();

	bool pressing;
	float pressedTime;
	float nextEventTime;

	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			pressing = true;
			pressedTime = 0f;
			nextEventTime = duration;
			if (sendEventOnPress && enabled)
			{
				Execute();
			}
		}
		else
		{
			StopPress();
		}
	}

	/// <summary>
	/// Ends the current press; nothing more runs until the next one.
	/// </summary>
	public void StopPress()
	{
		pressing = false;
	}

	void Update()
	{
		if (!pressing)
		{
			return;
		}

		pressedTime += Time.deltaTime;
		if (pressedTime >= nextEventTime)
		{
			nextEventTime = (interval > float.MaxValue - pressedTime) ? float.MaxValue : pressedTime + interval;
			Execute();
		}
	}

	void Execute()
	{
		foreach (var del in onPressedEvent)
		{
			if (del.parameters != null && del.parameters.Length > 0)
			{
				del.parameters[0].value = pressedTime;
			}
		}
		EventDelegate.Execute(onPressedEvent);
	}
}
