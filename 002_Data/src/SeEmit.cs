/*
 * A serializable pair that links a tag to a sound-effect name. SeSoundEvent looks entries up by
 * either field.
 */
using System;

[Serializable]
public class SeEmit
{
	public string tag;

	public string se;
}
