// Stands in for FingerGestures' finger events and the base of their detectors: each frame a detector looks at every finger, finds what lies under it and sends the event.
using System.Collections.Generic;
using UnityEngine;

public delegate void FingerEventHandler(FingerEvent eventData);

public class FingerEvent
{
	// The message the event is sent as.
	public string Name { get; set; }

	public FingerGestures.Finger Finger { get; internal set; }

	public Vector2 Position { get; set; }

	public GameObject Selection { get; internal set; }

	public ScreenRaycastData Hit { get; internal set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public abstract class FingerEventDetector<T> : MonoBehaviour where T : FingerEvent, new()
{
	// Finds the selection; none given: the ScreenRaycaster on this object.
	public ScreenRaycaster Raycaster;

	// Receives the events; none given: this object. The selection receives them too.
	public GameObject MessageTarget;

	readonly List<T> events = new List<T>();

	protected abstract void ProcessFinger(FingerGestures.Finger finger);

	protected virtual void Update()
	{
		foreach (var finger in FingerGestures.Instance.Fingers)
		{
			ProcessFinger(finger);
		}
	}

	protected T GetEvent(FingerGestures.Finger finger)
	{
		while (events.Count <= finger.Index)
		{
			events.Add(new T());
		}
		var e = events[finger.Index];
		e.Finger = finger;
		return e;
	}

	protected void UpdateSelection(T e)
	{
		var raycaster = Raycaster != null ? Raycaster : GetComponent<ScreenRaycaster>();
		ScreenRaycastData hit;
		if (raycaster != null && raycaster.Raycast(e.Position, out hit))
		{
			e.Hit = hit;
			e.Selection = hit.GameObject;
		}
		else
		{
			e.Hit = default(ScreenRaycastData);
			e.Selection = null;
		}
	}

	protected void TrySendMessage(T e)
	{
		var target = MessageTarget != null ? MessageTarget : gameObject;
		target.SendMessage(e.Name, e, SendMessageOptions.DontRequireReceiver);
		if (e.Selection != null && e.Selection != target)
		{
			e.Selection.SendMessage(e.Name, e, SendMessageOptions.DontRequireReceiver);
		}
	}
}
