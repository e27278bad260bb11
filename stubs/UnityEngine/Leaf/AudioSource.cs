// Stands in for UnityEngine.AudioSource: keeps its clip and settings and how long it plays, makes no sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_PlayTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		// Until stopped, or until its clip has run once.
		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || (Time.time - m_PlayTime) * pitch < clip.length); }
		}

		public void Play()
		{
			m_Playing = true;
			m_PlayTime = Time.time;
		}

		public void Stop() { m_Playing = false; }

		// A one-shot sound is not this source's clip: it changes nothing that can be asked.
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}
