/*
 * Shows one row for a single praise detail: the praised avatar with a happy animation and its
 * name, plus the three ability gains. The avatar is looked up in the user's own list first. If it
 * is missing, it is fetched from the server while a loading icon shows. The avatar area stays
 * hidden until an avatar model is available.
 */
using UnityEngine;
using UniRx;
using Data;

public class NurseryPraiseRewardListItem : MonoBehaviour
{
	[SerializeField] Prefab avatarPanelPrefab;
	[SerializeField] Transform avatarPanelPosition;

	[SerializeField] UIAvatarNameView nameView;

	[SerializeField] UILabel vitalityAmountLabel;
	[SerializeField] UILabel intelligenceAmountLabel;
	[SerializeField] UILabel charmAmountLabel;

	[SerializeField] GameObject avatarAreaObject;
	[SerializeField] GameObject loadingIconPosition;

	private NurseryPraiseDetail detail;

	// ローディング表示
	private LoadingIcon loadingIcon;
	
	public void Initialize(NurseryPraiseDetail detail)
	{
		this.detail = detail;
		// The avatar area is hidden so no empty panel shows while a fetch may be pending.
		avatarAreaObject.SetActive(false);
		UpdateView();
	}

	private void UpdateView()
	{
		GenerateAvatar();
		UpdateLabels();
	}

	/// <summary>
	/// アバターを描画
	/// </summary>
	private void GenerateAvatar()
	{
		// A local hit builds the view at once. A miss goes through the API request instead.
		var avatar = Game.User.Avatars.Find(a => a.id == detail.avatarId);
		if (avatar == null)
		{
			CreateLoadingIcon();
			// This runs under a transparent lock. The second Done builds the view from the avatar
			// that the first Done stored in the captured local.
			Api.AvatarApi.Show(detail.avatarId)
				.WithLock(UIManager.LockType.Transparent)
				.Done(a =>
				{
					avatar = a;
				})
				.Done(_ =>
				{
					DestroyLoadingIcon();
					avatarAreaObject.SetActive(true);
					nameView.Initialize(avatar);
					var instance = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelPosition);
					instance.Initialize(avatar);
					// Each avatar panel starts in the happy animation on both paths.
					instance.Control.ChangeAnimation(AnimationRequest.Avatar.Happy());
				})
				.Conflict(msg => ConfirmWindow.GenerateOK(msg))
				.AddTo(this);
		}
		else
		{
			avatarAreaObject.SetActive(true);
			nameView.Initialize(avatar);
			var instance = avatarPanelPrefab.InstantiateTo<AvatarPanel>(avatarPanelPosition);
			instance.Initialize(avatar);
			instance.Control.ChangeAnimation(AnimationRequest.Avatar.Happy());
		}
	}
	
	// ローディングアイコンの生成
	private void CreateLoadingIcon()
	{
		loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false);
		loadingIconPosition.SetActive(true);
	}

	// ローディングアイコンの削除
	private void DestroyLoadingIcon()
	{
		loadingIconPosition.SetActive(false);
		loadingIcon.Destroy();
	}

	/// <summary>
	/// ラベルの更新
	/// </summary>
	private void UpdateLabels()
	{
		// All three gains use the same plus format. For example, vitality 3 is passed as 3 to
		// Common.Plus.Text.
		vitalityAmountLabel.text     = Localization.Format("Common.Plus.Text", detail.vitality);
		intelligenceAmountLabel.text = Localization.Format("Common.Plus.Text", detail.intelligence);
		charmAmountLabel.text        = Localization.Format("Common.Plus.Text", detail.charm);
	}
}
