/*
 * Inspector data listing the clips for each standing and moving mood, for both the front and back
 * facings. ParadeAvatarAnimationControl.Setup copies these lists into its two animation sets.
 */
using UnityEngine;

public class ParadeAvatarAnimationSettings : MonoBehaviour
{
	[System.Serializable]
	public class AnimationSet
	{
		public System.Collections.Generic.List<AnimationClip> stopIdleClips;
		public System.Collections.Generic.List<AnimationClip> stopHateClips;
		public System.Collections.Generic.List<AnimationClip> stopHappyClips;
		public System.Collections.Generic.List<AnimationClip> moveIdleClips;
		public System.Collections.Generic.List<AnimationClip> moveHateClips;
		public System.Collections.Generic.List<AnimationClip> moveHappyClips;
	}

	public AnimationSet front;
	public AnimationSet back;
}
