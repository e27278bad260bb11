/*
 * Stores sound-effect clips. FindByClip returns the first clip with the given name, or null.
 */
using UnityEngine;

public class SEDB : ScriptableObject
{
	public AudioClip[] ses;

	public void ResetAudioClip(AudioClip[] newSes)
	{
		ses = null;
		ses = newSes;
	}

	public AudioClip FindByClip(string clipName)
	{
		return System.Array.Find(ses, (AudioClip c) => { return c.name == clipName; });
	}
}
