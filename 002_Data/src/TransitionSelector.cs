/*
 * Maps a scene name to the transition UI shown when entering or leaving it: a loading screen for
 * Ingame and the DNA and family tree scenes, and a black screen otherwise.
 */
using UnityEngine;

public class TransitionSelector : MonoBehaviour
{
	public static TransitionBase Get(string scene)
	{
		UIManager manager = SingletonBehaviour<UIManager>.Instance;

		switch(scene)
		{
			case "AvatarCreate": return manager.GenerateUI<ScreenTransition>("BlackScreen");
			case "DNAManipulate": return manager.GenerateUI<ScenesLoading>("ScenesLoading");
			case "DNAReference": return manager.GenerateUI<ScenesLoading>("ScenesLoading");
			case "FamilyTree": return manager.GenerateUI<ScenesLoading>("ScenesLoading");
			case "Ingame": return manager.GenerateUI<ScenesLoading>("ScenesLoading");
			case "Prologue": return manager.GenerateUI<ScreenTransition>("BlackScreen");
			case "Title": return manager.GenerateUI<ScreenTransition>("BlackScreen");
			case "Policy": return manager.GenerateUI<ScreenTransition>("BlackScreen");
		}

		// Scene names not listed above also get the black screen.
		return manager.GenerateUI<ScreenTransition>("BlackScreen");
	}
}
