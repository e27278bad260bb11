/*
 * Shows one requested balloon cargo in the help list: the requester's avatar, family name and
 * level, the cargo amount and icon, whether it is packed, and whether the local user holds enough
 * of the item to help. Initialize must run first, because UpdateView reads the model it stores.
 * Tapping the row opens one BalloonWindow, and that window's success callback removes the cargo
 * from the owning BalloonHelpView and redraws it. Once the event has ended, a tap shows a notice
 * instead and closes the surrounding screen when the notice disappears.
 */
using UnityEngine;

public class BalloonHelpListItem : MonoBehaviour
{
	#region SerializeField

	[SerializeField] AvatarIconView iconView;

	[SerializeField] UILabel userNameLabel;

	[SerializeField] UILabel levelLabel;

	[SerializeField] UILabel itemAmountLabel;

	[SerializeField] UI2DSprite itemIcon;

	[SerializeField] GameObject openBox;

	[SerializeField] UISprite possibleIcon;		// 助けられる/助けられないの判定

	[SerializeField] GameObject sellingUserName;	// 仕分け済みで、かつ仕分けたのが自分じゃない時に有効になる

	[SerializeField] UILabel sellingUserNameLabel;

	[SerializeField] GameObject itemBox;

	#endregion

	BalloonHelpView rootView;
	BalloonHelpModel model;
	/// <summary>
	/// Stored on the first tap; while it is not null, later taps open no new window.
	/// </summary>
	BalloonWindow window;


	public void Initialize (BalloonHelpModel model, BalloonHelpView view)
	{
		rootView = view;
		this.model = model;

		// アイテムの情報を表示
		UpdateView ();
	}

	void UpdateView ()
	{
		// プレイヤーアイコンの表示 #iconView
		iconView.Model = model.player.headAvatar;
		// プレイヤーの名前の表示 #userNameLabel
		userNameLabel.text = UserDecorator.FamilyName (model.UserProfile);
		// プレイヤーのレベル #levelLabel
		levelLabel.text = model.player.level.ToString ();

		// アイテムのモデル。
		var cargo = model.cargo;
		// アイテムの数 #cargoItemAmount
		itemAmountLabel.text = cargo.amount.ToString ();
		// アイテムの画像をロードする #itemIcon
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(cargo.MstItem.ImagePath, s => {
			itemIcon.sprite2D = s;
		});
		// ボックスが封をされているか #openBox
		openBox.SetActive (!cargo.IsPacked);
		itemBox.SetActive (!cargo.IsPacked);

		// 自分が支援できるかどうかのアイコンをセットする。
		SetPossibleIcon (cargo);

		// The packer's name is shown only for packed cargo that someone other than the local user
		// packed. For unpacked cargo, or cargo the local user packed, the name object is hidden.
		if (cargo.IsPacked && cargo.packedUserId != Game.User.Id) {
			// 仕分けられていて、かつ自分が仕分けた物ではない。
			sellingUserName.SetActive (true);
			// ６文字以上なら、6文字以下に省略処理する。
			sellingUserNameLabel.text = EvtDecorator.FamilyName (cargo);
		} else {
			sellingUserName.SetActive (false);
		}
	}

	/// <summary>
	/// Raises the show neighbor cargo list button event.
	/// </summary>
	public void OnShowNeighborCargoListButton ()
	{
		if (!EvtBalloon.Current.IsActive) {
			// 終了してる場合。
			string context = Localization.Get ("Balloon.EventEnd");
			// The OK window is given no callback here; closing the screen is tied to OnDisappeared
			// instead.
			ConfirmWindow window = ConfirmWindow.GenerateOK (context, null);
			window.OnDisappeared = () => {
				// もちもの開く画面を閉じる。
				rootView.navigation.BaseUI.Close ();
			};
			return;
		}
		if (window == null) {
			// 荷物の支援ボタンをクリックしたら
			window = SingletonBehaviour<UIManager>.Instance.PresentUI<BalloonWindow> ("BalloonWindow");
			// The callback receives the cargo that was helped. The owner prunes it from every
			// cached tab list and then rebuilds its rows from the updated list.
			window.Initialize (model.UserProfile, cargoModel => {
				// 支援できたら、リストから消す。
				rootView.RemoveHelpCargo (cargoModel);
				rootView.UpdateView ();
			});
			window.OnDisappeared = () => {
				if (!EvtBalloon.Current.IsActive) {
					// もちものを閉じる。
					rootView.navigation.BaseUI.Close ();
				}
			};
		}
	}

	/// <summary>
	/// 自分がその荷物を支援できるかどうか
	/// </summary>
	/// <param name="cargo"></param>
	void SetPossibleIcon (BalloonCargoModel cargo)
	{
		if (cargo.IsPacked) {
			// 仕分け済みの時は支援できないことが確定している。
			possibleIcon.enabled = false;
		} else {
			// 自分が対象のアイテムを持ってるか確認する。
			var myItem = Game.User.Items.FindByMstID (cargo.MstItem.Id);
			// The icon shows only when the user's stock of this item meets the requested amount.
			bool isMyItem = myItem.IsEnough (cargo.amount);

			possibleIcon.enabled = isMyItem;
		}
	}
}
