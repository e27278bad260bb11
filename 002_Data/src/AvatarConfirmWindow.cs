/*
 * Confirm dialog that shows a speaking avatar beside the message. Every factory builds the window
 * with the matching ConfirmWindow generator, loads the given AvatarModel into the serialized
 * avatar view and applies an animation request. Overloads without a request fall back to
 * AnimationRequest.Idle(). The role-specific factories take their model from
 * DummyAvatarModelFactory and switch on balloon mode, which shows the speech balloon and
 * left-aligns the message. No factory passes a prefab name, so the prefab named after this class
 * is used.
 */
using UnityEngine;

public class AvatarConfirmWindow : ConfirmWindow {

	[SerializeField]
	private UIAvatarView avatarView;

	[SerializeField]
	private GameObject balloon;

	/// <summary>
	/// Write-only; it forwards to the inherited description label. The base checks that label for
	/// null only in UpdateView, so this setter assumes the prefab assigns it.
	/// </summary>
	public Color DescriptionColor {
		set {
			descriptionLabel.color = value;
		}
	}

	/// <summary>
	/// Turns the speech balloon on or off and keeps the message alignment in step: left-aligned
	/// inside the balloon, centered without it. The plain avatar factories leave it untouched, so
	/// the prefab's own state applies; the role factories set it to true.
	/// </summary>
	public bool IsBalloon {
		set {
			balloon.SetActive(value);
			if (value) {
				descriptionLabel.alignment = NGUIText.Alignment.Left;
			} else {
				descriptionLabel.alignment = NGUIText.Alignment.Center;	
			}
		}
	}

	/// <summary>
	/// Each convenience overload forwards to the overload of the same shape with an idle animation
	/// request, for callers that don't pick an animation.
	/// </summary>
	public static AvatarConfirmWindow GenerateOK(string message, AvatarModel avatar) {
		return GenerateOK(message, avatar, AnimationRequest.Idle());
	}

	public static AvatarConfirmWindow GenerateOKCancel(string message, AvatarModel avatar) {
		return GenerateOKCancel(message, avatar, AnimationRequest.Idle());
	}

