/*
 * Runs a tree facility whose slots keep producing the facility's first recipe. Once withered, the
 * tree can be chopped down at home or on a friend's field. Chopping goes from a DestructionDialog
 * through ChopDown to an item-based or crystal-based model request. On success it grants rewards
 * and plays the chop animation; when the animation ends, the tree is removed at home or left with
 * a plate naming the feller elsewhere, and a conflict shows a dialog and then that plate. Each
 * tree keeps one notification, ID 8000 plus the model ID, for its latest slot end time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Tutorial;
using Model;
using Data;

public class TreeFacility : UtilityFacilityBase
{
	const int TREE_NOTIFICATION_ID = 8000;

	[SerializeField] Transform slotOriginPoint;
	[SerializeField] Transform[] slotPoints;
	[SerializeField] Prefab deadWoodPrefab;
	public string treeCutSe = string.Empty;

	GameObject harvestEffect;
	GameObject cuttingEffect;

	DestructionDialog dialog = null;

	FellerNamePlate plate;

	/// <summary>
	/// True only for a felled tree whose name plate exists; CreatePlate is what sets that plate.
	/// </summary>
	private bool IsFelledView{ get { return this.Model.IsFelled && plate != null; } }

	public override void OnTap( bool isHome )
	{
		//伐採後のメッセージボードだった場合は演出を飛ばす
		if( this.IsFelledView == false )
		{
			base.OnTap(isHome);
		}

		if ( isHome == false )
		{
			// Another player's field can only be acted on when it belongs to a friend and the
			// scene is not in watcher mode.
			if( SceneContext.IsWatcher || ( IngameController.Instance.User as NeighborUserModel ).IsFriend == false )
			{
				return;
			}
		}

		if ( this.IsFelledView )
		{
			if (isHome == false)
			{
				return;
			}

			CollectTree();
		}
		else
		{
			if( this.Model.IsWithered == true )
			{
				// The chop dialog is opened from the callback of the tutorial manager's
				// supplemental TreeWithered entry; the tool item is looked up from the drop's
				// required item ID.
				SingletonBehaviour<TutorialManager>.Instance.Insert(
					SupplementalTutorialModel.Categories.TreeWithered,
					() =>
					{
						ItemModel item = Game.User.Items.FindByMstID(this.Model.Drop.RequiredMstItemId);

						dialog = DestructionDialog.Generate(this.gameObject,this.ToolTipPosition());
						dialog.SetToolItem(item);
						dialog.SetOnSelectListener((gameObject) =>
						{
							if (dialog != null)
							{
								dialog.Close();
							}

							ChopDown( isHome, item );

							return false;
						});
					},
					extraTerm: true );
			}
			else
			{
				if (isHome == false)
				{
					return;
				}

				// At home, completed slots open the basket menu; otherwise a slot still in use
				// shows its tooltip.
				if( this.IsExistCompletedSlot() )
				{
					OpenBasketMenu();
				}
				else if ( this.IsExistUtilizingSlot() )
				{
					OpenUtilizingView();
				}
			}
		}
	}

	protected override void RestoreSlots ()
	{
		// Returns early for a missing or new model; base.RestoreSlots is never called from this
		// override.
		if( this.Model == null )
		{
			return;
		}

		if ( this.Model.IsNew == true )
		{
			return;
		}

		if ( this.Model.IsWithered )
		{
			ChangeDeadTree();

			// A chopper record means the tree has already been felled: it is deactivated and shows
			// a plate with the chopper's nickname.
			Model.ChopperModel chopperModel = SingletonBehaviour<FacilityManager>.Instance.FindChopper(this.Model.Id);

			if ( chopperModel != null )
			{
				this.Model.activated = false;
				ChangeFelledTree(chopperModel.ChopperNickname);
			}
		}
		else if ( slotOriginPoint != null )
		{
			SetupSlot();
			SetSlotsPosition();

			if ( harvestEffect == null )
			{
				// The harvest effect is created only once, under the slot origin point.
				harvestEffect = Util.InstantiateTo(slotOriginPoint.gameObject, SharedPrefab.Find("EffectHarvest"));
			}
		}

		UpdateHarvestEffect();
	}

	protected override void RestoreWorking () {}

	void SetupSlot ()
	{
		//最も終了が遅いスロットで、通知を作る
		GameTime endAt = GameTime.Now;

		for( int i = this.SlotCount; i < this.Model.MstFacility.SlotConfig.max; i++ )
		{
			// Slot numbers are 1-based: index i looks up slotNumber i + 1, and a missing record
			// creates a slot with null data. Example: with SlotCount 0 and max 4, slots numbered 1
			// to 4 are created.
			FacilitySlotModel slot = this.Model.slots.Find(s => s.slotNumber == i + 1);
			this.InstantiateSlot(slot);

			if ( slot != null
			&& endAt < slot.endAt )
			{
				endAt = slot.endAt;
			}
		}

		//未来に終了するユトレがいたら通知を作る
		if ( GameTime.Now < endAt )
		{
			this.SetNotification(endAt);
		}
	}

	public override void OnProduceCompleted ()
	{
		base.OnProduceCompleted ();

		UpdateHarvestEffect();
	}

	public void SetNotification( GameTime endAt )
	{
		if ( this.Model == null )
		{
			return;
		}

		if ( this.Model.IsNew == true )
		{
			return;
		}

		if ( SceneContext.IsHome == false )
		{
			return;
		}

		// Whole seconds from now until endAt, truncated by the int cast.
		int notificationTime = (int)( endAt - GameTime.Now ).TotalSeconds;

		if( Game.User.notification.Check( NotificationModel.Type.TreeFacility ) == true
		&&	NotificationModel.CheckSilentTime( notificationTime ) == false )
		{
			string message = Localization.Format("TreeFacility.Notification", MstData.Name);
			int notificationId = TREE_NOTIFICATION_ID + this.Model.Id;

			//通知メッセージと時間の作成
			LocalNotificationManager.SetNotification(message, notificationTime, notificationId);
		}
	}

	public void CancelNotification()
	{
		if ( this.Model == null )
		{
			return;
		}

		if ( this.Model.IsNew == true )
		{
			return;
		}

		int notificationId = TREE_NOTIFICATION_ID + this.Model.Id;

		LocalNotificationManager.CancelNotification(notificationId);
	}

	public override void OnCollected()
	{
		base.OnCollected();

		// While any slot is still completed nothing else runs, so restarting waits until the last
		// slot has been collected.
		if (this.IsExistCompletedSlot() == true)
		{
			return; //完成済みが存在する場合処理を行わない
		}

		UpdateHarvestEffect();

		if ( this.Model.IsWithered == true )
		{
			ChangeDeadTree();
		}
		else
		{
			GameTime endAt = GameTime.Now;

			//ジョブ回収時、ジョブを更新する
			foreach ( FacilitySlot slot in this.Slots )
			{
				// Each slot restarts with the tree recipe, and the latest new end time is kept for
				// the notification.
				slot.Utilize(this.GetTreeItemRecipe(), null, false);

				if ( slot.SlotModel != null
				&& endAt < slot.SlotModel.endAt )
				{
					endAt = slot.SlotModel.endAt;
				}
			}

			//未来に終了するユトレがいたら通知を作る
			if ( GameTime.Now < endAt )
			{
				this.SetNotification(endAt);
			}
		}
	}

	public void OnChopTime(int needCrystal, Action<int, Vector3> applyMethod)
	{
		// Slots get OnChopTimeTree before the request. Only once ForceRipen completes does
		// applyMethod charge needCrystal, the slots get the success call, and the notification is
		// cancelled.
		foreach (FacilitySlot slot in Slots)
		{
			(slot as TreeSlot).OnChopTimeTree();
		}

		this.Model.ForceRipen().Done(_ =>
		{
			applyMethod(needCrystal, Vector3.zero);

			foreach (FacilitySlot slot in Slots)
			{
				(slot as TreeSlot).OnChopTimeTreeSuccess();
			}

			CancelNotification();
		}).AddTo(this);
	}


#region Action
	void OpenBasketMenu()
	{
		BasketDialog.Generate(this.gameObject, ToolTipPosition());
	}

	void OpenUtilizingView()
	{
		// Shows the tooltip of the slot at index 3.
		Slots[3].ShowToolTip();
	}
#endregion

#region SlotAction
	void UpdateHarvestEffect ()
	{
		if ( harvestEffect == null )
		{
			return;
		}

		// The effect is visible while any slot is updating or completed.
		harvestEffect.SetActive( this.IsExistUpdatingSlot() || this.IsExistCompletedSlot() );
	}
#endregion

#region Sprite Model MonoBehaviour
	void ChangeDeadTree ()
	{
		List<GameObject> removeObjectList = new List<GameObject>();
		// Existing children are gathered before the dead wood is created, so the new object is not
		// in the removal list.
		foreach ( Transform child in this.transform )
		{
			removeObjectList.Add(child.gameObject);
		}

		TreeDeadWood deadTree = deadWoodPrefab.InstantiateTo<TreeDeadWood>(this.transform);
		SwitchMainObject(deadTree.gameObject);

		this.bgSprites.AddRange(deadTree.AdditionalBgSprites);

		removeObjectList.ForEach(o => SafetyDestroy(ref o));
		removeObjectList.Clear();

		SwingTree tree = this.gameObject.GetComponent<SwingTree>();

		// Destroys the TreeDeadWood and SwingTree components, not their GameObjects, then
		// re-initialises rendering and sort orders for the new sprites.
		this.SafetyDestroy(ref deadTree);
		this.SafetyDestroy(ref tree);

		InitRender();

		UpdateOrders();
	}
#endregion

	public override void CloseAllRetainUI()
	{
		base.CloseAllRetainUI();

		foreach ( FacilitySlot slot in this.Slots )
		{
			slot.CloseAllRetainUI();
		}
	}

	public MstItemRecipe GetTreeItemRecipe()
	{
		List<MstItemRecipe> mstItemRecipes = MstItemRecipe.FindAllRecipeByFacilityID(this.Model.mstFacilityId);

		// Takes the first recipe; throws when none exists for this facility.
		return mstItemRecipes[0];
	}

#region Member Method
	void SetSlotsPosition ()
	{
		// Needs Slots and slotPoints to hold at least the slot max entries; each slot is
		// reparented to its point and centred on it.
		for ( int i = 0; i < this.Model.MstFacility.SlotConfig.max; ++i )
		{
			FacilitySlot slot = this.Slots[i];
			slot.transform.parent = slotPoints[i];
			slot.transform.localPosition = Vector3.zero;
		}
	}

	public void ChangeFelledTree(string fellerName)
	{
		// CreatePlate returns false when a plate already exists, so repeat calls change nothing.
		bool isSuccess = CreatePlate(fellerName);
		if ( isSuccess == false )
		{
			return;
		}

		this.GetComponent<Collider2D>().SetEnabled(true);

		this.SafetyDestroy(ref cuttingEffect);

		// The Felling flag on the child facility00's animator is set on the next frame.
		Observable.NextFrame().Subscribe( _ =>
		{
			Transform baseObject = this.transform.FindInChildren("facility00");
			Animator animator = baseObject.gameObject.GetComponent<Animator>();
			animator.SetBool("Felling", true);
		} );
	}

	bool CreatePlate(string name)
	{
		if ( this.plate != null )
		{
			return false;
		}

		Collider2D collider = this.GetComponent<Collider2D>();
		// The collider's enabled state is saved, forced on while the plate is generated, then
		// restored.
		bool      backUp   = collider.GetEnabled();

		collider.SetEnabled(true);

		plate = SingletonBehaviour<UIManager>.Instance.GenerateUI<FellerNamePlate>("FellerNamePlate");
		plate.Initialize(this.gameObject, ToolTipPosition(), name);

		collider.SetEnabled(backUp);

		return true;
	}

	void PlayCuttingEffect()
	{
		// The collider is off while cutting; ChangeFelledTree and the neighbor branch of
		// OnPlayedRemoveAnimation switch it back on.
		this.GetComponent<Collider2D>().SetEnabled(false);
		cuttingEffect = Util.InstantiateTo(this.gameObject, SharedPrefab.Find("EffectCuttingTree"));
	}

	void ShowConflictDialog(ChopDownConflict conflict, Action onClose)
	{
		AvatarConfirmWindow window = AvatarConfirmWindow.GenerateOKAsButler(conflict.message);
		window.onOK = (confirmWindow) => {
			onClose();
		};
	}

	void PlayChopDownEffect()
	{
		this.SafetyDestroy(ref cuttingEffect);
		Transform baseObject = this.transform.FindInChildren("facility00");
		Animator animator = baseObject.gameObject.GetComponent<Animator>();
		animator.SetBool("ChopDown", true);

		AnimationControl animationControl = baseObject.GetComponent<AnimationControl>();

		// With an AnimationControl present, removal waits for its onDestroyDeadTree callback;
		// otherwise it runs at once.
		if ( animationControl != null )
		{
			animationControl.onDestroyDeadTree = OnPlayedRemoveAnimation;
		}
		else//アニメーションが想定したものではないので即時削除フローに移る
		{
			OnPlayedRemoveAnimation();
		}

		//CHopDownに移行したら音がなる
		if ( treeCutSe != string.Empty )
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound(treeCutSe, 0);
		}
	}

	void OnPlayedRemoveAnimation()
	{
		//タグがHOMEかどうか
		if( SceneContext.IsHome )
		{
			Debug.LogWarning("Call Animation Event 'DestoryTree'");

			DestroyTree();
		}
		else
		{
			Debug.LogWarning("Call Animation Event 'CreatePlate'");

			this.GetComponent<Collider2D>().SetEnabled(true);
			CreatePlate(Game.User.Nickname);
		}
	}

	void ChopDown( bool isHome, ItemModel item )
	{
		//伐採後のメッセージボードの場合は行わない
		if ( this.IsFelledView == true )
		{
			return;
		}

		//アイテムが残っていたらアイテムを使う
		if( item.amount > 0 )
		{
			ChopDownByItem(isHome, item);
		}
		else//残っていなかったらクリスタルを使う
		{
			ChopDownByCrystal(isHome, item);
		}
	}

	void ChopDownByItem( bool isHome, ItemModel item )
	{
		this.PlayCuttingEffect();

		//アイテムを使い伐採
		if ( isHome )
		{
			// The item count drops by 1 only in the success callback, so a conflict leaves it
			// unchanged.
			this.Model.ChopDown(
				() => {
					item.DecreaseAmount(1);
					OnChopDownSuccess();
				},
				OnChopDownConflict );
		}
		else//アイテムを使い他の領地を伐採
		{
			this.Model.NeighborChopDown(
				SceneContext.userId.Value,
				() =>
				{
					item.DecreaseAmount(1);
					OnNeighborChopDownSuccess();

					// A neighbor chop also records one NeighborTreeChopDown achievement.
					IngameController.Instance.Achieve(
						global::Model.MstAchievement.Categories.NeighborTreeChopDown,
						1 );
				},
				OnNeighborChopDownConflict );
		}
	}

	void ChopDownByCrystal( bool isHome, ItemModel item )
	{
		// The cost comes from the shared obstacle removal price in config.
		int needCrystal = Game.Config.Price.obstacleRemoveCost;

		string message = Localization.Get("Obstacle.UseDiamondWindow.Message");

		UseDiamondWindow window = UseDiamondWindow.Generate(message,
													  needCrystal,
													  Localization.Get("Obstacle.UseDiamondWindow.OK"),
													  Localization.Get("Obstacle.UseDiamondWindow.Cancel"),
													  Localization.Get("Obstacle.UseDiamondWindow.NoticeMessage")
													 );

		// Runs when the player confirms. applyMethod charges only on success, and a conflict
		// closes the window before it is handled.
		window.onUseCrystal = (Action<int, Vector3> applyMethod) =>
		{
			this.PlayCuttingEffect();

			if ( isHome )
			{
				this.Model.ChopDownAlchemize(
					() =>
					{
						applyMethod(needCrystal, Vector3.zero);

						OnChopDownSuccess();
					} ,
					(Data.ChopDownConflict conflict) =>
					{
						window.Close();

						OnChopDownConflict(conflict);
					}
				);
			}
			else
			{
				this.Model.NeighborChopDownWithAlchemize(
					SceneContext.userId.Value,
					() =>
					{
						applyMethod(needCrystal, Vector3.zero);

						OnNeighborChopDownSuccess();
					},
					(ChopDownConflict conflict) =>
					{
						window.Close();

						OnNeighborChopDownConflict(conflict);
					}
				);
			}
		};
	}

	void OnChopDownSuccess()
	{
		// A home chop grants 1 exp; a neighbor chop grants a pooled rank point instead.
		this.RewardExp();
		this.RewardDropItem();
		PlayChopDownEffect();
	}

	void OnChopDownConflict( ChopDownConflict conflict )
	{
		this.ShowConflictDialog( conflict,
			() =>
			{
				this.ChangeFelledTree(conflict.nickname);
			} );
	}

	void OnNeighborChopDownSuccess()
	{
		this.ShowPoolingRankPoint();
		this.RewardDropItem();
		this.PlayChopDownEffect();
	}

	void OnNeighborChopDownConflict( ChopDownConflict conflict )
	{
		this.ShowConflictDialog( conflict,
			() =>
			{
				//名前がない場合
				if ( conflict.nickname == string.Empty )
				{
					this.DestroyTree();
				}
				else
				{
					this.ChangeFelledTree(conflict.nickname);
				}
			} );
	}

	void RewardDropItem()
	{
		Model.MstFacilityDrop drop = this.Model.Drop;
		Vector3         p    = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);
		// Only the first non-null reward is granted, checked in the order crystal, money, item.
		// Example: a drop with Crystal 5 and Money 100 adds 5 crystals and no money. An item
		// reward is always 1.
		if ( drop != null )
		{
			if ( drop.Crystal != null )
			{
				Game.User.Crystal += drop.Crystal ?? 0;
				SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(p, drop.Crystal ?? 0);
			}
			else if ( drop.Money != null )
			{
				Game.User.Money += drop.Money ?? 0;
				SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(p, drop.Money ?? 0);
			}
			else if ( drop.MstItemId != null )
			{
				const int amount  = 1;
				Model.MstItem   mstItem = global::Model.MstItem.FindById(drop.MstItemId ?? 0);
				IngameController.Instance.ObtainItemWithHomingIcon(mstItem, amount, p);
			}
		}
	}

	void RewardExp()
	{
		Vector3 p = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);

		IngameController.Instance.AddExp(1, p);
	}

	void ShowPoolingRankPoint()
	{
		Vector3 p = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(this.transform);

		SingletonBehaviour<IconLauncher>.Instance.CreatePoolingRankIcon(p, 1);
	}

	void DestroyTree()
	{
		this.GetComponent<Collider2D>().SetEnabled(false);
		SingletonBehaviour<FacilityManager>.Instance.RemoveFromCollection(this.Model);
		SingletonBehaviour<FacilityManager>.Instance.RemoveFromField(this);
		this.Remove();
	}

	void CollectTree()
	{
		if(this.plate != null )
		{
			Prefab collectEffect = this.plate.CollectEffect;
			var leafEffect = this.transform.FindInChildren("facility00");
			GameObject fx = Util.InstantiateTo(leafEffect.gameObject, collectEffect);
			// The effect is unparented so it outlives the tree, then destroyed after 5 seconds.
			fx.transform.parent = null;
			GameObject.Destroy(fx, 5.0f);
		}
		DestroyTree();
		this.Model.CollectTree();

		RewardExp();
		RewardDropItem();
	}

	void SafetyDestroy(ref GameObject gameObj)
	{
		if ( gameObj == null )
		{
			return;
		}

		// Destroys immediately and nulls the caller's reference; a null input does nothing.
		GameObject.DestroyImmediate(gameObj);
		gameObj = null;
	}

	void SafetyDestroy<T>(ref T behaviour) where T : MonoBehaviour
	{
		if ( behaviour == null )
		{
			return;
		}

		GameObject.DestroyImmediate(behaviour);
		behaviour = null;
	}
#endregion
	/// <summary>
	/// Trees link no avatar: LinkAvatar returns null and UnlinkAvatar does nothing.
	/// </summary>
	protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds) { return null; }
	public override void UnlinkAvatar(AvatarControl avatar, bool immediate = true, float delaySeconds = 0f) { }
}
