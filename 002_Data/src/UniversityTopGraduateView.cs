/*
 * Builds one grid tile for each master university once the user's top-graduate summary arrives,
 * and opens a graduate list when an unlocked university is tapped. AddTo binds the Done callback
 * to this view.
 */
using UnityEngine;
using UniRx;

public class UniversityTopGraduateView : BaseUI
{
	[SerializeField]
	Prefab topGraduateItemPrefab;

	[SerializeField]
	UIGrid grid;

	TopGraduateAvatarListView listView;

	public void Initialize ()
	{
	}

	public override void Open (bool animation)
	{
		base.Open (animation);
		GenerateTopGraduateItems ();
	}

	void GenerateTopGraduateItems ()
	{
		UniversityModel.TopSummary(IngameController.Instance.User)
			.Done(uus => {
				foreach (var mst in Game.Mst.Universities) {
					var item = Util.InstantiateTo<UniversityTopGraduateItem>(grid.gameObject, topGraduateItemPrefab);
					item.Initialize(mst, OnUniversitySelected);
					// A summary entry matches when its last avatar holds a degree from this
					// university; tiles with no match keep their default blank state.
					var userUniversityIndex = uus.FindIndex(uu => { 
						return uu.lastAvatar.HasUniversityDegree && uu.lastAvatar.universityDegree.mstUniversityId == mst.Id; 
					});
					if(userUniversityIndex >= 0){
						// 卒業生がいる場合
						item.SetUserUniversity(uus[userUniversityIndex]);
					}
				}
				grid.repositionNow = true;
				grid.Reposition ();
		}).AddTo (this);
	}

	void OnUniversitySelected (Model.MstUniversity mst)
	{
		// Taps on locked universities do nothing.
		if (mst.IsLocked ()) {
			return;
		}

		listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TopGraduateAvatarListView> ("TopGraduateAvatarListView");
		listView.Initialize (mst);
		navigation.BaseUI.AddChild (listView);
		navigation.PushUI (listView);
	}
}
