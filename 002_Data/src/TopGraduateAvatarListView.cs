/*
 * Lists the top graduates of one university together with the top male and female costume icons.
 * Initialize must store the university before Open, because Open reads it for the title, the
 * costume icons and the graduates request. Tapping a listed avatar pushes an avatar widget onto
 * the navigation stack, and the back button pops it.
 */
using UnityEngine;
using UniRx;

public class TopGraduateAvatarListView : BaseUI
{
	[SerializeField]
	Prefab costumeItemIconPrefab;

	[SerializeField]
	GameObject maleCostumeIconPos;

	[SerializeField]
	GameObject femaleCostumeIconPos;

	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	Prefab avatarListItemPrefab;

	[SerializeField]
	UIGrid grid;

	[SerializeField]
	GameObject loading;

	[SerializeField]
	GameObject message;

	Model.MstUniversity mstUniversity;
	AvatarCollection avatars;

	public void Initialize (Model.MstUniversity mst)
	{
		mstUniversity = mst;
	}

	public override void Open (bool animation)
	{
		base.Open (animation);
		// Prefixes whatever text the label already holds with the full name and a space.
		titleLabel.text = mstUniversity.FullName+" "+titleLabel.text;

		ShowTopGraduateCostumeIcon ();
		ShowTops ();
	}

	public void OnSelect (AvatarModel avatar)
	{
		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView> ().Initialize (avatar);
		navigation.BaseUI.AddChild (view);
		navigation.PushUI (view);
	}

	public void OnBackButton ()
	{
		if (navigation != null) {
			navigation.Back ();
		}
	}

	void ShowTops ()
	{
		// A locked university shows a message and never sends the graduates request.
		if (mstUniversity.IsLocked ()) {
			message.SetActive (true);
			message.GetComponent<UILabel> ().text = Localization.Get("TopGraduateAvatarListView.LockedUniversity");
			return;
		}

		LoadingIcon.InstantiateTo (loading);

		// AddTo ties the Done callback to this view's lifetime. The loading icon's children are
		// removed in both the empty branch and the filled branch.
		UniversityModel.Tops (IngameController.Instance.User, mstUniversity)
			.Done(ac => {
				if (ac.Count == 0) {
					message.SetActive (true);
					message.GetComponent<UILabel> ().text = Localization.Get("TopGraduateAvatarListView.TopGraduate.NotExists");
				} else {
					avatars = ac;

					foreach (var avatar in avatars) {
						var item = Util.InstantiateTo<AvatarListItem>(grid.gameObject, avatarListItemPrefab);
						item.Initialize (avatar, new System.Collections.Generic.List<ProposalModel> (), false);
						item.OnSelect = OnSelect;
					}
					grid.repositionNow = true;
					grid.Reposition ();
				}
				Util.DeleteAllChildren (loading.transform);
			})
			.AddTo (this)
			;
	}

	void ShowTopGraduateCostumeIcon ()
	{
		var costumes = Game.User.Costumes;

		// Each slot looks up the master costume by the university's pattern id, then the user's
		// owned item for that costume; the amount and colour pattern labels are hidden.
		InitializeCostumeIcon (
			Util.InstantiateTo (maleCostumeIconPos, costumeItemIconPrefab),
			costumes.FindByMstCostume (Model.MstCostume.FindByPatternID (mstUniversity.TopMaleCostumePatternId))
		);

		InitializeCostumeIcon (
			Util.InstantiateTo (femaleCostumeIconPos, costumeItemIconPrefab),
			costumes.FindByMstCostume (Model.MstCostume.FindByPatternID(mstUniversity.TopFemaleCostumePatternId))
		);
	}

	void InitializeCostumeIcon (GameObject obj, CostumeItemModel model)
	{
		var icon = obj.GetComponent<InventoryCostumeItem> ();
		icon.Initialize (model);
		icon.EnabledAmountLabel = false;
		icon.EnabledColorPattern = false;
	}
}
