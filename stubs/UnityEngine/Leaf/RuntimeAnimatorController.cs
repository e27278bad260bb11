// Stands in for UnityEngine.RuntimeAnimatorController: a controller asset whose clips are kept, the states that play
// them, the transitions that its triggers start and those taken once a state has played (the scene builder gives them,
// as the controller file held them).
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

		// Full path hash of a state to the full path of the state it goes on to once it has played.
		internal readonly Dictionary<int, string> m_Exits = new Dictionary<int, string>();

		// Not Unity's: the builder's way to give a controller a transition on exit time ("Base Layer.Leave" to
		// "Base Layer.Wait").
		public void AddExitTransition(string stateName, string nextStateName)
		{
			m_Exits[Animator.StringToHash(stateName)] = nextStateName;
		}
	}
}
