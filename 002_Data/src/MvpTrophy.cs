/*
 * Places a trophy icon on a facility and collects it when tapped. Collection calls Receive under a
 * transparent lock, then chooses a cutin window or a butler popup by trophy type, grants rank and
 * friend points and refreshes business. The icon is destroyed and onCollect is called as soon as
 * the UI is opened.
 */
using UnityEngine;
using UniPromise;

public class MvpTrophy
{
	private BusinessRequestHelperModel model;
	private BusinessRequestModel request;
	private FacilityProduct facilityProduct;
	private System.Action<MvpTrophy> onCollect;
	private MvpCutinAvatarWindow window;
	private ButlerMessagePopup butlerPopup;
	private BusinessRequestHelperModel.Point trophyPoint;

	public BusinessRequestHelperModel Model
	{
		get{ return model; }
	}

	public FacilityProduct Product
	{
		get{ return facilityProduct; }
	}

	public void Initialize(BusinessRequestHelperModel model, GameObject pos, FieldObject parent, System.Action<MvpTrophy> onCollect)
	{
		this.model = model;
		this.onCollect = onCollect;

		facilityProduct = FacilityProduct.InstantiateTo(pos.transform, parent);
		facilityProduct.InitializeMvpTrophy(model.trophy, OnCollect);
	}

	public void CollectTrophy()
	{
		// Blocks a second collection while the window or popup from the first is still referenced.
		if(window != null || butlerPopup != null)
		{
			return;
		}
		
		// The Done handlers run in order: the trophy UI first, then the business refresh.
		model.Receive().WithLock(UIManager.LockType.Transparent)
		.Done(point => CheckCollectTrophyType(point))
		.Done(_ =>
		{
			BusinessManager.Instance.RefreshBusiness();
		});
	}

	private void CheckCollectTrophyType(BusinessRequestHelperModel.Point point)
	{
		trophyPoint = point;
		switch(model.trophy)
		{
		case BusinessRequestHelperModel.Trophy.Gold:
			// Gold shows the cutin only when the avatar is still found by AvatarManager or obFlg
			// is set; otherwise a butler popup grants the points.
			AvatarModel avatar = model.avatar==null ? null : SingletonBehaviour<AvatarManager>.Instance.FindModelByID(model.avatar.id.Value);
			if(avatar != null || model.obFlg)
			{
				window = SingletonBehaviour<UIManager>.Instance.PresentUI<MvpCutinAvatarWindow>("CutinMvp", null);
				window.InitializeMvp(CutinType.GetMvp, model.avatar, point.gainedFriendSupportPoint);
				window.OnDisappeared = delegate
				{
					// With friend points the rewards follow the cutin directly; with none, an
					// explanatory popup comes first.
					if(point.gainedFriendSupportPoint > 0)
					{
						GetRewardPoint(point);
					}
					else
					{
						string message = Localization.Get("MvpTrophy.ButlerMessageDialog.UnacquiredBestFriendPoint.Message");
						butlerPopup = ButlerMessagePopup.Generate(message, () =>
						{
							GetRewardPoint(point);
						});
					}
				};
			}
			else
			{
				string message = Localization.Get("MvpTrophy.ButlerMessageDialog.Message");
				butlerPopup = ButlerMessagePopup.Generate(message, () => 
				{
					GetRewardPoint(point);
				});
			}
			break;
		// Silver grants the points at once, without any window.
		case BusinessRequestHelperModel.Trophy.Silver:
			GetRewardPoint(point);
			break;
        }

        // Runs for every trophy type, before any delayed reward from a window or popup.
        Object.Destroy(facilityProduct.gameObject);
        onCollect(this);
    }

    public void OnCollect(FacilityProduct product)
	{
		CollectTrophy();
	}

	/// <summary>
	/// ポイントを獲得する（ホーミングアイコン作成）
	/// </summary>
	private void GetRewardPoint(BusinessRequestHelperModel.Point point)
	{
		// The rank point comes from the trophyPoint field stored in CheckCollectTrophyType, and
		// the friend points come from the argument.
		IngameController.Instance.AddRankPoint(trophyPoint.rankPoint, Vector3.zero, IconLauncher.Type.Homing);
		if(point.gainedFriendSupportPoint > 0)
		{
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingBestFriendPointIcon(Vector3.zero, point.gainedFriendSupportPoint);
		}
	}
}
