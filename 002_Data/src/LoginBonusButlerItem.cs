/*
 * Loads the butler avatar model into its view with the given animation, message and panel depth;
 * PlayPoseButler can then switch that avatar to the login bonus pose.
 */
using UnityEngine;

public class LoginBonusButlerItem : MonoBehaviour 
{
	[SerializeField]
	UIAvatarView butlerAvarar;
	[SerializeField]
    UILabel butlerMessageLabel;
    [SerializeField]
    UIPanel butlerPanel;

	public void Initialize(string message, AnimationRequest request, int butlerDepth)
	{
		butlerAvarar.Load(DummyAvatarModelFactory.Butler());
		butlerAvarar.AnimationRequest = request;
		butlerMessageLabel.text = message;
		butlerPanel.depth = butlerDepth;
	}

	public void PlayPoseButler()
	{
		var request = AnimationRequest.Avatar.Working("LoginBonusButler");
		butlerAvarar.Control.ChangeAnimation(request);
	}
}
