/*
 * Shows a visiting user's head avatar, family name, generation and rank icons, and lets the player
 * pick one of their own avatars to visit that user. Initialize stores the visitor and places a
 * loading icon. Initialize has to run before Unity calls Start, because Start reads the visitor
 * and removes that icon once the avatar control is built.
 */
using UnityEngine;
using Model;

/// <summary>
/// ご近所さん訪問後に表示するクエリやナビゲーションバーのないWindow
/// </summary>
public class NeighborHeadAvatarWindow : global::WindowUI
{

	[SerializeField] UILabel playerName;
	[SerializeField] UILabel generation;
	[SerializeField] UISprite rankIcon;
	[SerializeField] UISprite rankStarIcon;
	[SerializeField] UISprite rankBgIcon;
	[SerializeField] GameObject nguiAvatarPos;
	[SerializeField] GameObject ballon;

	private GameObject loadingIcon;

	private VisitingUserModel visitor;

	public void Initialize(VisitingUserModel hisotry)
	{
		visitor = hisotry;

		loadingIcon = Util.InstantiateTo(gameObject, SharedPrefab.Find("LoadingIcon"));
	}

	/// <summary>
	/// ご近所訪問処理
	/// </summary>
	public void OnNeighborVisit()
	{
		// The window closes first, so the popup or avatar menu opens without it behind.
		OnCloseButtonClicked();

		// The butler popup appears only when both checks hold. The avatar menu then opens from the
		// popup's first callback. In every other case the menu opens at once.
		if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver && SingletonBehaviour<AvatarManager>.Instance.IsPossibleMarriage)
		{
			ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"),
										delegate { OpenAvatarMenu(); },
										null);
		}
		else
		{
			OpenAvatarMenu();
		}
	}

	/// <summary>
	/// アバターメニューを開く
	/// </summary>
	private void OpenAvatarMenu()
	{
		SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory(avatar => {
																				// The avatar picked in the menu is sent together
																				// with the visitor's Id to start the visit.
																				IngameController.Instance.VisitFriend(avatar, visitor.Id);
																				});
	}

	private void Start()
	{
		AvatarManager.Avatars.GenerateNGUIControl(visitor.Avatar, nguiAvatarPos);

		// The icon placed in Initialize is removed only after the NGUI avatar control has been
		// generated.
		Destroy(loadingIcon);

		ballon.SetActive(true);

		playerName.text = UserDecorator.FamilyName(visitor);
		generation.text = Localization.Format("NeighborHeadAvatarWindow.Generation", visitor.generationNumber);
		var mstRank = visitor.Rank;
		// All three sprites come from the same rank level, so the icon, star and background always
		// match.
		rankIcon.spriteName = MstRank.GetRankIconPath(mstRank.Level);
		rankStarIcon.spriteName = MstRank.GetRankStarIconPath(mstRank.Level);
		rankBgIcon.spriteName = MstRank.GetRankBgIconPath(mstRank.Level);
	}
}
