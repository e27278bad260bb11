// Stand-in for UnityEngine.Time: frame time that the frame loop advances by a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		internal static float unscaledTime;

		public static float unscaledDeltaTime { get; internal set; }

		// Advances with the frames, like unscaledTime, so that runs are repeatable.
		public static float realtimeSinceStartup
		{
			get { return unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		internal static float levelLoadTime;

		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0f;
			frameCount = 0;
			s_TimeScale = 1f;
		}

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * s_TimeScale;
			time += deltaTime;
		}
	}
}
