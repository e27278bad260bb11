/*
 * Shows an avatar facing the other way and playing the Hate animation while a date partner is
 * being chosen.
 */
using UnityEngine;

/// <summary>
/// デート選択用アバター迷い中
/// </summary>
public class LocationAvatarSelectHesitantWaitWindow : WindowUI
{
	[SerializeField] UIAvatarView avatarView;

	/// <summary>
	/// デート選択用迷い中窓を初期化
	/// </summary>
	/// <param name="avatar"></param>
	public void Initialize(AvatarModel avatar)
	{
		this.avatarView.Load(avatar);
		this.avatarView.Flip = true;
		this.avatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Hate());
	}
}
