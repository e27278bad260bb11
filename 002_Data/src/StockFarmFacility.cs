/*
 * Drives an animal-stock facility on the field. It buys animals into new slots, and a tap at home
 * either collects a finished slot or starts feeding. To start feeding it opens an avatar picker,
 * or goes straight to the feed dialog when a main avatar is already attached, then passes the
 * chosen avatar to ItemChooseDialog. Tutorial steps tagged "BuyChicken", "CollectEgg",
 * "FeedChicken" and "ShorteningOfTime" block or advance this flow. SetNotification and
 * CancelNotification share endAtList to keep one local notification per facility for the latest
 * end time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using Tutorial;

public class StockFarmFacility : UtilityFacilityBase
{
	[SerializeField] string otherTerritoryNothingSE = "se_common_open";

	ItemChooseDialog itemChooseDialog = null;
	AvatarSelectWindow avatarSelectWindow = null;

	/// <summary>
	/// Pending end times, sorted latest first so that index 0 is the one the notification is
	/// scheduled for.
	/// </summary>
	List<GameTime> endAtList = new List<GameTime>();

    /// <summary>
    /// Returns null without buying when capacity already reaches the configured slot max. The slot
    /// is created and placed at once, before the purchase request completes; onSuccess runs only
    /// when the model's deferred result is done.
    /// </summary>
    public StockSlot PurchaseAnimal(Vector3 createPosition, bool isUsedCrystal, Action onSuccess)
    {
		if ( IsAnimalSlotMax == true )
		{
			return null;
		}

        this.Model.PurchaseAnimal(isUsedCrystal).Done(_ => {
			onSuccess();
		}).AddTo(this);

		StockSlot stockSlot = (StockSlot)this.InstantiateSlot(null);
		stockSlot.transform.position = createPosition;
		stockSlot.AdjustDropPosition();

        return stockSlot;
    }

	protected override void RestoreSlots ()
	{
		base.RestoreSlots ();

		// Creates empty slots up to the model's capacity; each slot is then cast to StockSlot, so
		// a slot of any other type throws here.
		this.PrepareEmptySlots(this.Model.Capacity);

		foreach ( FacilitySlot slot in this.facilitySlots )
		{
			StockSlot stockSlot = (StockSlot)slot;
			stockSlot.RestorePosition();
		}
	}
    protected override string OverrideAnimeName { get { return "Feed"; } }

	public override void OnCollected ()
	{
		base.OnCollected ();

		if ( SingletonBehaviour<TutorialManager>.Instance.InTutorial == true
		  && SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag == "CollectEgg" )
		{
			SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();
		}
	}


	public override void OnTap (bool isHome)
	{
		if ( SingletonBehaviour<TutorialManager>.Instance.InTutorial == true
		  && SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag == "BuyChicken" )
		{
			//購入ボタン以外クリック反応させない
			return;
		}

		if ( this.CheckOnTapTutorialTarget == true )
		{
			return;
		}

		// The tap sound is emptied for the base call and restored afterwards, so the code below
		// decides whether and which sound plays.
		string soundBackup = facilityTapSE;
		facilityTapSE = string.Empty;

		base.OnTap (isHome);
		facilityTapSE = soundBackup;

		// At home with no animals only a message is shown: no sound and no collection.
		if ( isHome == true && this.SlotCount <= 0 )
		{
			this.NoticeFieldMessage (Localization.Format("DoesNotHaveAnyAnimal", MstData.Name, MstData.SlotConfig.name));
			return;
		}

		//ひなが存在する場合は普通に音を鳴らす
		//別の領地かつ、ひなが存在しない場合
		if ( this.SlotCount > 0 )
		{
			PlayTapSE ();
		}
		else if ( isHome == false && this.SlotCount <= 0 )
		{
			// In another territory with no animals a different sound replaces the tap sound; the
			// field keeps this value after the call.
			this.facilityTapSE = otherTerritoryNothingSE;
			PlayTapSE ();
		}

		if ( isHome == false )
		{
			return;
		}

		// Collects only the first completed slot and ends the tap, so feeding is not offered in
		// the same tap.
		foreach ( FacilitySlot slot in facilitySlots )
		{
			if ( slot.IsCompleted == true )
			{
				slot.Collect ();
				return;
			}
		}

		if ( this.IsExistWaitingSlot() == true )
		{
			if (BelongMainAvatar == null)
			{
				this.OpenAvatarMenu();
			}
			else
			{
				this.OpenFeedDialog(this.BelongMainAvatar.ModelData);
			}
		}
		else
		{
			this.NoticeFieldMessage( Localization.Format("DoesNotHaveHungryAnimal", MstData.SlotConfig.name) );
		}
	}

	public override void OnAvatarTap (bool isHome)
	{
		OnTap (isHome);
	}


#region Public
	public void OpenAvatarMenu ()
	{
		// A facility attached to a butler shows a handoff message instead; OpenFeedDialog repeats
		// this check.
		if ( BelongMainAvatar != null && BelongMainAvatar.ModelData.IsButler )
		{
			this.ShowButlerHandoffMessage();
			return;
		}

		// Candidates are workers that are workable, available and not already working; an empty
		// result ends here with a message.
		AvatarCollection avatarCollection = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(a => a.Workable && a.IsAvailable && !a.IsWorking());
		if ( avatarCollection.Count == 0 )
		{
			this.NoticeFieldMessage( Localization.Get("DoesNotHaveAnyWorkableAvatar") );
			return;
		}

		// A window is presented only while avatarSelectWindow is still null; candidates are sorted
		// for this facility's master data first.
		if ( avatarSelectWindow == null )
		{
			avatarCollection.SortForWork(this.Model.MstFacility);
			AvatarSelectWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>("AvatarSelectWindow");
			window.openSe = string.Empty;
			window.ReceiveSettings(
				MstData.Name,
				DisplayNumType.Vitality,
				avatarCollection,
				MstData,
				1 );
			window.onDecide = OnAvatarSelectDialogDecide;

			this.avatarSelectWindow = window;

		}
	}

	void OnAvatarSelectDialogDecide ( List<AvatarModel> list )
	{
		// Uses only the first selected avatar; an empty list would throw.
		AvatarModel model = list[0];
		this.OpenFeedDialog(model);
	}

	public void OpenFeedDialog ( AvatarModel avatarModel )
	{
		if ( BelongMainAvatar != null && BelongMainAvatar.ModelData.IsButler )
		{
			this.ShowButlerHandoffMessage();
			return;
		}

		itemChooseDialog = SingletonBehaviour<UIManager>.Instance.PresentUI<ItemChooseDialog>("FeedDialog");
		// Offers every recipe registered for this facility's master ID; the dialog is also kept as
		// toolTipUI.
		List<MstItemRecipe> list = MstItemRecipe.FindAllRecipeByFacilityID(this.Model.mstFacilityId);
		itemChooseDialog.Initialize(this, list, avatarModel, this.transform, this.ToolTipPosition());
		toolTipUI = itemChooseDialog;
	}

	public override void CloseAllRetainUI ()
	{
		foreach ( FacilitySlot slot in this.facilitySlots )
		{
			slot.HideToolTip();
		}

		if ( itemChooseDialog != null )
		{
			itemChooseDialog.Close(false);
		}
	}

	public void OnEnterTutorial(Tutorial.Event e)
	{
		string tag = e.stepGroup.EventTag;

		switch (tag)
		{
			// Locks every field object except the first slot and this facility, and points a
			// downward indicator at that slot.
			case "FeedChicken":
				{
					(SingletonBehaviour<TutorialManager>.Instance).LockAllFieldObject(this.facilitySlots[0].gameObject,
																					  this.gameObject);
					Tutorial.IndicatorFactory.GenerateForField(this.facilitySlots[0].gameObject,
															   direction: Indicator.Direction.Down);
				}
				break;
			case "ShorteningOfTime":
				{ //鶏をクリック済みかどうかで次のチュートリアルの表示が分かれる
					// If the first slot is already complete the step is skipped; otherwise the
					// player is pointed at that slot.
					if (this.facilitySlots[0].IsCompleted)
					{
						(SingletonBehaviour<TutorialManager>.Instance).CompleteOneStep();
					}
					else
					{
						(SingletonBehaviour<TutorialManager>.Instance).LockAllFieldObject(this.facilitySlots[0].gameObject);
						Tutorial.IndicatorFactory.GenerateForField(this.facilitySlots[0].gameObject,
																   direction: Indicator.Direction.Down);
					}
				}
				break;
		}
	}
	public int GetVertexPropertyCount()
	{
		PathWithDirection movePath = this.GetComponent<PathWithDirection>();
		if ( movePath == null )
		{
			return 0;
		}

		return movePath.Count;
	}

	public VertexProperty GetVertexProperty(int index)
	{
		PathWithDirection movePath = this.GetComponent<PathWithDirection>();
		VertexProperty property = movePath.GetProperty( index );

		// 前後反転時は、左右の場所が逆になる
		if ( this.Direction == FacilityModel.Direction.Back )
		{
			if ( property.horizon == VertexProperty.Horizon.Left )
			{
				property.horizon = VertexProperty.Horizon.Right;
			}
			else if ( property.horizon == VertexProperty.Horizon.Right )
			{
				property.horizon = VertexProperty.Horizon.Left;
			}
		}

		return property;
	}

	public bool IsAnimalSlotMax
	{
		get
		{
			return this.Model.Capacity >= this.Model.MstFacility.SlotConfig.max;
		}
	}

	/// <summary>
	/// Both the master slot max and the given workload cap the count. Example: max 10, capacity 6
	/// and maxFamilyWorkload 6 give false; with a workload of 8 the result is true.
	/// </summary>
	public bool CanAddAnimalSlot (int maxFamilyWorkload)
	{
		if ( this.IsAnimalSlotMax == true )
		{
			return false;
		}

		if ( this.Model.Capacity >= maxFamilyWorkload )
		{
			return false;
		}

		return true;
	}


	public void SetNotification( GameTime endAt )
	{
		if ( this.Model.IsNew == true )
		{
			return;
		}

		if ( SceneContext.IsHome == false )
		{
			return;
		}

		//終了時間が過ぎている物を削除
		endAtList.RemoveAll(e => e < GameTime.Now );

		//終了時間がリストにないものを追加
		if( endAtList.Contains(endAt) == false )
		{
			endAtList.Add(endAt);

			endAtList.Sort( (l,r) => r.CompareTo(l) );
		}

		//リストの一番最初と中身がおなじなら通知を作る
		if ( endAtList[0] == endAt )
		{
			//出荷場の種類に応じて通知のオンオフ
			NotificationModel.Type type = NotificationDecorator.StockFarmType(this.Category);
			//施設に対応した通知IDを作成し、
			int notificationTime = (int)( endAtList[0] - GameTime.Now ).TotalSeconds;

			if( Game.User.notification.Check( type ) == true
			&&	NotificationModel.CheckSilentTime( notificationTime ) == false )
			{
				string message = NotificationDecorator.StockFarmMessage(this.Category);
				// The category's base ID plus the facility ID gives each facility its own
				// notification ID.
				int notificationId = NotificationDecorator.StockFarmId(this.Category) + Model.Id;
				//通知メッセージと時間の作成
				LocalNotificationManager.SetNotification(message, notificationTime, notificationId);
			}
		}
	}

	public void CancelNotification( GameTime endAt )
	{
		if ( this.Model.IsNew == true )
		{
			return;
		}

		if ( endAtList.Count <= 0 )
		{
			return;
		}

		// Only the latest entry can be cancelled; any other time leaves the list as it is.
		if ( endAtList[0] != endAt )
		{
			return;
		}

		endAtList.RemoveAt(0);

		//中身がなくなったら通知を削除
		if ( endAtList.Count <= 0 )
		{
			int notificationId = NotificationDecorator.StockFarmId(this.Category) + Model.Id;
			LocalNotificationManager.CancelNotification(notificationId);
		}
		else
		{
			// With entries left, the next latest time is scheduled again through SetNotification.
			SetNotification(endAtList[0]);
		}
	}
#endregion
}
