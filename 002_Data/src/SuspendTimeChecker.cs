/*
 * Decides on resume whether the game must reload. Pausing records the time. On resume the
 * remaining-time executer and avatar event interval are stopped, any purchase or video reward flow
 * is waited out, and the server environment is fetched. It reloads on a suspected clock change, on
 * a long absence outside layout editing, or on a newer master revision; otherwise it restarts only
 * what was running before.
 */
using System.Collections;
using UniPromise;
using UnityEngine;

public class SuspendTimeChecker : MonoBehaviour
{
	GameTime lastSuspendedAt;

	protected void OnApplicationPause(bool pauseStatus)
	{
		// Ignored events leave lastSuspendedAt at its earlier value.
		if (!isActiveAndEnabled) { return; }
		if (!GameController.IsReady) { return; }
		if (ErrorHandler.Showing) { return; }

		if (pauseStatus)
		{
			lastSuspendedAt = GameTime.Now;
		}
		else
		{
			StartCoroutine(CheckSuspendTime());
		}
	}

	IEnumerator CheckSuspendTime()
	{
		// Captured before the stop calls, so the restart below reflects what was running at
		// resume.
		var executerRestart = RemainingTimeExecuter.IsRunning;
		var avatarEventCheckRestart = SingletonBehaviour<AvatarEventChecker>.Instance.IsActive;
		var layoutMode = IngameController.Layout.EditTarget != null;
		// Measured from the pause time, e.g. a pause of 5 minutes 30 seconds gives 330, which is
		// compared with SceneReloadTriggerSpan.
		int elapsed = (int)(GameTime.Now - lastSuspendedAt).TotalSeconds;

		RemainingTimeExecuter.StopExecuter();
		SingletonBehaviour<AvatarEventChecker>.Instance.StopInterval();

		while (GameController.InPurchase)
		{
			yield return null;
		}

		while (SequenceVideoReward.InFlow)
		{
			yield return null;
		}

		Api.GameApi.
			Environment().
			Select(d => new Model.Env(d)).
			WithLock(UIManager.LockType.Transparent).
			Done(env =>
			{
				if (GameTimeHelper.CheckCheat(env.ServerTime, 15))
				{
					Debug.Log("時間をずらした疑いがあるのでリロード");
					Reload();
					return;
				}

				if (!layoutMode && elapsed > Game.Config.SceneReloadTriggerSpan)
				{
					Debug.Log("一定時間ログインしていなかったのでリロード");
					Reload();
					return;
				}

				if (Game.Mst.Revision != env.LatestMstRevision)
				{
					Debug.Log("マスターバージョンが古いのでリロード");
					Reload();
					return;
				}

				// 自前でリロードしてないので再スタートする
				if (executerRestart)
				{
					RemainingTimeExecuter.StartExecuter();
				}

				if (avatarEventCheckRestart)
				{
					SingletonBehaviour<AvatarEventChecker>.Instance.StartInterval();
				}

				SequenceURLPropose.CheckAndGenerate();
			});
	}

	void Reload()
	{
		IngameController.Instance.RestartAndReload();
		// Also ends any CheckSuspendTime coroutine still running on this component.
		StopAllCoroutines();
	}
}
