/*
 * Asset that pairs one override controller for the front-facing view with one for the back-facing
 * view.
 */
using UnityEngine;

public class AvatarAnimation : ScriptableObject
{
	public AnimatorOverrideController front;
	public AnimatorOverrideController back;
}
