/*
 * Lookup table of AvatarAnimation assets, searched by asset name; a miss is logged and null is
 * returned.
 */
using UnityEngine;
using System;

public class AvatarAnimationDB : ScriptableObject
{
	public AvatarAnimation[] animations;

	public AvatarAnimation Find(string name)
	{
		AvatarAnimation animation = Array.Find(animations, a => a.name == name);
		if(animation == null)
		{
			Debug.Log("Not found AvatarAnimation - " + name);
		}
		return animation;
	}
}
