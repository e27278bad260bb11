/*
 * Places the trade ship in the field, links crew and repair avatars to the harbor, and keeps both
 * in step with the ship's state. Initialize must run before Start. It spawns the field ship at
 * myShipUV. At home it then links crew and repair avatars; when visiting, it hides the repair
 * board, and also the ship if the ship is away. At home, Start subscribes to the repair, voyage
 * and crew streams and keeps those subscriptions in disposableList, so a layout edit can drop and
 * rebuild them. currentAvatars maps each linked avatar to true for voyage crew and false for
 * repair, and that flag picks its animation and assign type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using ZaldeTia;

public class TradeShipHarbor : TileObject, ILayoutBehaviour
{
	/// <summary>
	/// IsRepairingAvatar and GetRestoreAvatarParameter compare a control's override animation name
	/// with the repair name to tell repair workers from crew.
	/// </summary>
	const string overrideRepairAnimeName = "Construct";
	const string overrideVoyageAnimeName = "Voyage";

	/// <summary>
	/// AssignAvatar fills this with Dictionary.Add, so assigning an avatar that is already a key
	/// throws.
	/// </summary>
	Dictionary<AvatarModel, bool> currentAvatars = new Dictionary<AvatarModel, bool>();

	[SerializeField] PrefabUV myShipUV;

	[SerializeField] GameObject repairBoard;

	/// <summary>
	/// Null until the first RepairAssign. RepairUnassign clears it but does not null it, so every
	/// later RepairAssign takes the incremental branch.
	/// </summary>
	List<AvatarModel> cachedRepairAvatars;

	UserModel user;
	bool isHome;
	TradeShipModel tradeShip;
	TradeShipFieldObject fieldShip;

	List<IDisposable> disposableList = new List<IDisposable>();

	/// <summary>
	/// A footprint 9 tiles by 2, returned by GetGridSize.
	/// </summary>
	readonly GridUV sizeUV = new GridUV(9, 2);

	public override GridUV GetGridSize()
	{
		return this.sizeUV;
	}

	public bool IsComingBack
	{
		get 
		{
			// Reads fieldShip, so Initialize must have run first.
			return fieldShip.IsComingBack;
		}
	}

	public void Initialize(UserModel user, bool isHome)
	{
		this.user = user;
		this.isHome = isHome;

		// This comes first because StartNeighbor and the avatar steps read tradeShip and
		// fieldShip.
		InitializeTradeShip();

		AdjustGridPosition();

		if (isHome)
		{
			InitializeAvatars();
		}
		else
		{
			StartNeighbor();
		}
	}

	void InitializeTradeShip()
	{
		tradeShip = user.TradeShip;
		GenerateFieldShip(tradeShip.Grade);
	}

	public override void Start()
	{
		base.Start();

		if (isHome)
		{
			SetReactiveAction();
		}
	}

	void InitializeAvatars()
	{
		UpdateCrewAssign(true);

		RepairAssign(true);
	}

	void StartNeighbor()
	{
		repairBoard.SetActive(false);

		if (!tradeShip.IsHome)
		{
			fieldShip.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Disposing earlier subscriptions first lets EndLayoutEdit call this again without doubling
	/// handlers. AddTo also ends each subscription with this object.
	/// </summary>
	void SetReactiveAction()
	{
		IDisposable d = null;

		if (disposableList.Count > 0)
		{
			disposableList.ForEach(i => i.Dispose());
			disposableList.Clear();
		}

		d = tradeShip.IsRepairing.Subscribe(_ =>
			{
				UpdateHarbor(true);
			}).AddTo(this);

		disposableList.Add(d);

		// ThrottleFrame(1) folds several additions in one frame into a single RepairAssign, which
		// links only avatars not already cached.
		d = tradeShip.Repair.RepairAvatars.ObserveAdd()
		.ThrottleFrame(1)
		.Subscribe(_ =>
			{
				RepairAssign(false);
			}).AddTo(this);

		disposableList.Add(d);

		d = tradeShip.Repair.RepairAvatars.ObserveReset().Subscribe(_ =>
			{
				RepairUnassign();
			}).AddTo(this);

		disposableList.Add(d);

		// Skip(1) ignores the first emitted value, so only later voyage changes refresh the ship,
		// and those refreshes are not immediate.
		d = TradeManager.ShipController.ReactiveIsVoyaging
		.Skip(1)
		.Subscribe(_ =>
			{
				UpdateFieldShip(false);
			}).AddTo(this);

		disposableList.Add(d);

		d = TradeManager.ShipController.ReactiveAvatarContainers.Subscribe(_ =>
			{
				UpdateCrewAssign(false);
			}).AddTo(this);
		
		disposableList.Add(d);
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);

		// When visiting, a tap only shows a notice, chosen by whether the ship is voyaging.
		if (!isHome)
		{
			var ingameUserName = IngameController.Instance.User.Nickname;
			var shipName = tradeShip.Name;

			if (tradeShip.IsVoyaging)
			{
				NoticeFieldMessage(
					Localization.Format("TradeShip.Neighbor.Voyaging.NoticeMessage", 
						ingameUserName, 
						shipName
					)
				);
			}
			else
			{
				NoticeFieldMessage(
					Localization.Format("TradeShip.Neighbor.Anchoring.NoticeMessage", 
						ingameUserName, 
						shipName
					)
				);
			}

			return;
		}


		// At home, the tap is refused below the required rank or while the ship is coming back;
		// only otherwise does trade mode open.
		if (Game.User.Rank.Level < Game.Mst.TradeSetting.RequiredRankLevel)
		{
			var rankText = MstRankDecorator.RankText(Model.MstRank.FindByRankLevel(Game.Mst.TradeSetting.RequiredRankLevel), false);
			NoticeFieldMessage(
				Localization.Format("FacilityLockedRankMessage",
					rankText
				)
			);

			return;
		}

		if (fieldShip.IsComingBack)
		{
			NoticeFieldMessage(Localization.Get("TradeShip.Message.ComingBack"));
			return;
		}


		TradeManager.LaunchTradeMode();
	}

	void GenerateFieldShip(int shipGrade)
	{
		// Any previous ship instance is destroyed first, so a regrade replaces the ship rather
		// than adding a second one. OnTap is passed on so taps on the ship act like taps on the
		// harbor.
		if (fieldShip != null)
		{
			UnityEngine.Object.Destroy(fieldShip.gameObject);
		}

		fieldShip = FarmRoot.Instance.Instantiate<TradeShipFieldObject>(myShipUV.prefab);
		fieldShip.transform.position = FarmRoot.Territory.Tiles.UVToWorld(myShipUV.uv);
		fieldShip.Initialize(shipGrade, tradeShip, OnTap);
	}

	void UpdateHarbor(bool immediate)
	{
		UpdateRepairBoard();
		UpdateFieldShip(immediate);
	}

	void UpdateFieldShip(bool immediate)
	{
		fieldShip.UpdateTradeShip(immediate);
	}

	void UpdateRepairBoard()
	{
		if (tradeShip.IsRepairing.Value)
		{
			repairBoard.SetActive(true);
		}
		else
		{
			repairBoard.SetActive(false);
		}
	}

	public void StartLayoutEdit()
	{
		disposableList.ForEach(i => i.Dispose());
		disposableList.Clear();

		// The loop walks a copy, so it does not depend on avatarControls staying unchanged while
		// avatars are unlinked. Subscriptions were dropped above so that state changes during the
		// edit cause no updates.
		var copied = new List<AvatarControl>(this.avatarControls);
		foreach (var control in copied)
		{
			this.UnlinkAvatar(control, true, 0);
		}
	}

	public void EndLayoutEdit()
	{
		// UnlinkAvatar does not remove entries from currentAvatars, so after the edit each avatar
		// is relinked with the animation for its stored role.
		foreach (var avatar in currentAvatars.Keys)
		{
			string overrideAnime = currentAvatars[avatar] ? overrideVoyageAnimeName : overrideRepairAnimeName;
			LinkAvatar(avatar, true, overrideAnime, 0);
		}

		InitializeTradeShip();

		if (SceneContext.IsHome)
		{
			SetReactiveAction();
		}
	}

	/// <summary>
	/// Compares the saved crew containers with currentAvatars by id. For example, crew {A,B} and
	/// current {B,C} link A and unlink C, unless C is repairing. Each list is staggered with delays
	/// of 0, 1, 2 and so on.
	/// </summary>
	void UpdateCrewAssign(bool immediate)
	{
		var crewAvatarIds = Game.User.TradeShip.AvatarContainers
		                    .Select(c => c.AvatarId)
		                    .ToList();

		var crewAvatars = Game.User.Avatars
		                  .Where(a => crewAvatarIds.Contains(a.id.Value)).ToList();

		var additionalAvatars = crewAvatars
		                        .Where(crew => !currentAvatars.Keys.Any(current => current.id == crew.id)).ToList();

		var disposedAvatars = currentAvatars.Keys
		                      .Where(current => !crewAvatars.Exists(crew => crew.id == current.id))
		                      .ToList();

		disposedAvatars = disposedAvatars.Where(a => !IsRepairingAvatar(a)).ToList(); //修理中は除く

		float delaySec = 0f;
		foreach (var avatar in disposedAvatars)
		{
			UnassignAvatar(avatar, delaySec++);
		}

		delaySec = 0f;
		foreach (var avatar in additionalAvatars)
		{
			AssignAvatar(avatar, true, immediate, delaySec++);
		}
	}

	void RepairAssign(bool immediate)
	{
		var repair = Game.User.TradeShip.Repair;

		List<AvatarModel> repairAvatarModels;
		if (cachedRepairAvatars == null)
		{
			// On the first call every repair slot is linked, and an empty slot gets a generated
			// model. Later calls link only non-null avatars missing from the cache and append them
			// to it.
			repairAvatarModels = repair.RepairAvatars.Select(ra => ra.Avatar == null ? AvatarManager.Avatars.GenerateHandoffButlerModel() : ra.Avatar).ToList();
			cachedRepairAvatars = repairAvatarModels;
		}
		else
		{
			repairAvatarModels = repair.RepairAvatars.Select(avatar => avatar.Avatar).Where(avatar => avatar != null)
			                     .Except(cachedRepairAvatars).ToList();
			cachedRepairAvatars.AddRange(repairAvatarModels);
		}

		var delaySec = 0f;
		repairAvatarModels.ForEach(a => AssignAvatar(a, false, immediate, delaySec++));
	}

	void RepairUnassign()
	{
		var delaySec = 0f;
		// Unlinks in the reverse of link order, one delay step apart. Reversing in place is
		// harmless because the list is cleared right after.
		cachedRepairAvatars.Reverse();
		cachedRepairAvatars.ForEach(a => UnassignAvatar(a, delaySec++));
		this.cachedRepairAvatars.Clear();
	}

	void AssignAvatar(AvatarModel avatar, bool voyage, bool restore, float delay)
	{
		var overrideAnime = voyage ? overrideVoyageAnimeName : overrideRepairAnimeName;

		// The role is recorded before linking because LinkAvatar reads currentAvatars to choose
		// the assign type.
		currentAvatars.Add(avatar, voyage);

		LinkAvatar(avatar, restore, overrideAnime, delay);
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatar, bool restore, string overrideAnime, float delaySeconds)
	{
		var control = base.LinkAvatar(avatar, restore, overrideAnime, delaySeconds);

		// Avatars not in currentAvatars are treated as work (repair) assignments.
		bool isVoyuage = currentAvatars.ContainsKey(avatar) && currentAvatars[avatar];

		// Crew get TradeVoyage. Everything else gets Work and also makes every linked control run
		// AssignedConstruction.
		AvatarModel.AssignType type = (isVoyuage) ? AvatarModel.AssignType.TradeVoyage : AvatarModel.AssignType.Work;

		control.ModelData.Assign(type);
		control.Assign(!isVoyuage);

		if (!isVoyuage)
		{
			avatarControls.ForEach(a => a.AssignedConstruction());
		}

		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();

		return control;
	}

	void UnassignAvatar(AvatarModel avatar, float delay)
	{
		// If no control is found, any entry for the avatar stays in currentAvatars.
		var control = avatarControls.Find(c => c.ModelData.id == avatar.id);
		if (control != null)
		{
			UnlinkAvatar(control, false, delay);
			currentAvatars.Remove(control.ModelData);
		}
	}

	public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
	{
		if (control == null)
		{
			return;
		}

		//エディット中は更新しない
		if (IngameController.Layout.EditTarget == null)
		{
			//アバターの作業履歴を降ろされた建物IDに変更する
			control.ModelData.RegisterWorkHistory(null);
		}

		// The control and its model are both unassigned before the base unlink runs.
		control.Unassign();

		control.ModelData.Unassign();

		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();

		base.UnlinkAvatar(control, immediate, delaySeconds);
	}

	protected override void  PutToTarget(AvatarControl control)
	{
		// Repair workers go to the harbor as their target, and crew are forced into the ship.
		if (IsRepairingAvatar(control.ModelData))
		{
			control.PutToTarget(this);
		}
		else
		{
			control.ForceEnterToTradeShip(this);
		}
	}

	bool IsRepairingAvatar(AvatarModel avatar)
	{
		var control = avatarControls.Find(c => c.ModelData.id == avatar.id);
		if (control == null)
		{
			// An avatar with no linked control counts as not repairing.
			return false;
		}

		return control.OverrideAnimationName == overrideRepairAnimeName;
	}

	public void PlayGradeUpEffect()
	{
		var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceShipGradeUp>();
		sequence.SetParameters(this, fieldShip);
		SingletonBehaviour<SequenceManager>.Instance.StartSequence(() =>
			{
				// After the grade-up sequence, the ship is rebuilt at its new grade. Only on
				// reaching grade 2 is a tutorial inserted, 2.5 seconds later.
				GenerateFieldShip(tradeShip.Grade);

				if (tradeShip.Grade == 2)
				{
					Observable.ReturnUnit()
					          .Delay(TimeSpan.FromSeconds(2.5f)).Subscribe(_ =>
						{
							//交易小屋建造チュートリアル
							SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.TradeCanvasFacility);
						}).AddTo(this);
				}
			});
	}

	public override Path2D GetEntranceLocalPath(AvatarControl control)
	{
		return null;
	}

	public Path2D GetLeaveShipLocalPath()
	{
		// Returns the first local path of the AreaEntrance, or null if the component is absent or
		// has no paths.
		var arrival = GetComponent<AreaEntrance>();
		if (arrival == null)
		{
			return null;
		}

		if (arrival.LocalPathes == null)
		{
			return null;
		}

		if (arrival.LocalPathes.Count <= 0)
		{
			return null;
		}

		return new Path2D(arrival.LocalPathes[0]);
	}

	public override TileObject.RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl control)
	{
		// Repair workers use the base placement.
		if (control.OverrideAnimationName == overrideRepairAnimeName)
		{
			return base.GetRestoreAvatarParameter(control);
		}

		Vector3 target = Vector3.zero;
		var path = GetLeaveShipLocalPath();
		// Crew start at the first point of the leave path, turned into world space, when that path
		// has more than one point; otherwise they start at their entrance tile's centre.
		if (path != null && path.Count > 1)
		{
			target = this.transform.TransformPoint(path[0]);
		}
		else
		{
			target = FarmRoot.Territory.Tiles.TileCenter(GetEntranceTile(control));
		}
			
		return new TileObject.RestoreAvatarParameter(target, new Vector2(0.01f, 0.01f), 0);
	}

	/// <summary>
	/// 修船アバターの作業点を座標変換する時の原点
	/// </summary>
	public Transform GetRepairWorkPointBase()
	{
		return fieldShip.BehaviourTransform;
	}

	/// <summary>
	/// 修船アバターの作業点の数
	/// </summary>
	public int GetRepairWorkPointCount()
	{
		// Returns 0 when the ship has no PathWithDirection child.
		var path = fieldShip.GetComponentInChildren<PathWithDirection>();
		if (path == null)
		{
			return 0;
		}

		return path.Count;
	}

	/// <summary>
	/// 作業点を取得する
	/// </summary>
	public VertexProperty GetRepairWorkPoint(int index)
	{
		var path = fieldShip.GetComponentInChildren<PathWithDirection>();
		// Reads the same path as GetRepairWorkPointCount, so index should stay below that count.
		return path.GetProperty(index);
	}

	public override Vector3 GroundPoint
	{
		get 
		{
			return GetBottomPoint();
		}
	}

	public override void NoticeFieldMessage(string msg)
	{
		// The popup appears at the harbor's centre point.
		SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(msg, GetCenterPoint());
	}
}
