/*
 * Lists every member the user has placed across all parade participations, one row per member, and
 * shows the grid only after every row's avatar promise is done.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPromise;

public class ParadeParticipatingAvatarListView : NavigationUI
{
	[SerializeField]
	private Prefab avatarListItemPrefab;
	[SerializeField]
	private UIGrid avatarGrid;
	[SerializeField]
	private UILabel nothingLabel;
	[SerializeField]
	private Transform loadingIconRoot;

	public void Initialize ()
	{
		// 参加中のパレードのアバター一覧
		var promises = new List<Promise<AvatarModel>> ();

		var index = 0;
		foreach (var participation in Game.User.ParadeBundle.Participations) {
			foreach (var member in participation.Members) {
				var item = avatarListItemPrefab.InstantiateTo<ParadeParticipatingAvatarListItem> (avatarGrid.transform);
				// A zero-padded running index prefix such as 0007_ keeps the row names in creation
				// order across all participations.
				item.gameObject.name = index.ToString ("D4") + "_" + item.gameObject.name;
				var p = item.Initialize (member, participation.ParadeOwnerName);
				promises.Add (p);
				++index;
			}
		}

		// ひとりもいなかったら表示しない
		if (promises.Count <= 0) {
			nothingLabel.gameObject.SetActive (true);
			return;
		}

		// アバター準備が出来たら表示する
		nothingLabel.gameObject.SetActive (false);
		// The grid stays hidden and a loading icon shows until all avatars resolve; after that
		// Reposition lays out the filled rows.
		avatarGrid.gameObject.SetActive (false);
		var loading = LoadingIcon.InstantiateTo (loadingIconRoot, false, LoadingIcon.Type.Default);
		Promises.AllDone (promises)
			.Done (_ => {
				loading.Destroy ();
				avatarGrid.gameObject.SetActive (true);
				avatarGrid.Reposition ();
			})
			.AddTo (this);
	}
}
