// Stands in for FingerGestures 3's FingerGestures: the fingers, updated each frame from the input provider, and the global touch filter.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

	public enum FingerPhase
	{
		None,
		Begin,
		Moving,
		Stationary,
	}

	static FingerGestures instance;

	// A touch starting where this answers false is not given to the fingers.
	public static GlobalTouchFilterDelegate GlobalTouchFilter { get; set; }

	readonly FGInputProvider inputProvider = new FGInputProvider();
	readonly List<Finger> fingers = new List<Finger>();

	// Made on first use when no FingerGestures object is in the scene.
	public static FingerGestures Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("FingerGestures");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<FingerGestures>();
			}
			return instance;
		}
	}

	public FGInputProvider InputProvider
	{
		get { return inputProvider; }
	}

	internal List<Finger> Fingers
	{
		get
		{
			while (fingers.Count < inputProvider.MaxSimultaneousFingers)
			{
				fingers.Add(new Finger(fingers.Count));
			}
			return fingers;
		}
	}

	public static Finger GetFinger(int index)
	{
		return Instance.Fingers[index];
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Update()
	{
		if (instance != this)
		{
			return;
		}
		foreach (var finger in Fingers)
		{
			bool down;
			Vector2 position;
			inputProvider.GetInputState(finger.Index, out down, out position);
			if (down && !finger.IsDown && GlobalTouchFilter != null && !GlobalTouchFilter(finger.Index, position))
			{
				down = false;
			}
			finger.Update(down, position);
		}
	}

	public class Finger
	{
		internal Finger(int index)
		{
			Index = index;
		}

		public int Index { get; private set; }

		public FingerPhase Phase { get; private set; }

		public FingerPhase PreviousPhase { get; private set; }

		public Vector2 Position { get; private set; }

		public Vector2 StartPosition { get; private set; }

		public bool IsDown
		{
			get { return Phase != FingerPhase.None; }
		}

		// In pixels.
		public float DistanceFromStart
		{
			get { return Vector2.Distance(StartPosition, Position); }
		}

		internal void Update(bool down, Vector2 position)
		{
			PreviousPhase = Phase;
			if (!down)
			{
				Phase = FingerPhase.None;
				return;
			}
			if (Phase == FingerPhase.None)
			{
				Phase = FingerPhase.Begin;
				StartPosition = position;
			}
			else
			{
				Phase = position != Position ? FingerPhase.Moving : FingerPhase.Stationary;
			}
			Position = position;
		}
	}
}

// Stands in for FingerGestures' input provider: reports the fingers the Player or a test sets (nothing else touches this machine's screen).
public class FGInputProvider
{
	readonly bool[] down = new bool[5];
	readonly Vector2[] positions = new Vector2[5];

	public int MaxSimultaneousFingers
	{
		get { return down.Length; }
	}

	public void GetInputState(int fingerIndex, out bool down, out Vector2 position)
	{
		down = this.down[fingerIndex];
		position = positions[fingerIndex];
	}

	// Set by the Player or a test: the finger stays so until it is set again.
	public void SetInputState(int fingerIndex, bool down, Vector2 position)
	{
		this.down[fingerIndex] = down;
		positions[fingerIndex] = position;
	}
}
