/*
 * Requests the named sound effect from SoundManager when this component awakes, with its set
 * volume, pitch and priority.
 */
using UnityEngine;

public class AwakePlaySe : MonoBehaviour
{
	public string audioClip;
	public int priority;
	public float volume = 1.0f;
	public float pitch = 1.0f;

    private void Awake()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySound(audioClip, volume, pitch, priority);
	}
}
