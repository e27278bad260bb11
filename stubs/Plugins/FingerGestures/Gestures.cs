// Stands in for FingerGestures' gesture events (what a recognizer sends to its target): fingers, position, selection, state and amounts.
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState
{
	Ready,
	Started,
	InProgress,
	Failed,
	Ended,
}

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
}

public abstract class Gesture
{
	public List<FingerGestures.Finger> Fingers { get; set; } = new List<FingerGestures.Finger>();

	public Vector2 Position { get; set; }

	public GameObject Selection { get; set; }

	public GestureRecognitionState State { get; set; }
}

public abstract class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase
	{
		get
		{
			switch (State)
			{
				case GestureRecognitionState.Started:
					return ContinuousGesturePhase.Started;
				case GestureRecognitionState.InProgress:
					return ContinuousGesturePhase.Updated;
				case GestureRecognitionState.Ended:
				case GestureRecognitionState.Failed:
					return ContinuousGesturePhase.Ended;
				default:
					return ContinuousGesturePhase.None;
			}
		}
	}
}

public class DragGesture : ContinuousGesture
{
	// Screen movement since the last update, in pixels.
	public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
	// Change of the gap between the two fingers since the last update, in pixels.
	public float Delta { get; set; }
}

public class TapGesture : Gesture
{
}
