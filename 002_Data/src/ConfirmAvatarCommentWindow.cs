/*
 * Avatar dialog with a message, an avatar and a comment line, which reports when it has fully
 * disappeared. Both factories load the model and apply the animation only when one is passed. They
 * hook the inherited OnDisappeared so that onClose runs then, after either button has closed the
 * window.
 */
using System;

public class ConfirmAvatarCommentWindow : ConfirmWindow {
	[UnityEngine.SerializeField] UIAvatarView avatarView;
	[UnityEngine.SerializeField] UILabel commentLabel;

	public Action onClose;

	public static ConfirmAvatarCommentWindow GenerateYesNo(string message, AvatarModel avatar, string avatarComment, AnimationRequest? animRequest = null) {
		var confirm = GenerateYesNo<ConfirmAvatarCommentWindow>(message);
		confirm.avatarView.Load(avatar);
		// Without a request, the avatar view keeps whatever animation it already has.
		if (animRequest != null) {
			confirm.avatarView.AnimationRequest = (AnimationRequest)animRequest;
		}
		confirm.commentLabel.text = avatarComment;
		confirm.OnDisappeared = () => confirm.Disappeared();
		return confirm;
	}

	public static ConfirmAvatarCommentWindow GenerateOK(string message, AvatarModel avatar, string avatarComment, AnimationRequest? animRequest = null) {
		var confirm = GenerateOK<ConfirmAvatarCommentWindow>(message);
		confirm.avatarView.Load(avatar);
		if (animRequest != null) {
			confirm.avatarView.AnimationRequest = (AnimationRequest)animRequest;
		}
		confirm.commentLabel.text = avatarComment;
		confirm.OnDisappeared = () => confirm.Disappeared();
		return confirm;
	}

	private void Disappeared() {
		if (onClose != null) {
			onClose();
		}
	}
}