	public static AvatarConfirmWindow GenerateYesNo(string message, AvatarModel avatar) {
		return GenerateYesNo(message, avatar, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow Generate(string message, AvatarModel avatar, string okString, string cancelString = null) {
		return Generate(message, avatar, AnimationRequest.Idle(), okString, cancelString);
	}

	/// <summary>
	/// Shared pattern of the four full factories: build the base window (here with localized OK
	/// text and no cancel button), load the avatar model, then set the animation request on the
	/// same view. The window comes back already presented through UIManager, so callers attach onOK
	/// or onCancel afterwards.
	/// </summary>
	public static AvatarConfirmWindow GenerateOK(string message, AvatarModel avatar, AnimationRequest animRequest) {
		var confirmWindow = ConfirmWindow.GenerateOK<AvatarConfirmWindow>(message);
		var avatarView = confirmWindow.avatarView;
		avatarView.Load(avatar);
		avatarView.AnimationRequest = animRequest;
		return confirmWindow;
	}

	public static AvatarConfirmWindow GenerateOKCancel(string message, AvatarModel avatar, AnimationRequest animRequest) {
		var confirmWindow = ConfirmWindow.GenerateOKCancel<AvatarConfirmWindow>(message);
		var avatarView = confirmWindow.avatarView;
		avatarView.Load(avatar);
		avatarView.AnimationRequest = animRequest;
		return confirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateYesNo(string message, AvatarModel avatar, AnimationRequest animRequest) {
		var confirmWindow = ConfirmWindow.GenerateYesNo<AvatarConfirmWindow>(message);
		var avatarView = confirmWindow.avatarView;
		avatarView.Load(avatar);
		avatarView.AnimationRequest = animRequest;
		return confirmWindow;
	}

	/// <summary>
	/// A null or empty cancelString makes ConfirmWindow.UpdateView hide the cancel button, which
	/// gives a single-button dialog with custom OK text.
	/// </summary>
	public static AvatarConfirmWindow Generate(string message, AvatarModel avatar, AnimationRequest animRequest, string okString, string cancelString = null) {
		var confirmWindow = ConfirmWindow.Generate<AvatarConfirmWindow>(message, okString, cancelString);
		var avatarView = confirmWindow.avatarView;
		avatarView.Load(avatar);
		avatarView.AnimationRequest = animRequest;
		return confirmWindow;	
	}

	#region Butler

	/// <summary>
	/// Butler variants cover the same four dialog shapes using the butler model from
	/// DummyAvatarModelFactory. The overloads without an animation request default to idle.
	/// </summary>
	public static AvatarConfirmWindow GenerateOKAsButler(string message) {
		return GenerateOKAsButler(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateOKCancelAsButler(string message) {
		return GenerateOKCancelAsButler(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateYesNoAsButler(string message) {
		return GenerateYesNoAsButler(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateAsButler(string message, string okString, string cancelString = null) {
		return GenerateAsButler(message, AnimationRequest.Idle(), okString, cancelString);
	}
	
	/// <summary>
	/// IsBalloon is set after the avatar is loaded and animated, so it changes only the balloon and
	/// the message alignment, not the avatar.
	/// </summary>
	public static AvatarConfirmWindow GenerateOKAsButler(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.Butler(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateOKCancelAsButler(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOKCancel(message, DummyAvatarModelFactory.Butler(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateYesNoAsButler(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateYesNo(message, DummyAvatarModelFactory.Butler(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateAsButler(string message, AnimationRequest animRequest, string okString, string cancelString = null) {
		var avatarConfirmWindow = Generate(message, DummyAvatarModelFactory.Butler(), animRequest, okString, cancelString);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	#endregion

	#region Maid
	
	/// <summary>
	/// The maid variants mirror the butler ones; only the model differs.
	/// </summary>
	public static AvatarConfirmWindow GenerateOKAsMaid(string message) {
		return GenerateOKAsMaid(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateOKCancelAsMaid(string message) {
		return GenerateOKCancelAsMaid(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateYesNoAsMaid(string message) {
		return GenerateYesNoAsMaid(message, AnimationRequest.Idle());
	}
	
	public static AvatarConfirmWindow GenerateAsMaid(string message, string okString, string cancelString = null) {
		return GenerateAsMaid(message, AnimationRequest.Idle(), okString, cancelString);
	}
	
	public static AvatarConfirmWindow GenerateOKAsMaid(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.Maid(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	/// <summary>
	/// The teacher variants exist only in the OK-with-animation form and use the same balloon setup
	/// with a different DummyAvatarModelFactory model. For cancel or yes/no buttons, callers must
	/// use the generic overloads with that model and set IsBalloon themselves.
	/// </summary>
	public static AvatarConfirmWindow GenerateOKAsPhysicalTeacher(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.PhysicalTeacher(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}

	public static AvatarConfirmWindow GenerateOKAsBrainTeacher(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.BrainTeacher(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}

	public static AvatarConfirmWindow GenerateOKAsCharmTeacher(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.CharmTeacher(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}

	public static AvatarConfirmWindow GenerateOKAsAlmightyTeacher(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOK(message, DummyAvatarModelFactory.AlmightyTeacher(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateOKCancelAsMaid(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateOKCancel(message, DummyAvatarModelFactory.Maid(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateYesNoAsMaid(string message, AnimationRequest animRequest) {
		var avatarConfirmWindow = GenerateYesNo(message, DummyAvatarModelFactory.Maid(), animRequest);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	
	public static AvatarConfirmWindow GenerateAsMaid(string message, AnimationRequest animRequest, string okString, string cancelString = null) {
		var avatarConfirmWindow = Generate(message, DummyAvatarModelFactory.Maid(), animRequest, okString, cancelString);
		avatarConfirmWindow.IsBalloon = true;
		return avatarConfirmWindow;
	}
	#endregion

}
