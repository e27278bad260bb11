// Stands in for UnityEngine.RuntimeAnimatorController: a controller asset whose clips are kept, and the transitions
// that its triggers start (the scene builder gives them, as the controller file held them).
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		// The controller data is not here: a placeholder controller has no clips.
		internal AnimationClip[] m_Clips = new AnimationClip[0];

		// Trigger hash to the full path of the state it leads to, from any state, in the order given.
		internal readonly List<KeyValuePair<int, string>> m_Transitions = new List<KeyValuePair<int, string>>();

		public AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }

		// Not Unity's: the builder's way to give a controller a transition ("Base Layer.Shown" on "show").
		public void AddTransition(string trigger, string stateName)
		{
			m_Transitions.Add(new KeyValuePair<int, string>(Animator.StringToHash(trigger), stateName));
		}
	}
}
