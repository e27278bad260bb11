// Stands in for UnityEngine.AnimatorOverrideController: the clips of a controller, each with the clip that replaces it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		AnimationClip[] Originals
		{
			get { return runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0]; }
		}

		// A copy: changes count once the array is assigned back.
		public AnimationClipPair[] clips
		{
			get
			{
				return Originals.Select(c => new AnimationClipPair { originalClip = c, overrideClip = this[c] }).ToArray();
			}
			set
			{
				foreach (var pair in value) {
					if (pair != null && pair.originalClip != null) this[pair.originalClip] = pair.overrideClip;
				}
			}
		}

		public AnimationClip this[AnimationClip clip]
		{
			get { AnimationClip o; return clip != null && m_Overrides.TryGetValue(clip, out o) ? o : null; }
			set { if (clip != null) m_Overrides[clip] = value; }
		}

		public AnimationClip this[string name]
		{
			get { return this[Originals.FirstOrDefault(c => c != null && c.name == name)]; }
			set { this[Originals.FirstOrDefault(c => c != null && c.name == name)] = value; }
		}
	}
}
