// Stands in for UnityEngine.RuntimeAnimatorController: a controller asset whose clips are kept, the states that play
// them and the transitions that its triggers start (the scene builder gives them, as the controller file held them).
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

		// The full path of each state that has a clip, with its clip; the first is the one the animator starts in.
		internal readonly List<KeyValuePair<string, AnimationClip>> m_States = new List<KeyValuePair<string, AnimationClip>>();

		// Not Unity's: the builder's way to give a controller a state that plays a clip ("Base Layer.Page").
		public void AddState(string stateName, AnimationClip clip)
		{
			m_States.Add(new KeyValuePair<string, AnimationClip>(stateName, clip));
			m_Clips = m_States.ConvertAll(s => s.Value).ToArray();
		}

		// Not Unity's: the builder's way to give a controller a transition ("Base Layer.Shown" on "show").
		public void AddTransition(string trigger, string stateName)
		{
			m_Transitions.Add(new KeyValuePair<int, string>(Animator.StringToHash(trigger), stateName));
		}
	}
}
