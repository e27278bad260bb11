/*
 * Manages avatars who sit exams at, study at and graduate from universities, along with their
 * avatar controls, graduation reports and local notifications. Initialize runs only in the home
 * scene. It loads the university collection, rebuilds avatar state from the saved models and
 * starts a coroutine that waits until the first university with entries reaches its judgement
 * time. Entry, Enroll, DropStudent and graduation all pass through AssignAvatar and
 * UnAssignAvatar, which keep assignControls matched to the avatars walking to or from school. A
 * graduation leaves a report at a free production point, and a tap at home collects the oldest
 * report first. Layout editing removes all assigned avatars at once and restores them afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Game;
using Model;
using UnityEngine;

public class University : TileObject, ILayoutBehaviour
{
	public static string examineeAnimationName = "UniversityExaminee";
	public static string studentAnimationName = "UniversityStudent";

	[SerializeField] private string tapSE = default;
	[SerializeField] private ProductPosition productPosition = default;

	private UniversityCollection universities = default;
	private UniversityWindow universityWindow;
	private UniversityTopGraduateWindow universityTopGraduateWindow;

	public List<UniversityStudent> Students { get { return students; } }

	/// <summary>
	/// A non-null value means the judgement coroutine is running. SetupCheckRoutine uses it as a
	/// guard, and the coroutine clears it when it finishes.
	/// </summary>
	private Coroutine judgementCheckTimer = null;
	private UniversityModel judgementUniversity = null;
	private List<AvatarControl> assignControls = new List<AvatarControl>();
	private List<UniversityStudent> students = new List<UniversityStudent>();
	private List<UniversityReport> reports = new List<UniversityReport>();

	/// <summary>
	/// The judgement coroutine stalls while this is false, because both of its wait loops need it
	/// to be true.
	/// </summary>
	public bool CheckActive { get; set; } = false;

	public void Initialize()
	{
		// Outside the home scene, universities stays unset and no avatars are restored.
		if (!SceneContext.IsHome) {
			return;
		}

		universities = IngameController.Instance.Universities;
		RestoreAvatars();
		SetupCheckRoutine();
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);

		// 卒業証書の取得
		if (isHome && reports.Count > 0) {
			reports[0].CollectReport();
			return;
		}

		if (tapSE.Length > 0) {
			SoundManager.Instance.PlaySound(tapSE);
		}

		if (isHome) {
			ShowUniversityWindow();
		}
		else {
			ShowUniversityTopGraduateWindow();
		}
	}

	private void ShowUniversityWindow()
	{
		if (!IngameController.Instance.User.IsUniversityAvailable()) {
			string rank = MstRankDecorator.RankText(MstRank.FindByRankLevel(Config.University.requiredRank));
			NoticeFieldMessage(Localization.Format("FacilityLockedRankMessage", rank));
			return;
		}

		// The window is created once, and later taps do nothing while the reference is set.
		if (universityWindow == null) {
			universityWindow = UIManager.Instance.PresentUI<UniversityWindow>("UniversityWindow");
			universityWindow.Initialize();
		}
	}

	private void ShowUniversityTopGraduateWindow()
	{
		if (universityTopGraduateWindow != null) {
			return;
		}

		universityTopGraduateWindow = UIManager.Instance.PresentUI<UniversityTopGraduateWindow>("UniversityTopGraduateWindow");
		universityTopGraduateWindow.Initialize();
	}

	private void SetupCheckRoutine()
	{
		if (judgementCheckTimer != null) {
			return;
		}

		// Uses the first current university that has at least one entry.
		foreach (UniversityModel univ in universities.Currents) {
			if (univ.entries.Count == 0) {
				continue;
			}
			judgementUniversity = univ;
			break;
		}

		if (judgementUniversity == null) {
			return;
		}

		// The integer overload of Random.Range gives an offset from 0 up to
		// resultCheckRandomizedSeconds - 1, added to enrollAt. For example, enrollAt 12:00:00 with
		// an offset of 37 gives a check at 12:00:37.
		int random = UnityEngine.Random.Range(0, Config.University.resultCheckRandomizedSeconds);
		var targetTime = judgementUniversity.enrollAt + new System.TimeSpan(0, 0, random);
		judgementCheckTimer = StartCoroutine(WaitForJedgement(targetTime));
		Debug.Log("Judgement Time ====================== : " + targetTime);
	}

	private IEnumerator WaitForJedgement(GameTime checkTime)
	{
		// Polls once per second until the time has passed and CheckActive is true.
		while (GameTime.Now < checkTime || !CheckActive) {
			yield return new WaitForSeconds(1f);
		}

		if (!judgementUniversity.IsJudged) {
			bool updated = false;
			// Requests an update of the universities and then waits frame by frame until the
			// callback has fired and CheckActive is true.
			universities.Update(() => {
				updated = true;
			});
			while (!updated || !CheckActive) {
				yield return null;
			}
		}

		SequenceUniversityJudgement.CheckAndGenerate(null);
		// Clearing both fields lets a later Entry start a new timer.
		judgementCheckTimer = null;
		judgementUniversity = null;
	}

	private void RestoreAvatars()
	{
		// Each worker is checked in order and only the first case that applies is used: pending
		// exam entry, then forced graduation, then enrollment.
		foreach (AvatarModel avatar in SingletonBehaviour<AvatarManager>.Instance.Workers) {
			if (universities.ExistEntryingAvatar(avatar)) {
				AssignAvatar((int)avatar.id, true, examineeAnimationName);
				continue;
			}

			if (avatar.IsUniversityForceGraduated) {
				PutReport(avatar);
				continue;
			}

			if (avatar.IsEnrolledInUniversity) {
				int univId = avatar.universityDegree.universityId;
				var univ = universities.FindById(univId);
				EnrollInternal(avatar, univ, true);
			}
		}
	}

	public void Entry(AvatarModel avatar)
	{
		SetExamNotification(avatar);
		AssignAvatar((int)avatar.id, false, examineeAnimationName);
		SetupCheckRoutine();
	}

	public void CancelEntry(AvatarModel avatar)
	{
		CancelExamNotification(avatar);
		UnAssignAvatar((int)avatar.id, false);
	}

	public void Reject(AvatarModel avatar)
	{
		UnAssignAvatar((int)avatar.id, false);
	}

	public void Enroll(AvatarModel avatar, UniversityModel university)
	{
		EnrollInternal(avatar, university);
	}

	public void DropStudent(AvatarModel avatar, bool immediate = false)
	{
		UnAssignAvatar((int)avatar.id, immediate);
		var student = students.Find(s => s.Avatar == avatar);
		if (student != null) {
			student.Drop();
			students.Remove(student);
		}
	}

	private void EnrollInternal(AvatarModel avatar, UniversityModel university, bool restore = false)
	{
		// A university that has already graduated finishes the avatar at once with no return
		// delay.
		if (university.IsGraduated) {
			Graduate(avatar, 0f);
			return;
		}

		SetGraduateNotification(avatar, university);

		var student = new UniversityStudent(avatar, university);
		student.OnCompleteCallBack = (st) => {
			Graduate(st.Avatar, st.UnAssignAvatarDelay);
			students.Remove(st);
		};
		students.Add(student);
		// The delay is the student's position in the list plus one, in seconds, so the third
		// student waits 3 seconds. This staggers avatars walking back.
		student.SetUnAssignAvatarDelay((students.FindIndex(s => s.Avatar.id == student.Avatar.id) + 1) * 1.0f);

		string animationName = university.IsEnrolled ? studentAnimationName : examineeAnimationName;
		AssignAvatar((int)avatar.id, restore, animationName);
	}

	private void Graduate(AvatarModel avatar, float delay)
	{
		CancelGraduateNotification(avatar);
		avatar.universityDegree.Graduate();
		UnAssignAvatar((int)avatar.id, false, delay);
		PutReport(avatar);
	}

	private void AssignAvatar(int avatarId, bool restore, string animationName)
	{
		AvatarControl control = GenerateAvatarControl(avatarId, restore);
		if (!assignControls.Contains(control)) {
			assignControls.Add(control);
		}

		// When restoring, the avatar is placed on the school road and its status is set at once.
		// Otherwise it walks to the school, and the status and animation are applied on arrival.
		if (restore) {
			control.SetComStatus(ComStatus.GotoUniversity);
		}
		else {
			control.onArrivedTarget = (AvatarControl c) => {
				c.onArrivedToHome = null;
				control.OverrideAnimation(animationName);
				c.SetComStatus(ComStatus.GotoUniversity);
			};
		}

		control.OverrideAnimation(animationName);
		control.Assign(false);
		control.ModelData.Assign(AvatarModel.AssignType.Work, false);

		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	private void UnAssignAvatar(int avatarId, bool immediate, float delay = 0f)
	{
		// Controls that have been destroyed compare equal to null and are dropped before the
		// search.
		assignControls.RemoveAll(ctrl => ctrl == null);

		AvatarControl c = assignControls.Find(c_ => c_.ModelData.id == avatarId);
		if (c == null) {
			return;
		}
		assignControls.Remove(c);
		c.TileObject = null;

		c.ResetAnimator();
		c.onArrivedTarget = null;
		c.Unassign();
		c.ModelData.Unassign();

		// An immediate unassign destroys the control. Otherwise the avatar walks back after the
		// delay with the ReturnUniversity status.
		if (immediate) {
			AvatarManager.Avatars.DestroyControl(c);
		}
		else {
			c.ReturnToStartPoint(null, false, delay);
			c.SetComStatus(ComStatus.ReturnUniversity);
		}

		IngameController.Instance.IngameUIRoot.UpdateAvatarLabel();
	}

	private AvatarControl GenerateAvatarControl(int avatarId, bool restore)
	{
		AvatarModel avatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(avatarId);
		AvatarControl control = AvatarManager.Avatars.GenerateControl(avatar);
		if (restore) {
			control.PutToTarget(FarmRoot.FixedObjects.SchoolRoad);
		}
		else {
			control.GoToTarget(SingletonBehaviour<FacilityManager>.Instance.School, 0f);
		}
		return control;
	}

	private void PutReport(AvatarModel avatar)
	{
		// Each avatar gets at most one report.
		if (reports.Exists(r => r.Avatar == avatar)) {
			return;
		}

		GameObject target = productPosition.GetEmptyProductionPoint();
		var report = new UniversityReport(avatar, target, this, CollectReport);
		reports.Add(report);
	}

	private void CollectReport(UniversityReport report)
	{
		reports.Remove(report);
	}

	#region ILayoutBehaviour

	public void StartLayoutEdit()
	{
		// The list is copied because DropStudent removes entries from assignControls during the
		// loop.
		var controlList = new List<AvatarControl>(assignControls);
		foreach (AvatarControl c in controlList) {
			DropStudent(c.ModelData, true);
		}
	}

	public void EndLayoutEdit()
	{
		RestoreAvatars();
	}
	#endregion

	private void SetExamNotification(AvatarModel avatar)
	{
		UniversityModel univ = IngameController.Instance.Universities.FindByEntryedAvatar(avatar);
		// Seconds left until enrollAt, truncated to an int.
		int waitingSeconds = (int)(univ.enrollAt - GameTime.Now).TotalSeconds;

		if (User.notification.Check(NotificationModel.Type.Exam) && !NotificationModel.CheckSilentTime(waitingSeconds)) {
			string name = univ.MstUniversity.Name;
			string message = Localization.Format("University.ExamEnd.Notification", avatar.name, name);
			// The cancel call uses the same index formula, so each avatar has a single exam
			// notification slot. Graduation notifications use 6000 plus the id instead. Both are
			// gated on the Exam notification setting.
			var notificationIndex = 5000 + (int)avatar.id;
			LocalNotificationManager.SetNotification(message, waitingSeconds, notificationIndex);
		}
	}

	private void CancelExamNotification(AvatarModel avatar)
	{
		var notificationIndex = 5000 + (int)avatar.id;
		LocalNotificationManager.CancelNotification(notificationIndex);
	}

	private void SetGraduateNotification(AvatarModel avatar, UniversityModel university)
	{
		int waitingSeconds = (int)(university.graduateAt - GameTime.Now).TotalSeconds;

		if (User.notification.Check(NotificationModel.Type.Exam) && !NotificationModel.CheckSilentTime(waitingSeconds)) {
			string name = university.MstUniversity.Name;
			string message = Localization.Format("University.Graduate.Notification", avatar.name, name);
			var notificationIndex = 6000 + (int)avatar.id;
			LocalNotificationManager.SetNotification(message, waitingSeconds, notificationIndex);
		}
	}

	private void CancelGraduateNotification(AvatarModel avatar)
	{
		var notificationIndex = 6000 + (int)avatar.id;
		LocalNotificationManager.CancelNotification(notificationIndex);
	}
}
