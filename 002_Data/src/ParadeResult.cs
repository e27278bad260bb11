/*
 * Result popup for a finished friend parade, together with the row type it lists. Initialize
 * stores the result, adds the cheer and time bonus points into one parade point value, then fills
 * the owner name, the reward labels and an avatar grid loaded from the result's avatar IDs. The
 * rewards are added to the user only when the window disappears, in GainReward.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;

public class ParadeFriendResultListItem : MonoBehaviour
{
	[SerializeField]
	private UIAvatarNameView nameView;
	[SerializeField]
	private Prefab uiAvatarPrefab;
	[SerializeField]
	private GameObject uiAvatarPos;

	public void Initialize (AvatarModel avatar)
	{
		nameView.Initialize (avatar);
		var uiAvatar = uiAvatarPos.InstantiateTo<AvatarPanel> (uiAvatarPrefab);
		// Starts from no options and turns on head and ob.
		var option = AvatarPanel.IconOption.None;
		option.head = true;
		option.ob = true;
		uiAvatar.Option = option;
		uiAvatar.Initialize (avatar);
	}
}

public class ParadeFriendResultWindow : WindowUI
{
	[SerializeField]
	private UILabel friendNameLabel;
	[SerializeField]
	private UILabel rankPointLabel;
	[SerializeField]
	private UILabel expLabel;
	[SerializeField]
	private UILabel moneyLabel;
	[SerializeField]
	private UILabel paradePointLabel;
	[SerializeField]
	private UIGrid avatarGrid;
	[SerializeField]
	private Prefab avatarListItemPrefab;
	[SerializeField]
	private Transform loadingIconRoot;

	private ParadeParticipationResultModel result;
	private int paradePoint;

	public void Initialize (ParadeParticipationResultModel result)
	{
		this.result = result;
		// For example, 120 cheer points and 30 time bonus points give 150, which both the label
		// and the reward use.
		paradePoint = result.CheerPoint + result.TimeBonusPoint;

		UpdateView ();
	}

	private void UpdateView ()
	{
		SettingFriendNameText ();
		SettingContentsLabel ();
		SettingAvatars ();
	}

	private void SettingFriendNameText ()
	{
		friendNameLabel.text = Localization.Format ("User.FamilyName", result.OwnerNickname);
	}

	private void SettingContentsLabel ()
	{
		rankPointLabel.text = result.RankPoint.ToString ();
		expLabel.text = result.ExpPoint.ToString ();
		moneyLabel.text = result.Money.ToString ();
		paradePointLabel.text = paradePoint.ToString ();
	}

	private void SettingAvatars ()
	{
		avatarGrid.transform.DeleteAllChildren ();

		var loading = LoadingIcon.InstantiateTo (loadingIconRoot.gameObject, false, LoadingIcon.Type.Default);
		// When the fetch succeeds the rows are built in the first handler, and the loading icon is
		// removed in the second.
		AvatarModelPool.FetchAll (result.AvatarIds)
			.Done (list => {
				CreateAvatarListItem (list);
			})
			.Done (_ => {
				loading.Destroy ();
			})
			.AddTo (this);
	}

	private void CreateAvatarListItem (List<AvatarModel> avatars)
	{
		var allAvatars = ListToAvatarCollection (avatars);

		// Rows follow the order of result.AvatarIds, not of the fetched list: each index looks up
		// its ID in the collection built from the fetch, and the D4 name prefix keeps that order.
		for (var i = 0; i < allAvatars.Count; i++) {
			var item = avatarGrid.gameObject.InstantiateTo<ParadeFriendResultListItem> (avatarListItemPrefab);
			item.gameObject.name = i.ToString ("D4") + "_" + item.gameObject.name;
			item.Initialize (allAvatars.FindByID(result.AvatarIds[i]));
		}

		avatarGrid.Reposition ();
	}

	private AvatarCollection ListToAvatarCollection (List<AvatarModel> avatars)
	{
		// Copies the fetched list into an AvatarCollection so that rows can find avatars by ID.
		var collection = new AvatarCollection ();
		foreach (var avatar in avatars) {
			collection.Add (avatar);
		}
		return collection;
	}

	protected override void OnDisappear ()
	{
		// Rewards are granted before the base disappear logic runs, each time this window
		// disappears.
		GainReward ();
		base.OnDisappear ();
	}

	private void GainReward ()
	{
		// 経験値・ランクポイント・お金を還元する
		if (result.RankPoint > 0) {
			IngameController.Instance.AddRankPoint (result.RankPoint, Vector3.zero, IconLauncher.Type.Homing);
		}
		if (result.ExpPoint > 0) {
			IngameController.Instance.AddExp (result.ExpPoint, Vector3.zero, IconLauncher.Type.Homing);
		}
		if (result.Money > 0) {
			Game.User.Money += result.Money;
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon (Vector3.zero, result.Money);
		}

		// パレード応援ポイントを加算する
		if (paradePoint > 0) {
			var homingTransform = IngameController.Instance.IngameUIRoot.paradeSummaryTransform;
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingParadeCheerPointIcon (Vector3.zero, homingTransform, paradePoint);
			var summary = Game.User.ParadeBundle.Summary;
			summary.AddTotalPoint (paradePoint);
		}
	}
}
