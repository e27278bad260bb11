/*
 * Keeps a list of school attendance records and turns each record that is still studying into a
 * linked avatar carrying a Student component, whose return-home and notice callbacks come back
 * here. A tap at home checks rank and usable workers, then opens a reused school window wired to
 * OnGoSchool and OnForceGraduate. Attending pays with money when there is enough, and otherwise
 * asks for crystals. After the Attend promise resolves, the record is added, the avatar linked and
 * the Student applied. Leaving removes the record and unlinks the avatar, and UnlinkAvatar
 * destroys the Student component. InsideNoticeArea tests world positions against a grid-unit
 * rectangle that is mirrored when the facility faces back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Model;
using UniPromise;
using ZaldeTia;

/// <summary>
/// スクールのファシリティ
/// </summary>
public class SchoolFacility : FacilityBase
{
	/// <summary>
	/// Animation override passed to LinkAvatar both when restoring students and when new students
	/// attend.
	/// </summary>
	const string overrideAnimeName = "GoSchool";

	/// <summary>	ゴールパスの絶対座標	</summary>
	[SerializeField]
	private Path2D gotoLocalPath = new Path2D();

	/// <summary>	スクール帰りのパス絶対座標	</summary>
	[SerializeField]
	private Path2D returnLocalPath = new Path2D();

	/// <summary>	生徒データ	</summary>
	List<SchoolFacilityStudentModel> studentModels = new List<SchoolFacilityStudentModel>();
	/// <summary>
	/// Start of the notice area in the facility's local space, before the back-facing mirror
	/// applied by NoticeLocalAreaBase.
	/// </summary>
	[SerializeField]
	private Vector2 noticeLocalAreaBase;
	/// <summary>
	/// Extent of the notice area in grid cells as compared in InsideNoticeArea; its x and y are
	/// swapped when facing back.
	/// </summary>
	[SerializeField]
	private Vector2 noticeLocalAreaSize;

	/// <summary>
	/// スクールの画面
	/// </summary>
	SchoolWindow schoolWindow;

	/// <summary>
	/// Exposes the serialized paths unchanged; GetRestoreAvatarParameter reads only the last point
	/// of the goto path.
	/// </summary>
	public ZaldeTia.Path2D GotoLocalPath { get { return this.gotoLocalPath; } }
	public ZaldeTia.Path2D ReturnLocalPath { get { return this.returnLocalPath; } }

	/// <summary>	リクルート中の領域の開始位置	</summary>
	private Vector2 NoticeLocalAreaBase {
		get
		{
			Vector2 ret = noticeLocalAreaBase;
			// A back-facing facility mirrors horizontally, so a base of (3, 1) becomes (-3, 1)
			// while y stays as is.
			if (Direction == FacilityModel.Direction.Back) { ret.x = -ret.x; }// xを反転
			return ret;
		}
	}
	/// <summary>	リクルート中の領域のサイズ	</summary>
	private Vector2 NoticeLocalAreaSize
	{
		get
		{
			Vector2 ret = noticeLocalAreaSize;
			// Back facing turns the area, so a 2 by 3 area is tested as 3 by 2.
			if (Direction == FacilityModel.Direction.Back) { float temp = ret.x;	ret.x = ret.y; ret.y = temp; }// xとyを入れ替え
			return ret;
		}
	}

	/// <summary>
	/// Replaces the list with a copy of the given array; these are the records RestoreWorking walks
	/// through.
	/// </summary>
	public void Initialize(SchoolFacilityStudentModel[] schools)
	{
		studentModels = new List<SchoolFacilityStudentModel>(schools);
	}

	protected override void RestoreWorking()
	{
		// Without a facility model nothing is restored.
		if (this.Model == null) { return; }
		foreach(var st in studentModels)
		{
			// Records whose return time has passed are skipped, so only students still studying
			// get their avatar and Student back.
			if (!IsStudy(st)) { continue; }
			AvatarModel avatarModel = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(st.avatarId);
			// Restore flag true with no delay; LinkAvatar yields null for an unknown avatar, and
			// ApplyStudent ignores a null control.
			AvatarControl control = LinkAvatar(avatarModel, true, overrideAnimeName, 0f);
			ApplyStudent(control, st);
		}
	}

	public override RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl control)
	{
		// Restored avatars appear at the last goto point converted to world space, with the second
		// argument fixed at 1.
		int idx = this.GotoLocalPath.Count - 1;
		Vector3 position = transform.TransformPoint(this.GotoLocalPath[idx]);
		return new RestoreAvatarParameter(position, 1);
	}

	protected override AvatarControl LinkAvatar(AvatarModel avatarModel, bool restore, string overrideAnime, float delaySeconds)
	{
		// A missing model produces null, which ApplyStudent tolerates.
		if (avatarModel == null) { return null; }
		var control = AppearAvatarControl(avatarModel, overrideAnime, restore, delaySeconds);
		control.TileObject = this;
		control.Assign(false);
		avatarModel.Assign(global::AvatarModel.AssignType.Work, false);
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
		return control;
	}

	/// <summary>
	/// The Student component is removed first, even for a control this facility no longer tracks;
	/// the unassign steps below run only for tracked controls.
	/// </summary>
	public override void UnlinkAvatar(AvatarControl control, bool immediate, float delaySeconds)
	{
		var student = control.GetComponent<Student>();
		if(student != null)
		{
			// 削除時にstudentModelsの値を消す（帰還用コールバックGraduate()で、帰還によって呼ばれる生徒削除からの自身の削除）
			if (student.WillNotice)
			{
				// OnNotice has already removed this record before calling here, in which case
				// RemoveAll simply matches nothing.
				studentModels.RemoveAll((m) => { return m.avatarId == control.Id; });
			}

			student.BeforeDestroy();
			GameObject.Destroy(student);
		}

		// A second call for the same control stops here, because the first call removed it from
		// avatarControls.
		if (!avatarControls.Contains(control)) { return; }
		control.Unassign();
		control.ModelData.Unassign();
		control.TileObject = null;
		control.CleaningTransform();
		avatarControls.Remove(control);
		// LeaveAvatar runs here only for immediate unlinking.
		if(immediate) { LeaveAvatar(control, immediate, delaySeconds); }
		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	public override void OnTap(bool isHome)
	{
		// The base tap handling runs everywhere; the school window is offered only at home.
		base.OnTap(isHome);
		if (!isHome) { return; }
		if(!this.Model.IsAvailableRank(IngameController.Instance.User))
		{
			NoticeFieldMessage(FacilityDecorator.LockedMessage(this.Model));
			return;
		}

		var useableAvatars = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(m => {
			// Workers already linked here count as usable although busy, so the window still opens
			// when every free worker is already a student.
			if(avatarControls.Exists(c => c.Id == m.id)){ return true; }
			return m.CanGotoSchool && m.IsAvailable;
		});
		if (useableAvatars.Count <= 0) {
			NoticeFieldMessage(Localization.Get("DoesNotHaveAnyWorkableAvatar"));
			return;
		}

		// The window is created once and reused, but Initialize and both callbacks are set again
		// on every tap.
		if(schoolWindow == null)
		{
			schoolWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<SchoolWindow>("SchoolWindow");
		}
		schoolWindow.View.Initialize(this);
		schoolWindow.View.onGoSchool = OnGoSchool;
		schoolWindow.View.onForceGraduate = OnForceGraduate;
	}

	/// <summary>
	/// 生徒の同期処理
	/// </summary>
	/// <param name="control"></param>
	/// <param name="model"></param>
	private void ApplyStudent(AvatarControl control, SchoolFacilityStudentModel model)
	{
		if (control == null) { return; }
		// A new Student is added on each call; UnlinkAvatar is what destroys it.
		Student student = control.gameObject.AddComponent<Student>();
		student.Initialize(control, model);
		student.onReturnHome = OnReturnHome;
		student.onNotice = OnNotice;
		// A local notification is scheduled only when the user's School notification check passes.
		if (Game.User.notification.Check(NotificationModel.Type.School))
			SetNotification(student, control);
	}

	private void OnReturnHome(AvatarControl control)
	{
		// The avatar leaves the facility before its animator is reset.
		LeaveAvatar(control, false, 0f);

		control.ResetAnimator();

		if(schoolWindow!= null)
		{
			// If the window currently shows the select view for this same avatar, it is closed so
			// it no longer shows a student who has gone home.
			if(schoolWindow.localNavigation != null && schoolWindow.localNavigation.TopUI is SchoolSelectView)
			{
				var view = schoolWindow.localNavigation.TopUI as SchoolSelectView;
				if(view.Avatar.id == control.Id){ schoolWindow.Close(); }
			}
		}
	}

	/// <summary>
	/// 帰宅終了
	/// </summary>
	/// <param name="control"></param>
	private void OnNotice(AvatarControl control)
	{
		// Removing the record first makes GetMstSkillCurriculum return null for this avatar from
		// now on.
		studentModels.RemoveAll((m) => { return m.avatarId == control.Id; });

		// 生徒の削除はUnlinkAvatar()が行う
		UnlinkAvatar(control, false, 0f);
	}

	/// <summary>
	/// 通知をセットする
	/// </summary>
	/// <param name="student"></param>
	/// <param name="control"></param>
	private void SetNotification(Student student, AvatarControl control)
	{
		// No notification is set when the remaining seconds fall in the silent time.
		if (NotificationModel.CheckSilentTime(student.Counter.RemainSeconds))
			return;
		string messsage = Localization.Get("School.Graduate.Notification");
		// The notification is keyed by avatar id, the same key OnForceGraduate cancels with.
		LocalNotificationManager.SetNotification(messsage, student.Counter.RemainSeconds, control.ModelData.id.Value);
	}

	/// <summary>
	/// 生徒が学校行っているか
	/// </summary>
	public bool IsStudy(SchoolFacilityStudentModel model)
	{
		// True only while returnAt is strictly later than now; a return time equal to now counts
		// as finished.
		return GameTime.Compare(GameTime.Parse(model.returnAt), GameTime.Now) > 0;
	}

	/// <summary>
	/// スクールに行く
	/// </summary>
	private void OnGoSchool(SchoolWindow window, AvatarModel avatar, Skill.Type skillType)
	{
		var currentLevel = avatar.skill.GetSkillLevelInType(skillType);
		// The curriculum is the one for the level after the avatar's current level in that skill.
		MstSkillCurriculum mst = MstSkillCurriculum.FindByNextLevelCurriculum(skillType, currentLevel);
		UserModel user = Game.User;

		// Equal money is enough: with 500 held and 500 required, the money path is taken and 0
		// remains.
		if(user.Money >= mst.RequiredMoney)
		{
			// Money is deducted before the Attend promise resolves, and the falling icon shows the
			// negative amount.
			user.Money -= mst.RequiredMoney;
			SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -mst.RequiredMoney);
			GoSchool(avatar, mst, () => window.Close());
		}
		else
		{
			int requireDiamond = mst.RequiredCrystal;
			// Without enough money, a yes/no window offers the curriculum's crystal price instead.
			var window_yesno = UseDiamondWindow.GenerateYesNo(Localization.Get("School.UseDiamondWindow.Message"), requireDiamond, Localization.Get("School.UseDiamondWindow.NoticeMessage"));
			// Whenever the confirmation window disappears, the select view's button is unlocked
			// again.
			window_yesno.OnDisappeared = () => { schoolWindow.ListView.SelectView.UnlockButton(); };
			window_yesno.onUseCrystal = (applyMethod) => {
				GoSchoolWithCrystal(avatar, mst, () => {
					// applyMethod is called with the crystal amount only after attending succeeds,
					// then the window closes.
					if (applyMethod != null) { applyMethod(requireDiamond, Vector3.zero); }
					window.Close();
				});
			};
		}
	}

	private void GoSchool(AvatarModel avatar, MstSkillCurriculum mst, Action onSuccess)
	{
		// The achievement is recorded before the Attend promise resolves.
		IngameController.Instance.Achieve(MstAchievement.Categories.AttendSchool, 1);

		SchoolFacilityStudentModel.Attend(avatar, mst)
		.Done((model) => {
			studentModels.Add(model);
			AvatarControl control = LinkAvatar(avatar, false, overrideAnimeName, 0f);
			ApplyStudent(control, model);

			if (onSuccess != null) { onSuccess(); }
		});
	}

	private void GoSchoolWithCrystal(AvatarModel avatar, MstSkillCurriculum mst, Action onSuccess)
	{
		// Same sequence as GoSchool, but attends through AttendWithCrystal.
		IngameController.Instance.Achieve(MstAchievement.Categories.AttendSchool, 1);

		SchoolFacilityStudentModel.AttendWithCrystal(avatar, mst)
		.Done((model) => {
			studentModels.Add(model);
			AvatarControl control = LinkAvatar(avatar, false, overrideAnimeName, 0f);
			ApplyStudent(control, model);

			if (onSuccess != null) { onSuccess(); }
		});
	}

	/// <summary>
	/// 指定したアバターを1秒で卒業させる
	/// </summary>
	private void OnForceGraduate(Student student, int needCrystal, Action<int, Vector3> applyMethod)
	{
		// The Student performs the crystal graduation; the pending local notification is cancelled
		// by the same avatar id SetNotification used.
		student.ForceGraduate(needCrystal, applyMethod);
		if(student.AvatarControl != null)
		{
			LocalNotificationManager.CancelNotification(student.AvatarControl.ModelData.id.Value);
		}
	}

	public MstSkillCurriculum GetMstSkillCurriculum(AvatarModel avatar)
	{
		SchoolFacilityStudentModel model = studentModels.Find(m => m.avatarId == avatar.id);
		// Null when the avatar has no attendance record.
		return model == null ? null : MstSkillCurriculum.FindByID(model.mstSkillCurriculumId);
	}

	/// <summary>
	/// ファシリティかクリアされているかなど
	/// </summary>
	public void Remove(AvatarControl control)
	{
		// Drops the record and stops the Student's timer without unlinking the avatar.
		studentModels.RemoveAll((m) => { return m.avatarId == control.Id; });

		var student = control.GetComponent<Student>();
		if(student != null)
		{
			student.ClearRemainingTimer();
		}
	}

	/// <summary>
	/// サークルの有効エリアにいるか
	/// </summary>
	/// <param name="worldPos"></param>
	/// <returns></returns>
	public bool InsideNoticeArea(Vector3 worldPos)
	{
		Vector2 areaBase = NoticeLocalAreaBase;
		Vector2 areaSize = NoticeLocalAreaSize;

		Vector2 inBasePos = transform.InverseTransformPoint(worldPos);	// スクールのローカル座標に変換
		// The tile origin is added so positions count from the tile's left edge, and then the area
		// base is subtracted.
		inBasePos += (Vector2)FarmRoot.Territory.Tiles.TileOrigin;		// スクールのtileの左端からの座標へ変換
		inBasePos -= areaBase;											// リクルート領域の開始位置からの座標に変換
		// Example: with an area size of (2, 2), a grid position of (1.5, 0.3) is inside, while
		// (2.1, 0) fails the upper bound below.
		Vector2 gridPosition = FarmRoot.Territory.Tiles.WorldToGridPosition(inBasePos);	// リクルートの領域を1マスとみなしたときのxy位置（小数になっている。整数に切り捨てると、行き座標１マスに切替）

		if (gridPosition.x < 0 || gridPosition.y < 0) { return false; }	// 切捨てると、0〜1.99は１マス目として認識するため
		// The upper bounds are inclusive, so a grid coordinate exactly equal to the size still
		// counts as inside.
		if (gridPosition.x > areaSize.x || gridPosition.y > areaSize.y) { return false; }

		return true;
	}
}
