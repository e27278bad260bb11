/*
 * Plays sound effects through SoundManager by looking up entries in the serialized infoList,
 * either by their se name or by their tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeSoundEvent : MonoBehaviour
{
	[SerializeField]
	private List<SeEmit> infoList = new List<SeEmit>();

	public void Emit(string name)
	{
		// Matches on the se field itself and plays that same name, so only names listed in
		// infoList are played.
		SeEmit seEmit = infoList.Find((SeEmit seInfo) => seInfo.se == name);
		SingletonBehaviour<SoundManager>.Instance.PlaySound(seEmit.se);
	}

	public void EmitWithTag(string tag)
	{
		// Returns the first entry with this tag and plays its se.
		SeEmit seEmit = infoList.Find((SeEmit seInfo) => seInfo.tag == tag);
		SingletonBehaviour<SoundManager>.Instance.PlaySound(seEmit.se);
	}
}
