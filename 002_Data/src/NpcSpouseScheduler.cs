/*
 * Polls NPC spouse schedules once a second while active. Each tick shows the schedules that have
 * become visible and posts a message naming the avatar. On each renew interval it fetches a fresh
 * schedule list. Activate and Deactivate act through the instance stored in Awake, and any failed
 * request stops the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine.UI;
using UniPromise;

/// <summary>
/// NpcSpouseの予定管理担当
/// </summary>
public class NpcSpouseScheduler: MonoBehaviour
{
	private static NpcSpouseScheduler instance;

	void Awake()
	{
		instance = this;
	}

	// NpcSpouseの予定のポーリング関係

	private Coroutine runRoutine;

	private GameTime updateAt;
	private List<NpcSpouseScheduleModel> updateSchedules;

	private void SetNextUpdate() {
		var interval = Game.Config.NpcSpouseSchedule.renewInterval;
		// With a renewInterval of 60, the next fetch falls due one minute after this call.
		this.updateAt = GameTime.Now + System.TimeSpan.FromSeconds(interval);
	}

	public static void Activate()
	{
		if (instance != null) {
			instance.StartSchedule();
		}
	}
	public static void Deactivate()
	{
		if (instance != null) {
			instance.StopSchedule();
		}
	}

	private void StartSchedule()
	{
		// A deadline that has already passed is pushed forward, so the first tick does not fetch
		// at once.
		if (updateAt < GameTime.Now) {
			SetNextUpdate ();
		}

		// This guard keeps a single coroutine running across repeated Activate calls.
		if(runRoutine == null)
			runRoutine = StartCoroutine(Run());
	}
	private void StopSchedule()
	{
		if (runRoutine != null) {
			StopCoroutine (runRoutine);
			runRoutine = null;
		}
	}
		
	private IEnumerator Run()
	{
		while (true) {
			if (updateSchedules != null) {
				// Fetched lists are swapped in here at the start of a tick, never inside the
				// request callback.
				Game.User.NpcSpouseSchedules = updateSchedules;
				updateSchedules = null;
			}
			// 予定チェック
			for (var i = 0; i < Game.User.NpcSpouseSchedules.Count; i++) 
			{
				var s = Game.User.NpcSpouseSchedules[i];
				if (!s.IsVisible && s.CanBeVisible) 
					ShowNpcSpouse (s);  // ここは分ける
			}
			// 次回予定時になったら予定を取得してくる
			if (updateAt < GameTime.Now) {
				SetNextUpdate ();
				// The deadline moves before the request is sent, so a slow response does not start
				// another fetch on the following ticks.
				NpcSpouseScheduleModel.CurrentSelections ()
					.Done (s => updateSchedules = s)
					.Fail (_ => StopSchedule())
					.AddTo(this);
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void ShowNpcSpouse(NpcSpouseScheduleModel schedule) {
		if (!ValidateAndRemove (schedule))
			return;

		// The follow-up schedule, if one comes back, is appended and checked on later ticks.
		schedule.VisibleAndGetNext() 
			.Done(m => {
				if(m != null) 
					Game.User.NpcSpouseSchedules.Add(m);
			})
			.Fail(_ => StopSchedule())
			.AddTo(this);

		var avatar = Game.User.Avatars.FindByID(schedule.AvatarId);
		SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(schedule.AvatarId, Localization.Format("SimpleMessage.BringFriend", avatar.name), SimpleMessage.Pattern.BringFriend);
	}

	/// <summary>
	/// 表示可能か確認する。表示できない状態ならリストから除く
	/// </summary>
	/// <returns><c>true</c>, if and remove was validated, <c>false</c> otherwise.</returns>
	public static bool ValidateAndRemove(NpcSpouseScheduleModel schedule) {
		var avatar = Game.User.Avatars.FindByID(schedule.AvatarId);
		// A schedule whose avatar is missing, married or retired is dropped and never shown.
		if (avatar == null || avatar.IsMarried || avatar.retired) {
			Remove (schedule);
			return false;
		}
		return true;
	}

	public static void Remove(NpcSpouseScheduleModel schedule) {
		Game.User.NpcSpouseSchedules.Remove (schedule);
	}
	public static void Remove(AvatarModel avatar) {
		Game.User.NpcSpouseSchedules.RemoveAll (s => s.AvatarId == avatar.id);
	}
}
