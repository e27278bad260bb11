/*
 * Requests the named sound effect from SoundManager each time this component is enabled, with its
 * set volume, pitch and priority.
 */
using UnityEngine;

public class EnablePlaySe : MonoBehaviour
{
	public string audioClip;
	public int priority;
	public float volume = 1.0f;
	public float pitch = 1.0f;

    private void OnEnable()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySound(audioClip, volume, pitch, priority);
	}
}
