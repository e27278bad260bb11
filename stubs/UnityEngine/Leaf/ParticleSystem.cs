// Stands in for UnityEngine.ParticleSystem: keeps when it played and stopped, shows nothing. As one-shot
// effects do, it emits for its duration and its particles live startLifetime seconds longer.
namespace UnityEngine
{
	public class ParticleSystem : Component, ILifeCycle
	{
		bool m_Playing;
		float m_PlayTime;
		float m_StopTime = float.NegativeInfinity;

		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		void ILifeCycle.OnMessage(string message)
		{
			if (message == "OnEnable" && playOnAwake) Play();
		}

		public void Play()
		{
			m_Playing = true;
			m_PlayTime = Time.time;
		}

		// Emitting ends; the particles live out their lifetime.
		public void Stop()
		{
			if (isPlaying) m_StopTime = Time.time;
			m_Playing = false;
		}

		public bool isPlaying
		{
			get { return m_Playing && (loop || Time.time - m_PlayTime < duration); }
		}

		// While it emits or a particle lives.
		public bool IsAlive()
		{
			if (isPlaying) return true;
			float end = m_Playing ? m_PlayTime + duration : m_StopTime;
			return Time.time < end + startLifetime;
		}
	}
}
