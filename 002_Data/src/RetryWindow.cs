/*
 * Timeout notice that loads a butler avatar, plays its retry idle animation and shows the
 * localized timeout message.
 */
using UnityEngine;

public class RetryWindow : WindowUI {
	[SerializeField] UIAvatarView uiButlerAvarar;
	[SerializeField] UILabel messageLabel;

	public void Initialize()
	{
		this.uiButlerAvarar.Load (DummyAvatarModelFactory.Butler ());
		this.uiButlerAvarar.Control.ChangeAnimation (AnimationRequest.Avatar.Idle ("RetryConnectionButler"));
		this.messageLabel.text = Localization.Get ("RetryWindow.Timeout");
	}
}
